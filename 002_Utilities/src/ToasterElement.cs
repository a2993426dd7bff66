/*
 * Fades a heating element's emission colour and its child lights on and off over transitionTime
 * after OnLinkedTouch. Each switch records its time, and Update interpolates from that timestamp
 * only inside the transition window. Disassembly fades the element off and then ignores further
 * touches.
 */
using UnityEngine;

[AddComponentMenu("Objects/ToasterElement")]
public class ToasterElement : MonoBehaviour {
	public Color onTint;
	public float transitionTime;
	public float lightIntensity;
	public bool canOn = true;

	private bool isOn;
	private Material elementMaterial;
	private Color oriColor = Color.black;
	/// <summary>
	/// Negative infinity marks both windows as already expired, so nothing changes until the first
	/// touch.
	/// </summary>
	private float offTime = -Mathf.Infinity;
	private float onTime = -Mathf.Infinity;

	// Use this for initialization
	protected void Start () {
	
	}
	
	// Update is called once per frame
	protected void Update () {
		Light[] lights = GetComponentsInChildren<Light>();
		if (isOn && Time.time<onTime+transitionTime) {
			elementMaterial = GetComponent<Renderer>().material;
			if (!elementMaterial.IsKeywordEnabled("_EMISSION")) {
				elementMaterial.EnableKeyword("_EMISSION");
			}
			// With transitionTime 1 and 0.25 s since onTime, the emission is 25% of the way to
			// onTint and the lights are at a quarter of lightIntensity.
			elementMaterial.SetColor("_EmissionColor", Color.Lerp(oriColor, onTint, (Time.time-onTime)/transitionTime));
			foreach (Light lgt in lights) {
				lgt.intensity = lightIntensity*(Time.time-onTime)/transitionTime;
			}
		}
		if (!isOn && Time.time<offTime+transitionTime) {
			elementMaterial = GetComponent<Renderer>().material;
			if (!elementMaterial.IsKeywordEnabled("_EMISSION")) {
				elementMaterial.EnableKeyword("_EMISSION");
			}
			elementMaterial.SetColor("_EmissionColor", Color.Lerp(onTint, oriColor, (Time.time-offTime)/transitionTime));
			foreach (Light lgt in lights) {
				lgt.intensity = lightIntensity*(1-(Time.time-offTime)/transitionTime);
			}
		}
	}

	public void OnLinkedTouch(bool onState) {
		if (!canOn) {
			return;
		}
		isOn = onState;
		if (isOn) {
			onTime = Time.time;
		}
		else {
			offTime = Time.time;
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if(distate != DisassembleState.Assembled) {
			// Fades off before locking, because OnLinkedTouch returns early once canOn is false.
			OnLinkedTouch(false);
			canOn = false;
		}
	}
}
