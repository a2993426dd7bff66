using UnityEngine;

/// <summary>
/// Saves pictures to the device's photo album through the platform plugin.
/// </summary>
public static class PhotoAlbumUtils {

	/// <summary>
	/// fileName is a file in the temporary cache folder, where LevelUI writes its screenshot.
	/// </summary>
	public static void SaveImageToPhotoAlbum(string fileName) {
		PelvoVik.WeldetecPlugin.SavePicture(Application.temporaryCachePath + "/" + fileName);
	}
}
