/*
 * Relays a fixed set of named messages from this GameObject to the objects in listeners, after
 * gating each one and optionally renaming it. Each public handler builds its own message name and
 * stops unless CheckFilter finds that name in allowMessages. It then asks CheckTranslate for a
 * replacement name at the same index in translateMessages, and hands the name and its argument to
 * DoSendMessage once per listener. DoSendMessage may redirect a listener through a
 * MessageFilterWeakReference on it before calling SendMessage. The component keeps no state beyond
 * its three inspector arrays, so handlers can run in any order.
 */
using UnityEngine;


public class MessageFilter : MonoBehaviour {

	/// <summary>
	/// Names let through. A handler whose name is absent here sends nothing, so an empty array
	/// blocks every message.
	/// </summary>
	public string[] allowMessages= new string[0];		
	/// <summary>
	/// Parallel to allowMessages: the entry at the same index replaces the name that is sent. For
	/// example, allowMessages {"OnTouch","OnDragStart"} with translateMessages {"Pressed"} sends
	/// "Pressed" for OnTouch and sends "OnDragStart" unchanged.
	/// </summary>
	public string[] translateMessages= new string[0];
	/// <summary>
	/// Each entry receives every allowed message, in array order. Null or destroyed entries are
	/// skipped in DoSendMessage.
	/// </summary>
	public GameObject[] listeners = new GameObject[0];


	public void OnLinkedDisassemble(DisassembleState distate){
		string msg = "OnLinkedDisassemble";
		
		if(!CheckFilter(msg))return;
		msg = CheckTranslate(msg);

		foreach(GameObject go in listeners){
			DoSendMessage(go,msg,distate,SendMessageOptions.DontRequireReceiver);
		}
	}


	/// <summary>
	/// Unity raises this when a joint on this object breaks, and the break force is forwarded as
	/// the argument.
	/// </summary>
	public void OnJointBreak(float breakForce){
		string msg = "OnJointBreak";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, breakForce,SendMessageOptions.DontRequireReceiver);
		}
		
	}


	/// <summary>
	/// Trigger and collision callbacks from Unity are forwarded with the Collider or Collision as
	/// the argument, so a receiving method should take that type.
	/// </summary>
	public void OnTriggerEnter(Collider collider){
		string msg = "OnTriggerEnter";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, collider,SendMessageOptions.DontRequireReceiver);
		}
	}
	public void OnTriggerStay(Collider collider){
		string msg = "OnTriggerStay";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, collider,SendMessageOptions.DontRequireReceiver);
		}
	}
	public void OnTriggerExit(Collider collider){
		string msg = "OnTriggerExit";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, collider,SendMessageOptions.DontRequireReceiver);
		}
		
	}

	
	
	
	
	
	
	public void OnCollisionEnter(Collision collision){
		string msg = "OnCollisionEnter";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, collision,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnLinkedTouch(bool isOn){
		string msg = "OnLinkedTouch";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, isOn,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnLinkedMovement(float dist){
		string msg = "OnLinkedMovement";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, dist,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnLinkedRotation(float angle){
		string msg = "OnLinkedRotation";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, angle,SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	
	public void OnLinkedRotationFree(Quaternion angle){
		string msg = "OnLinkedRotationFree";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, angle,SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	
	public void OnLinkedMotor(float angle){
		string msg = "OnLinkedMotor";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, angle,SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	

		public void OnLinkedAnimate(float value){
		string msg = "OnLinkedAnimate";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, value,SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	

	
	/// <summary>
	/// Handlers without a parameter pass null as the SendMessage value.
	/// </summary>
	public void OnDragStart(){
		string msg = "OnDragStart";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnDragStop(){
		string msg = "OnDragStop";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnBreak(float hitmag){
		string msg = "OnBreak";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, hitmag,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnLaunchBegin(){
		string msg = "OnLaunchBegin";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnLaunchComplete(){
		string msg = "OnLaunchComplete";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnTouch(){
		string msg = "OnTouch";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	public void OnPinch(float amount){
		string msg = "OnPinch";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, amount,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnToolUnlocked(string toolName){
		string msg = "OnToolUnlocked";
		
		if(!CheckFilter(msg))return;
		msg=CheckTranslate(msg);
		
		foreach(GameObject go in listeners){
			DoSendMessage(go,msg, toolName,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	
	/// <summary>
	/// A listener carrying a MessageFilterWeakReference is replaced by the object that component's
	/// Resolve finds at its relative path. The message then goes only to that object, not to the
	/// listener itself.
	/// </summary>
	void DoSendMessage(GameObject listener,string methodName,object value,SendMessageOptions options){
		if(listener){
			MessageFilterWeakReference wr = listener.GetComponent<MessageFilterWeakReference>();
			if(wr){
				// Resolve runs on every send, so the target is looked up in the hierarchy as it
				// stands at send time.
				listener = wr.Resolve();
			}
			
			// When the path finds nothing, listener is null here and the message is dropped for
			// this listener.
			if(listener){
				// DontRequireReceiver, passed by every handler, keeps SendMessage from reporting
				// an error when no component on the target has a method of that name.
				listener.SendMessage( methodName, value, options );
			}

		}
	}
	
	
	/// <summary>
	/// Exact, case-sensitive linear match that returns true on the first hit.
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
	/// Uses the first index where allowMessages matches, so with duplicate names the later
	/// translations are never used. An index beyond the end of translateMessages keeps the original
	/// name.
	/// </summary>
	string CheckTranslate(string msg){
		string ret = msg;
		
		for(int i=0;i<allowMessages.Length;++i){
			if(allowMessages[i] == msg && i < translateMessages.Length){
				ret = translateMessages[i];
				break;
			}
		}
		
		return ret;
	}
	
	
}
