/*
 * Exposes the sibling Disassemble's drag state and its world-space grip and touch positions.
 */
using UnityEngine;

[AddComponentMenu("SteamVR/SteamVRGrip")]
public class SteamVRGrip : MonoBehaviour {
	
    

	private Disassemble dis;
    
    private void Start ()
    {
        dis = GetComponent<Disassemble>();
    }

        
    public bool IsDragging()
	{
		// False without a Disassemble, and also once it counts as disassembled, even while it is
		// still dragged.
		return  dis && dis.IsDragging() && !dis.GetDisassembled();		
	}
	
		
    public Vector3 GetSupportGripPosition()
	{
        return dis.GetSpringPosPositionWorld();
	}
	
	public Vector3 GetSupportGripOffset()
	{
        return dis.GetSpringPosOffsetWorld();
	}
	
	
	
	public Vector3 GetProgressTouchPosition()
	{
		return  dis.GetProgressTouchPositionWorld();
	}
    
    

}
