/*
 * Title screen that picks a splash texture to match the screen and swaps it in whenever the screen
 * width changes. It quits on Escape, or through OnExit outside the editor. Start fills
 * splashImageInfos with each known size and its portrait inverse. LoadSplash looks for an exact
 * size first and otherwise the closest aspect ratio, and Update assigns the result to the RawImage
 * on the Splash child.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/TitleUI")]
public class TitleUI : BaseUI {
	public GameObject exitButton;

	private GameObject splash;
	private Texture2D splashImage;
	/// <summary>
	/// Width seen at the last load; because it starts at 0, the first Update loads a splash.
	/// </summary>
	private int screenWidth;
	private List<SplashImageInfo> splashImageInfos = new List<SplashImageInfo>();

	private class SplashImageInfo {
		public SplashImageInfo(int width, int height) {
			Width = width;
			Height = height;
		}

		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>
		/// Float division, so 2560 by 1440 gives about 1.778.
		/// </summary>
		public float Aspect { get { return (float)Width / Height; } }
		/// <summary>
		/// Names the Resources asset to load, for example Title1920x1200.
		/// </summary>
		public string Filename { get { return "Title" + Width + "x" + Height; } }
		public SplashImageInfo Invert { get { return new SplashImageInfo(Height, Width); } }
	}

	private void Start() {
		SplashImageInfo[] _splashImageInfos = new SplashImageInfo[] {
				new SplashImageInfo( 1920, 1200 )
				, new SplashImageInfo( 1920, 1280 )
				, new SplashImageInfo( 2436, 1125 ) // iphone X
				, new SplashImageInfo( 2560, 1440 ) // steamvr
				, new SplashImageInfo( 2732, 2048 ) // ipad pro
			};

		foreach(SplashImageInfo sInfo in _splashImageInfos)
		{
			splashImageInfos.Add(sInfo);
			// Adding the inverse puts the portrait size in the list too, giving ten entries from
			// five landscape ones.
			splashImageInfos.Add(sInfo.Invert);
		}

		splash = transform.Find("Splash").gameObject;
		DontDestroyOnLoad(this);
	}
	
	protected void OnGUI() {
		// OnGUI can run more than once per frame, once per GUI event, so this call is made at that
		// rate.
		StylusTracker.UpdateTapCount(1.0f);
	}
	
	private void LoadSplash() {
		screenWidth = Screen.width;
		
		foreach(SplashImageInfo splashImageInfo in splashImageInfos) {
			if(splashImageInfo.Width == Screen.width && splashImageInfo.Height == Screen.height) {
				splashImage = Resources.Load(splashImageInfo.Filename) as Texture2D;
				print("Splash image: " + splashImageInfo.Filename);
				return;
			}
		}
		
		float screenAspect = (float)Screen.width / Screen.height;
		print("Screen aspect: " + screenAspect);
		// The starting guess is 2560x1440 for landscape or 1440x2560 for portrait, both of which
		// are in the list, so another entry must be at least as close to replace it.
		SplashImageInfo loadSplashInfo = (screenAspect < 1) ? new SplashImageInfo( 1440, 2560 ) : new SplashImageInfo( 2560, 1440 );
		float aspectDistance = Mathf.Abs(loadSplashInfo.Aspect - screenAspect);

		foreach(SplashImageInfo splashImageInfo in splashImageInfos) {
			// With <=, a later entry at an equal distance replaces an earlier one. A 1024x768
			// screen (aspect 1.333) steps through 1920x1200 and 1920x1280 and ends at 2732x2048
			// (1.334).
			if(Mathf.Abs(splashImageInfo.Aspect - screenAspect) <= aspectDistance) {
				aspectDistance = Mathf.Abs(splashImageInfo.Aspect - screenAspect);
				loadSplashInfo = splashImageInfo;
			}
		}
		// Resources.Load returns null for a missing name, and the as cast then leaves splashImage
		// null instead of throwing.
		splashImage = Resources.Load(loadSplashInfo.Filename) as Texture2D;
		print("Splash image: " + loadSplashInfo.Filename);
	}

	public void OnExit() {
		// reset achievements in editor
		if (Application.isEditor) {
			AchievementManager.Instance.ResetAllStats();
		}
		else {
			Application.Quit();
		}
	}

	public void OnCloseWelcomeUI() {
		// Closing the welcome screen turns off the same camera-look help flag that SettingsUI
		// edits.
		GameManager.GetInstance().SetShowCameraLookHelp(false);
	}

	protected void Update() {
		// Only a width change triggers a reload; a change of height alone keeps the current image.
		if(screenWidth != Screen.width) {
			LoadSplash();
			splash.GetComponent<RawImage>().texture = splashImage;
		}
		if(Input.GetKeyUp(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
