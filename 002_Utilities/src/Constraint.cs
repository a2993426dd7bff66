/*
 * Serializable set of Disassemble settings plus the condition that applies them. Reconstrain keeps
 * an array of these and, when an entry's constrainCondition fires, copies every field onto its
 * Disassemble. The exceptions are disassembleState and disassembleSound, which are copied only
 * when setDisassembleState and setDisassembleSound are true.
 */
using UnityEngine;

[System.Serializable]
public class Constraint {
    
	public    ConstraintCondition constrainCondition;
	public    Vector3 constrainDirection;	
	public    bool 		constrainMandatory 						= false;
	public    float 	constrainMinDistance 					= 0f;
	public    float 	constrainDistance;	
	public    Vector3 	rotationDirection;	
	public    bool 		rotationMandatory 						= false;	
	public    float 	rotationMinAngle 						= 0f;	
	public    float 	rotationAngle;	
	public    bool 		freeRotation 							= false;			
	public 	  bool 		setDisassembleState 					= false;
	public 	  DisassembleState disassembleState;	
	public 	  bool 		disassembleOnExceedConstraint 	= true;	
	public 	  bool 		disassembleOnExceedMinConstraint 	= false;	
	public 	  bool 		setDisassembleSound 			= false;
	public 	  AudioClip disassembleSound;	
	public 	  bool renableCollisionsOnDisassemble 		= true;	
	public 	  bool canDisassemble 						= true;
	
	
}
