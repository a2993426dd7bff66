/*
 * Maps an allowed OnLinkedDisassemble message to a UnityEvent. The DisassembleState value chooses
 * the array, and the position of "OnLinkedDisassemble" in allowMessages chooses the entry.
 */
using UnityEngine;
using UnityEngine.Events;

public class MessageUnityEventDisassembleFilter : MonoBehaviour {
		
		public string[] allowMessages=new string[0];
		public UnityEvent[] assembledConditionAction = new UnityEvent[0];
		public UnityEvent[] inProgressConditionAction = new UnityEvent[0];
		public UnityEvent[] disassembledConditionAction = new UnityEvent[0];
	
		
		public void OnLinkedDisassemble(DisassembleState distate){
			// Nothing fires while this object's own active flag is off.
			if(gameObject.activeSelf == false)return;
			string msg = "OnLinkedDisassemble";
			
			if(!CheckFilter(msg))return;

			UnityEvent[] translateEvents;
			switch(distate){
			case DisassembleState.Assembled:
				translateEvents = assembledConditionAction;
				break;
			case DisassembleState.InProgress:
				translateEvents = inProgressConditionAction;
				break;
			case DisassembleState.Disassembled:
				translateEvents = disassembledConditionAction;
				break;
			// Any other state value gets an empty array, so CheckTranslate returns null and
			// nothing is invoked.
			default:
				translateEvents = new UnityEvent[]{};
				break;
			}


			// Example: allowMessages {"OnLinkedTouch","OnLinkedDisassemble"} with state
			// Disassembled invokes disassembledConditionAction[1]. If that array has only one
			// entry, nothing runs.
			UnityEvent ue = CheckTranslate(msg,translateEvents);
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
