using UnityEngine;

/// <summary>
/// One picture of an item pack, shown by the store preview (ItemPreviewUI).
/// </summary>
[System.Serializable]
public class ItemPackImage {
	public Sprite image;
}
