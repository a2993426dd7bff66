/*
 * Invokes a UnityEvent set in the inspector when one of a fixed set of named messages arrives,
 * ignoring the message's argument. Each public handler names itself and returns unless CheckFilter
 * finds that name in allowMessages. It then invokes the translateMessages entry at the matching
 * index, when one exists. Unlike the boolean and disassemble filters, no handler here checks
 * whether the GameObject is active.
 */
using UnityEngine;
using UnityEngine.Events;

public class MessageUnityEventFilter : MonoBehaviour {
		
		public string[] allowMessages=new string[0];
		/// <summary>
		/// Parallel to allowMessages: entry i fires for the name at allowMessages[i]. For example,
		/// {"OnGrab","OnUnGrab"} with two events fires the second one on OnUnGrab.
		/// </summary>
		public UnityEvent[] translateMessages = new UnityEvent[0];
		
	
		/// <summary>
		/// The argument only matches the message signature. It never reaches the event, because the
		/// UnityEvent here takes no parameters.
		/// </summary>
		public void OnLinkedDisassemble(DisassembleState distate){
				string msg = "OnLinkedDisassemble";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnJointBreak(float breakForce){
				string msg = "OnJointBreak";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
				
        }
		
		
		/// <summary>
		/// Only OnTriggerEnter, OnTriggerStay and OnCollisionEnter are handled among Unity's
		/// trigger and collision callbacks; there is no OnTriggerExit handler here.
		/// </summary>
		public void OnTriggerEnter(Collider collider){
				string msg = "OnTriggerEnter";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		public void OnTriggerStay(Collider collider){
				string msg = "OnTriggerStay";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnCollisionEnter(Collision collision){
				string msg = "OnCollisionEnter";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnLinkedTouch(bool isOn){
				string msg = "OnLinkedTouch";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnLinkedMovement(float dist){
				string msg = "OnLinkedMovement";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnLinkedRotation(float angle){
				string msg = "OnLinkedRotation";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
				
        }
		
		
		public void OnLinkedRotationFree(Quaternion angle){
				string msg = "OnLinkedRotationFree";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		
		public void OnLinkedMotor(float angle){
				string msg = "OnLinkedMotor";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		

		   public void OnLinkedAnimate(float value){
		           string msg = "OnLinkedAnimate";
			   
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
				
		   }



		 public void OnDragStart(){
				string msg = "OnDragStart";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		
		public void OnDragStop(){
				string msg = "OnDragStop";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		
		public void OnBreak(float hitmag){
				string msg = "OnBreak";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		
		
		public void OnLaunchBegin(){
				string msg = "OnLaunchBegin";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		
		/// <summary>
		/// OnLaunch, OnLaunchEmpty, OnLaunchMagRemoved, OnLaunchMagReload, OnGrab, OnUnGrab and
		/// OnArm have no counterpart in MessageFilter. They can be turned into events here but are
		/// not relayed there.
		/// </summary>
		public void OnLaunch(){
				string msg = "OnLaunch";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		
		public void OnLaunchComplete(){
				string msg = "OnLaunchComplete";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		
		public void OnLaunchEmpty(){
				string msg = "OnLaunchEmpty";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		
		public void OnLaunchMagRemoved(){
				string msg = "OnLaunchMagRemoved";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		
		public void OnLaunchMagReload(){
				string msg = "OnLaunchMagReload";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
		}
		
		
		
		public void OnTouch(){
				string msg = "OnTouch";
				
				if(!CheckFilter(msg))return;
				UnityEvent ue = CheckTranslate(msg);
				if(ue != null) ue.Invoke();
        }
		
		public void OnGrab(){
			string msg = "OnGrab";
			
			if(!CheckFilter(msg))return;
			UnityEvent ue = CheckTranslate(msg);
			if(ue != null) ue.Invoke();
		}
		
		public void OnUnGrab(){
			string msg = "OnUnGrab";
			
			if(!CheckFilter(msg))return;
			UnityEvent ue = CheckTranslate(msg);
			if(ue != null) ue.Invoke();
		}
		
		public void OnArm(){
			string msg = "OnArm";
			
			if(!CheckFilter(msg))return;
			UnityEvent ue = CheckTranslate(msg);
			if(ue != null) ue.Invoke();
		}
		
		
		
		
        /// <summary>
        /// Exact, case-sensitive comparison; an empty allowMessages rejects every name.
        /// </summary>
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
        /// Returns null when no index matches or translateMessages is too short. A null entry
        /// inside the array also comes back as null, and each handler's null check then skips the
        /// Invoke.
        /// </summary>
        UnityEvent CheckTranslate(string msg){
				UnityEvent ret = null;
				
				// First match wins: with allowMessages {"OnTouch","OnTouch"}, only
				// translateMessages[0] ever fires.
				for(int i=0;i<allowMessages.Length;++i){
						if(allowMessages[i] == msg && i < translateMessages.Length){
								ret = translateMessages[i];
								break;
						}
				}
				
				return ret;
        }

		
}
