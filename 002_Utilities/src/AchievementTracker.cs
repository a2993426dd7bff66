/*
 * Watches one configured condition and, when it is met, sends an increment or unlock to the
 * AchievementManager singleton. Unity messages and the Linked* callbacks each return early unless
 * condition names their own case. When conditionParam is set, the trigger, crash and collision
 * cases fire only for that GameObject. DoAction sets actionDone, but only the CameraEnter and
 * CollisionEnter paths check that flag, so the other conditions can fire again.
 */
using UnityEngine;

public class AchievementTracker : MonoBehaviour {

	public AchievementCondition condition;
	public GameObject conditionParam;
	public AchievementAction action;
	public string achievementName;

	bool actionDone;
	Disassemble dis;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (condition == AchievementCondition.CameraEnter && !actionDone) {
			// The camera position is tested each frame against the collider's world-space bounding
			// box, not its exact shape.
			if (GetComponent<Collider> ().bounds.Contains (Camera.main.transform.position)) {
				DoAction ();
			}
		}
	}

	/// <summary>
	/// Stores the part checked by OnLinkedDisassemble; while dis is null, that path never fires.
	/// </summary>
	public void OnAchievementTracker(Disassemble dis){
		this.dis = dis;
	}
	public void OnLinkedDisassemble(DisassembleState distate){
		if (condition != AchievementCondition.Disassemble) {
			return;
		}
		if (distate == DisassembleState.Disassembled) {
			// A part that reached Disassembled by exploding does not count.
			if(dis && !dis.isExploded){
				DoAction ();
			}

		}
	}

	public void OnTriggerEnter(Collider collider){
		if (condition != AchievementCondition.TriggerEnter) {
			return;
		}
		if(conditionParam){
			if(conditionParam == collider.gameObject){
				DoAction ();
			}
		}
		else{
			DoAction ();
		}
	}
	
	public void OnLinkedCrash(GameObject other){
		if (condition != AchievementCondition.LinkedCrash) {
			return;
		}
		if(conditionParam){
			if(conditionParam == other){
				DoAction ();
			}
		}
		else{
			DoAction ();
		}
	}
	
	public void OnLinkedTouch(bool isOn){
		if (condition != AchievementCondition.LinkedTouch) {
			return;
		}
		DoAction ();
	}
	
	public void OnCollisionEnter(Collision collision){
		if (condition != AchievementCondition.CollisionEnter) {
			return;
		}
		if(conditionParam){
			if(conditionParam == collision.gameObject && !actionDone){
				DoAction ();
			}
		}
		else {
			if(!actionDone){
				DoAction ();
			}
		}
	}

	void DoAction(){
		// Increment always adds 1 under achievementName; if action is neither case, nothing is
		// sent but actionDone is still set.
		if (action == AchievementAction.Increment) {
			AchievementManager.Instance.IncrementStat (achievementName, 1);
		} else if (action == AchievementAction.Unlock) {
			AchievementManager.Instance.UnlockAchievement (achievementName);
		}
		actionDone = true;
	}
}
