/*
 * Serializable data for one sequence step: a sprite sheet object with its offset, wait time and
 * color, two sprite sheet references, and play and fold-out flags.
 */
using System;
using UnityEngine;

[Serializable]
public class HTSequence
{
	[SerializeField]
	public GameObject spriteSheet;
	[SerializeField]
	public Vector3 offset;
	[SerializeField]
	public float waittingTime;
	[SerializeField]
	public Color color;
	[SerializeField]
	public GameObject spriteSheetRef;
	[SerializeField]
	public GameObject oldSpriteSheetRef;
	[SerializeField]
	public bool play = false;
	[SerializeField]
	public bool foldOut = true;

}
