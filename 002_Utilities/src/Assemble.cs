/*
 * Acts as a trigger volume that snaps dragged loose parts back onto assembleParent. OnTriggerEnter
 * takes the Disassemble above the entering collider, requires it to be mid-drag, and asks
 * FindChildMatch for the first matching AssembleConstraint. A matching constraint can copy drag
 * limits and a start pose onto the part and play a sound. The part is then attached through
 * OnAssemble.
 */
using UnityEngine;

public class Assemble : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	void OnTriggerEnter(Collider childother){
		Disassemble childOtherD = childother.GetComponentInParent<Disassemble> ();
		if (childOtherD == null) {
			return;
		}
		if(!childOtherD.IsDragging()){
			return;
		}
		AssembleConstraint assembleConstraint;
		if (FindChildMatch (childOtherD,childother,out assembleConstraint)) {
			// When constrainDistance is zero or less, the part keeps its own constraint settings
			// and only the attach happens.
			if(assembleConstraint.constrainDistance > 0){
				childOtherD.constrainDirection = assembleConstraint.constrainDirection;
				childOtherD.constrainDistance = assembleConstraint.constrainDistance;
				childOtherD.SetInitialOrientation (Quaternion.Euler(assembleConstraint.initialRotation));
				childOtherD.SetInitialPosition (assembleConstraint.initialPosition);
			}

			if (assembleConstraint.assembleSound){
				PlayOneShot(assembleConstraint.assembleSound);
			}
			childOtherD.OnAssemble(assembleParent.transform);
		}
	}

	/// <summary>
	/// Entries are tried in array order and the first that passes wins; for example a part named
	/// "Wheel_02" matches childName "Wheel". An entry that matches by name but fails a check lets
	/// later entries be tried.
	/// </summary>
	bool FindChildMatch(Disassemble otherDis,Collider otherCollider,out AssembleConstraint aconstraint){
		foreach (AssembleConstraint acon in childAssembles) {
			if (otherDis.gameObject.name.StartsWith (acon.childName))  {
				if (!otherDis.GetDisassembled ()) {
					continue;
				}
				// Skips a part pulled free less than half a second ago in real time, so it is not
				// snapped straight back.
				if (Time.realtimeSinceStartup - otherDis.GetDisassembledTime () < 0.5f) {
					continue;
				}
				// With assembleCollider set, only a child collider named exactly
				// "AssembleCollider" can trigger the attach.
				if(acon.assembleCollider && otherCollider.gameObject.name != "AssembleCollider"){
					continue;
				}
				aconstraint = acon;
				return true;
			}
		}
		aconstraint = null;
		return false;
	}

	void PlayOneShot(AudioClip clip){
		// The temporary source is fully 3D with linear rolloff at this trigger's position, and it
		// is destroyed once the clip's length has elapsed.
		GameObject tempGameObj = new GameObject ("Assemble sound");
		AudioSource aSource = tempGameObj.AddComponent<AudioSource>();

		tempGameObj.transform.position = transform.position;
		aSource.playOnAwake = false;
		aSource.clip = clip;
		aSource.rolloffMode = AudioRolloffMode.Linear;
		aSource.spatialBlend = 1.0f;
		aSource.Play ();
		Destroy (tempGameObj, clip.length);
	}

	[System.Serializable]
	public class AssembleConstraint {
		public string childName;
		public Vector3 constrainDirection;
		public float constrainDistance;
		public Vector3 initialRotation;
		public Vector3 initialPosition;
		public AudioClip assembleSound;
		public bool assembleCollider;

	}
	public AssembleConstraint[] childAssembles;
	public Disassemble assembleParent;
}
