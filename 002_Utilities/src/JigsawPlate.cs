/*
 * Counts Disassembled messages down from state. When the count reaches zero, it makes roller a
 * child and sets this object's Disassemble constraint to local z with distance 1.
 */
using UnityEngine;

[AddComponentMenu("Objects/Jigsaw Plate")]
public class JigsawPlate : MonoBehaviour 
{
	public GameObject roller;
	public int state = 2;
	Disassemble dis;
	
	// Use this for initialization
	protected void Start() 
	{
		dis = GetComponent<Disassemble>();
	}
	
	public void OnLinkedDisassemble( DisassembleState distate )
	{
		// Ignored entirely once exploded.
		if (dis && dis.isExploded)
			return;
		
		print (this + " reparenter recv");
		if ( distate == DisassembleState.Disassembled )
		{
			// With the default 2, the second message triggers; later messages take state below
			// zero and do nothing.
			state--;
			if ( state == 0 && roller )
			{
				roller.transform.parent = transform;
				dis.rotationDirection = Vector3.zero;
				dis.rotationAngle = 0;
				dis.constrainDirection = new Vector3(0,0,1);
				dis.constrainMandatory = true;
				dis.constrainDistance = 1;
				dis.disassembleOnExceedConstraint = true;
			}
		}
	}
}
