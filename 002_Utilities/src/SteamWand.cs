using UnityEngine;

[AddComponentMenu("Objects/SteamWand")]
public class SteamWand : MonoBehaviour
{
	// Adjust the wand in to a position which doesn't prevent the sphearlifter from accessing its other wandparts.
	public void OnLinkedDisassemble(DisassembleState distate)
	{	
		// A wand already off is left alone so its finished removal is not reconfigured.
		if (dis && (dis.GetDisassembleState() == DisassembleState.Disassembled))
		{
			return;
		}
		if (distate == DisassembleState.Disassembled)
		{
			// Slide straight down 0.35 units with no rotation, then come off once past that
			// distance.
			dis.constrainDirection = new Vector3(0, -1, 0);
			dis.constrainMandatory = true;
			dis.constrainDistance = 0.35f;
			dis.rotationDirection = Vector3.zero;
			dis.rotationMandatory = false;
			dis.rotationAngle = 0;
			dis.disassembleOnExceedConstraint = true;
		}
	}
		
	protected void Start()
	{
		dis = GetComponent<Disassemble>();
	}

	Disassemble dis;
}
