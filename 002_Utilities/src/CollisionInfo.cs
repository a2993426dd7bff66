/*
 * Serializable holder pairing an audio-source object with a source object.
 */
using UnityEngine;

[System.Serializable]
public class CollisionInfo {
	public GameObject audioSource;
	public GameObject source;
}
