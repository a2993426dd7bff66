/*
 * An about screen that goes back to the previous screen on Escape and opens outside pages from its
 * button handlers: a Facebook page through a helper given an app link and a web link, a YouTube
 * page in the browser, and two app-store listings.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

[AddComponentMenu("UI/AboutUI")]
public class AboutUI : BaseUI
{
	static string FBPROFILEURL = "fb://page/000000000000000";
	static string FBPAGEURL = "http://www.facebook.com/exampledeveloper";
	static string YOUTUBEURL = "youtube://user/exampledeveloper/videos";
	static string YOUTUBEPAGEURL = "https://www.youtube.com/user/exampledeveloper/videos";

	public GameObject rateUsText;
	public GameObject rateUsButton;

	// Use this for initialization
	protected void Start(){
	}

	// Update is called once per frame
	void Update(){
		// Escape is checked every frame, but PopGUI acts only when previousGui was set by a push,
		// so a screen made any other way ignores the key.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			PopGUI();
		}
	}

	protected IEnumerator OpenFacebookPage(){
		FacebookUtilsAndroid.OpenFacebookPage(FBPROFILEURL, FBPAGEURL);
		yield break;
	}

	protected IEnumerator OpenYoutubePage(){
		Application.OpenURL(YOUTUBEPAGEURL);
		yield break;
	}

	public void OnFacebookButton(){
		StartCoroutine(OpenFacebookPage());
	}

	public void OnYoutubeButton(){
		StartCoroutine(OpenYoutubePage());
	}

	public void OnRateUsButton(){
		Application.OpenURL("market://details?id=com.example.Disassembly3D");
	}

	public void OnDemolition3dButton(){
		Application.OpenURL("market://details?id=com.example.demolition3d");
	}
}
