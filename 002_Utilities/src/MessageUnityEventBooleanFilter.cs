/*
 * Turns an allowed OnLinkedTouch message into a UnityEvent call. The bool argument picks
 * trueConditionAction or falseConditionAction, and the entry used is the index where
 * "OnLinkedTouch" sits in allowMessages.
 */
using UnityEngine;
using UnityEngine.Events;


public class MessageUnityEventBooleanFilter : MonoBehaviour {
		
		public string[] allowMessages=new string[0];
		public UnityEvent[] trueConditionAction = new UnityEvent[0];
		public UnityEvent[] falseConditionAction = new UnityEvent[0];
		
	
		
		public void OnLinkedTouch(bool isOn){
				// activeSelf reads only this object's own active flag, so a disabled parent does
				// not stop the event here.
				if(gameObject.activeSelf == false)return;
				string msg = "OnLinkedTouch";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg,isOn ? trueConditionAction : falseConditionAction);
				if(ue != null) ue.Invoke();
        }
		
		
		
	    bool CheckFilter(string msg){
				bool ret = false;
				foreach(string allowMsg in allowMessages){
						if(allowMsg == msg){
								ret = true;
								break;
						}
				}
				return ret;
        }
		
		
		
        /// <summary>
        /// Returns null when the name is not allowed or the chosen array is too short, and the
        /// caller then invokes nothing.
        /// </summary>
        UnityEvent CheckTranslate(string msg,UnityEvent[] translateMessages){
				UnityEvent ret = null;
				
				for(int i=0;i<allowMessages.Length;++i){
						if(allowMessages[i] == msg && i < translateMessages.Length){
								ret = translateMessages[i];
								break;
						}
				}
				
				return ret;
        }

		
}
