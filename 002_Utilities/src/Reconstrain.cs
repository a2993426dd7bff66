/*
 * Steps a sibling Disassemble through an ordered list of Constraint settings. Each trigger checks
 * the current entry's condition, then a coroutine waits until end of frame, checks again, copies
 * that entry onto the Disassemble and advances the index. Once the index passes the last entry,
 * every trigger is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Reconstrain : MonoBehaviour {    
	
			
	public Constraint[] constraints;		
	/// <summary>
	/// Index of the next entry to apply; it only grows and reaches constraints.Length when the list
	/// is used up.
	/// </summary>
	private int constraintIndex = 0;	

	private Disassemble dis;
			
	protected void Start () {			
		dis = GetComponent<Disassemble>();		
	}
	
		
	public Constraint GetCurrentConstraint()
	{		
		// Null for an empty list or after the last entry has been applied.
		if(constraints.Length == 0 || constraintIndex > constraints.Length - 1)			
			return  null;
		else
			return constraints[constraintIndex];
	}
	
	public void OnDetach()
	{						
		// Reparenter sends OnDetach after detaching. Nothing is pre-checked here; OnConstraint
		// alone matches the Detach condition.
		StartCoroutine(OnConstraint(ConstraintCondition.Detach));						
	}
		
	public void OnLinkedMovement(float tempDistanceMoved)
	{					
		if(constraintIndex < constraints.Length)
			if(constraints[constraintIndex].constrainCondition  == ConstraintCondition.Movement)		
			{				
				// The limits come from dis, so they are the values last applied rather than the
				// pending entry's. A zero limit disables its side: with min 0 and max 0.5, a move
				// of 0.6 fires and a move of 0.3 does not.
				if((dis.constrainMinDistance != 0f && tempDistanceMoved <= dis.constrainMinDistance) 
					|| (dis.constrainDistance != 0f && tempDistanceMoved >= dis.constrainDistance))		
				{
					dis.ResetProgressTransform();									
					StartCoroutine(OnConstraint(ConstraintCondition.Movement));					
				}								
			}
	}
	
	public void OnLinkedRotation(float tempDistanceRotated)
	{					
		if(constraintIndex < constraints.Length)
			if(constraints[constraintIndex].constrainCondition  == ConstraintCondition.Movement)		
			{				
				if((dis.rotationMinAngle != 0f && tempDistanceRotated <= dis.rotationMinAngle) 
					|| (dis.rotationAngle != 0f && tempDistanceRotated >= dis.rotationAngle))		
				{
					dis.ResetProgressTransform();									
					StartCoroutine(OnConstraint(ConstraintCondition.Movement));					
				}								
			}
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{						
		if(distate == DisassembleState.Disassembled && constraintIndex < constraints.Length)
					if(constraints[constraintIndex].constrainCondition == ConstraintCondition.LinkedDisassemble)
				StartCoroutine(OnConstraint(ConstraintCondition.LinkedDisassemble));				
	}
	
	private IEnumerator OnConstraint(ConstraintCondition constrainTrigger)
	{			
		// The condition is checked again after the wait, since another coroutine may have advanced
		// the index in the meantime.
		yield return new WaitForEndOfFrame();
		if(constraintIndex < constraints.Length)
        	if(constraints[constraintIndex].constrainCondition == constrainTrigger)		
			{				
				SetDisassemble(constraints[constraintIndex]);
				constraintIndex ++;				
			}	
		yield return 0;
	}
	
	private void SetDisassemble(Constraint cons)
	{
		dis.ResetProgressTransform();		
		dis.constrainDirection					 = cons.constrainDirection;	
		dis.constrainMandatory 					 = cons.constrainMandatory;
		dis.constrainMinDistance 			 	= cons.constrainMinDistance;
		dis.constrainDistance 				 		= cons.constrainDistance;
		
		dis.rotationDirection 					  = cons.rotationDirection;	
		dis.rotationMandatory 					 = cons.rotationMandatory;	
		dis.rotationMinAngle 			 		= cons.rotationMinAngle;
		dis.rotationAngle 				 		 	= cons.rotationAngle;
		
		dis.freeRotation 					 			 = cons.freeRotation;	
		
		dis.disassembleOnExceedMinConstraint = cons.disassembleOnExceedMinConstraint;  
		dis.disassembleOnExceedConstraint 		 = cons.disassembleOnExceedConstraint;	
		dis.renableCollisionsOnDisassemble  = cons.renableCollisionsOnDisassemble;	 
		dis.canDisassemble 					 = cons.canDisassemble;
		if(cons.setDisassembleState)
		dis.disassembleState						 = cons.disassembleState;
		
		if(cons.setDisassembleSound)
		dis.disassembleSound						 = cons.disassembleSound;
		
		
	}
		
	
}
