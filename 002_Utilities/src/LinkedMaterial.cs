/*
 * Swaps one renderer material slot for setMaterial on a disassembly notification.
 */
using UnityEngine;

public class LinkedMaterial : MonoBehaviour {

	public int materialIndex;
	public Material setMaterial;
	
	void Start () {
		
	}
	
	public void OnLinkedDisassemble()
	{
		RefreshTouchAnim( gameObject, materialIndex, setMaterial );
	}
	
	void RefreshTouchAnim( GameObject go, int materialIndex, Material mat )
	{
		// materials returns a copy, so the array is edited and then assigned back.
		Material[] mats = GetComponent<Renderer>().materials;
		mats[materialIndex] = mat;
		GetComponent<Renderer>().materials = mats;
	}
}
