/*
 * Scrolls or stretches the textures of one material on this object by the change in a value
 * received as OnLinkedRotation or OnLinkedMovement. The first input is only a baseline. Every
 * later, different input shifts the main texture, and where the shader has them, _BumpMap and
 * _DetailAlbedoMap, by the same amount, so the layers stay aligned. For example, translation
 * (0.01, 0) and an input moving from 10 to 40 add 0.3 to the u offset.
 */
using UnityEngine;
using PrinoDex.Utilities;

public class LinkedTexture : MonoBehaviour {

	public LinkedMovementMode linkedMovementMode;
	public Vector2 linkedTranslationDirection;
	public Vector2 linkedScaleDirection;
	public int materialIndex;
	private bool init;
	private float prevangle;
	private float deltaangle;
	private Disassemble dis;
	private Material[] mats;

	protected void Start ()
	{
		dis = GetComponent<Disassemble>();
	}

	public void OnLinkedRotation (float angle)
	{
		if (linkedMovementMode == LinkedMovementMode.General) {
			DoLinkedMovement(angle);
		}
	}

	public void OnLinkedMovement (float deltadist)
	{
		if (linkedMovementMode==LinkedMovementMode.Translation)
		{
			DoLinkedMovement(deltadist);
		}
	}

	private void DoLinkedMovement (float angle)
	{
		if (dis&&(dis.GetDisassembleState()==DisassembleState.Disassembled)) {
			return;
		}

		if (!init) {
			prevangle = angle;
			init = true;
		}
		else if (prevangle != angle) {
			// The material list is fetched on every change: a RopeRenderer supplies only its
			// single material, so materialIndex must then be 0; otherwise Renderer.materials is
			// used.
			if (GetComponent<RopeRenderer>()) {
				mats = new Material[] { GetComponent<RopeRenderer>().Material } ;
			}
			else {
				mats = GetComponent<Renderer>().materials;
			}
			deltaangle += angle - prevangle;
			Vector2 deltaTranslate = deltaangle * linkedTranslationDirection;
			Vector2 deltaScale = deltaangle * linkedScaleDirection;
			
			if (linkedTranslationDirection != Vector2.zero) {
				mats[materialIndex].mainTextureOffset += deltaTranslate;
				SetPropertyOffset("_BumpMap",deltaTranslate);
				SetPropertyOffset("_DetailAlbedoMap",deltaTranslate);
			}
			if (linkedScaleDirection != Vector2.zero) {
				mats[materialIndex].mainTextureScale += deltaScale;
				SetPropertyScale("_BumpMap",deltaScale);
				SetPropertyScale("_DetailAlbedoMap",deltaScale);
			}
			// The sum is cleared after each call, so changes apply immediately with no threshold.
			deltaangle = 0f;

			prevangle = angle;
		}
	}

	private void SetPropertyOffset (string pname, Vector2 deltaTranslate)
	{
		if (mats[materialIndex].HasProperty(pname)) {
			Vector2 texoff = mats[materialIndex].GetTextureOffset(pname);
			texoff+=deltaTranslate;
			mats[materialIndex].SetTextureOffset(pname, texoff);
		}
		
	}
	
	private void SetPropertyScale (string pname, Vector2 deltaScale)
	{
		if (mats[materialIndex].HasProperty(pname)) {
			Vector2 texscale = mats[materialIndex].GetTextureScale(pname);
			texscale += deltaScale;
			mats[materialIndex].SetTextureScale(pname, texscale);
		}
		
	}

}
