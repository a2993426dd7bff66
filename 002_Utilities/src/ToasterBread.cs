/*
 * Browns bread while it is switched on and its collider overlaps the toaster's. burnLevel rises by
 * blendMultiplier per second. Up to 1 it drives the material's _Blend value; beyond 1 it tints the
 * bread toward onTint, turns on smoke, invokes cookedAction and unlocks the achievement once.
 * Disassembly stops browning permanently. Any Disassemble part that touches the bread, other than
 * its own children, receives its own ToasterBread copying these settings.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Objects/ToasterBread")]
public class ToasterBread : MonoBehaviour {
	public Color onTint;
	public float blendMultiplier;
	/// <summary>
	/// Burn beyond 1 is divided by this to get the tint fraction; with 2, a burnLevel of 2 is
	/// halfway to onTint.
	/// </summary>
	public float blackDivisor;
	public GameObject toasterCollider;
	public UnityEvent cookedAction;
	public string achievementName = "TOAST";
	public ParticleLinked breadSmoke;
	public bool canOn = true;
	
	private bool isOn;
	private Color oriColor;
	private Renderer rend;
	private float burnLevel;
	private bool toastAchievement;

	// Use this for initialization
	protected void Start () {
		rend = GetComponent<Renderer>();
		if (rend) {
			oriColor = rend.sharedMaterial.color;
		}
	}
	
	// Update is called once per frame
	protected void Update () {
		if (isOn) {
			if (toasterCollider.GetComponent<Collider>().bounds.Intersects(GetComponent<Collider>().bounds)) {
				// canOn is checked only inside the overlap, so a disabled bread in the toaster
				// leaves the smoke as it was.
				if (!canOn) {
					return;
				}
				burnLevel += Time.deltaTime*blendMultiplier;
				if (burnLevel<=1) {
					if (rend) {
						// Renderer.material gives this object its own material instance, so other
						// bread sharing the material keeps its look.
						rend.material.SetFloat("_Blend", burnLevel);
					}
				}
				else {
					if (rend) {
						rend.material.color = Color.Lerp(oriColor, onTint, (burnLevel-1)/blackDivisor);
					}
					if (breadSmoke) {
						breadSmoke.OnLinkedTouch(true);
					}
					if (cookedAction!=null) {
						// Invoked on every frame the bread is over-burnt, not just once.
						cookedAction.Invoke();
					}
					if (!string.IsNullOrEmpty(achievementName)&&!toastAchievement) {
						AchievementManager.Instance.UnlockAchievement(achievementName);
						toastAchievement = true;
					}
				}
			}
			else {
				if (breadSmoke) {
					breadSmoke.OnLinkedTouch(false);
				}
			}
		}
		else {
			if (breadSmoke) {
				breadSmoke.OnLinkedTouch(false);
			}
		}
	}

	public void OnLinkedTouch(bool onState) {
		isOn = onState;
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if(distate != DisassembleState.Assembled) {
			isOn = false;
			canOn = false;
		}
	}

	void OnTriggerEnter(Collider other) {
		// Ignores colliders that are direct children of this bread.
		if (other.transform.parent!=transform) {
			print("toaster bread: "+other.gameObject);
			Disassemble partDis = other.gameObject.GetComponent<Disassemble>();
			if (partDis&&!partDis.gameObject.GetComponent<ToasterBread>()) {
				// Only the listed fields are copied; the new piece starts with isOn false and
				// browns only after it receives OnLinkedTouch.
				ToasterBread partToasterBread = partDis.gameObject.AddComponent<ToasterBread>();
				partToasterBread.cookedAction = cookedAction;
				partToasterBread.achievementName = achievementName;
				partToasterBread.toasterCollider = toasterCollider;
				partToasterBread.onTint = onTint;
				partToasterBread.blendMultiplier = blendMultiplier;
				partToasterBread.blackDivisor = blackDivisor;
			}
		}
	}
}
