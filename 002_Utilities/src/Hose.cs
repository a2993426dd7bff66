/*
 * Controls when a hose may come off. Clamp messages move a count of the clamps still holding it,
 * and joint breaks count down its joints. At zero, disassembly is enabled or triggered through the
 * Disassemble component. Each frame it also copies selection from the other TouchAnim segments
 * onto its own TouchAnim.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Hose")]
public class Hose : MonoBehaviour {

	public int count = 2;

	public bool fullDisassemble;

	Disassemble dis;
	TouchAnim myTouch;
	PrinoDex.Utilities.RopeRenderer ropeRend;
	
	protected void Start () {
		dis = (Disassemble)GetComponent(typeof(Disassemble));
		myTouch = (TouchAnim)GetComponent(typeof(TouchAnim));
		ropeRend = (PrinoDex.Utilities.RopeRenderer)GetComponent(typeof(PrinoDex.Utilities.RopeRenderer));
	}

	public void OnClampOpen() {
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}
	
		// E.g. from 2, two opens without a close reach zero and enable disassembly; a later close
		// raises the count and disables it again.
		if(count > 0) {
			print("clamp open");
			count--;
			if(count == 0) {
				dis.canDisassemble = true;
				if(fullDisassemble) {
					StartCoroutine(DoDisassemble());
				}
			}
		}
	}
	
	public void OnClampClose() {
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}
	
		if(count >= 0) {
			print("clamp close");
			count++;
			if(count > 0) {
				dis.canDisassemble = false;
			}
		}
	}

	public int jointCount = 2;
	public void OnJointBreak(float breakForce) {
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}
		
		if(jointCount > 0) {
			jointCount--;
			if(jointCount == 0) {
				StartCoroutine(DoDisassemble());
				if(GetComponent<Rigidbody>()) {
					GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
				}
			}
		}
	}
	
	protected void Update() {
		if(!ropeRend)
			return;
		
		bool isOtherSelected = false;
		// Any selected segment other than this hose's own selects the hose; none deselects it.
		foreach(TouchAnimSegment anim in GetComponentsInChildren(typeof(TouchAnimSegment))) {
			TouchAnim touchAnim = (TouchAnim)anim.GetComponent(typeof(TouchAnim));
			if(touchAnim == myTouch)
				continue;
			if(touchAnim.GetSelected()) {
				isOtherSelected = true;
				break;
			}
		}
		
		if(isOtherSelected && !myTouch.GetSelected()) {
			myTouch.OnSelected();
		}
		
		if(!isOtherSelected && myTouch.GetSelected()) {
			myTouch.OnDeselected();
		}
	}
	
	/// <summary>
	/// Waits for the next fixed update before disassembling.
	/// </summary>
	IEnumerator DoDisassemble () {
		yield return new WaitForFixedUpdate();
		if(dis) {
			dis.OnDisassemble();
			dis.OnDisassemble();
		}
		yield return 0;
	}

}
