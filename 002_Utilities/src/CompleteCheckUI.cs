/*
 * Shows the check mark only for a completed level, checked again when the object starts and each
 * time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/CompleteCheckUI")]
public class CompleteCheckUI : MonoBehaviour {
	public int levelNo;
	public Image checkMark;

	// Use this for initialization
	void Start () {
		checkMark.enabled = GameManager.GetInstance().HasLevelBeenCompleted(levelNo);
	}

	void OnEnable() {
		checkMark.enabled = GameManager.GetInstance().HasLevelBeenCompleted(levelNo);
	}
}
