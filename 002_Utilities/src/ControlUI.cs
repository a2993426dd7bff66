/*
 * A button that sends each listener the message "On" plus buttonName every frame. While it is held
 * by pointer, by OnButtonPress or by buttonKeyCode, the value is the seconds since the press
 * began; otherwise the value is 0. In demo mode it hides its whole UI hierarchy at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[AddComponentMenu("UI/ControlUI")]
public class ControlUI : BaseUI, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	public string buttonName;
	public KeyCode buttonKeyCode;
	public float buttonTime;
	public GameObject[] listeners;

	bool _pressed = false;

	// Use this for initialization
	void Start(){
		if(GameManager.GetInstance().GetDemoMode()) {
			Transform parentT = transform.parent;
			GameObject uiObj = gameObject;
			// Climbs to the topmost ancestor so the whole root UI object is deactivated.
			while(parentT) {
				uiObj = parentT.gameObject;
				parentT = parentT.parent;
			}

			uiObj.SetActive(false);
		}
	}
	
	public void OnButtonPress(float buttonTime){
		if(buttonTime == 0.0f)
			_pressed = false;
		else
			_pressed = true;
	}

	//Required when using Event camera
	public void OnPointerDown(PointerEventData eventData){
		_pressed = true;
	}
	
	//Required when using Event camera
	public void OnPointerUp(PointerEventData eventData){
		_pressed = false;
	}
	
	//Required when using Event camera
	public void OnPointerExit(PointerEventData eventData){
		_pressed = false;
	}

	// Update is called once per frame
	void Update(){
		if(_pressed || Input.GetKey(buttonKeyCode)) {
			// buttonTime holds the press start time, and 0 means not pressed. On the first held
			// frame it stores the time and sends 0. For example, pressed at 5.0, listeners get 0.5
			// at 5.5.
			if(buttonTime == 0) {
				buttonTime = Time.time;
			}

			foreach(GameObject listener in listeners) {
				if(listener != null)
					listener.SendMessage("On" + buttonName, Time.time - buttonTime, SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			buttonTime = 0;

			foreach(GameObject listener in listeners) {
				if(listener != null)
					listener.SendMessage("On" + buttonName, buttonTime, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
