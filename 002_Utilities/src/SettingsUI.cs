/*
 * Settings panel that copies stored preferences from GameManager into its toggles, bars and labels
 * in Start, then writes each change back through its public handlers. Some settings are also
 * applied at once through HardwareDetect, MusicPlayer or the quality description. The graphicsInit
 * and customGraphicsInit flags are set only after Start has loaded the matching toggles, so the
 * graphics handlers ignore calls until then. Several settings are stored as small integer codes
 * (view mode 0-4, quality 0-4 or 99, anti-aliasing 0-2, MSAA samples 0/2/4/8, effects 1 or 0), and
 * the loading and saving methods must agree on them.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/SettingsUI")]
public class SettingsUI : BaseUI {
	public GameObject restoreText;
	public GameObject restoreButton;
	public Toggle soundOnOffToggle;
	public Text slowMotionText;
	public Scrollbar slowMotionBar;
	public Text movementSpeedText;
	public Scrollbar movementSpeedBar;
	public Toggle touchPadPressToggle;
	public Toggle touchPadTouchToggle;
	public Toggle toolGripToggleToggle;
	public Toggle toolGripHoldToggle;
	public Toggle wiggleToggle;
	public GameObject wiggleText;
	public Toggle crossEyeToggle;
	public GameObject crossEyeText;
	public Toggle parallelEyeToggle;
	public GameObject parallelEyeText;
	public Toggle sbsToggle;
	public GameObject sbsText;
	public Toggle vrToggle;
	public GameObject vrText;
	public Toggle guideDotsToggle;
	public GameObject guideDotsText;
	public GameObject graphicsPanel;
	public GameObject graphicsCustomPanel;
	public Toggle graphicsCustomToggle;
	public Toggle graphicsUltimateToggle;
	public Toggle graphicsUltraToggle;
	public Toggle graphicsHighToggle;
	public Toggle graphicsMediumToggle;
	public Toggle graphicsLowToggle;
	/// <summary>
	/// Loaded in Start by ConvertGraphicsQualityToBool and not updated when a new level is saved.
	/// </summary>
	private int currentIndex;
	/// <summary>
	/// Set at the end of Start; OnGraphics returns without doing anything before that.
	/// </summary>
	private bool graphicsInit;
	/// <summary>
	/// Set once UpdateCustomGraphicsParameters has loaded the custom toggles; the anti-aliasing,
	/// MSAA, effect and reset handlers return early before that.
	/// </summary>
	private bool customGraphicsInit;
	public Toggle graphicsNoneAAToggle;
	public Toggle graphicsFXAAToggle;
	public Toggle graphicsTAAToggle;
	public Toggle graphicsMSAA0xToggle;
	public Toggle graphicsMSAA2xToggle;
	public Toggle graphicsMSAA4xToggle;
	public Toggle graphicsMSAA8xToggle;
	public Toggle graphicsBloomToggle;
	public Toggle graphicsSSAOToggle;
	public Toggle graphicsHDRToggle;
	public Toggle graphicsEyeAdaptToggle;
	public Text graphicsRestartText;
	public Text graphicsDescText;
	public Toggle fullScreenToggle;
	public Toggle focusOnSelectedToggle;
	public Toggle showControlsHelpToggle;

	protected void Start() {
		soundOnOffToggle.isOn = GameManager.GetInstance().GetSoundOn();
		guideDotsToggle.isOn = GameManager.GetInstance().GetGuideDots3D();
		fullScreenToggle.isOn = GameManager.GetInstance().GetFullscreen();
		focusOnSelectedToggle.isOn = GameManager.GetInstance().GetFocusOnSelected();
		showControlsHelpToggle.isOn = GameManager.GetInstance().GetShowCameraLookHelp();
		
		// The stored scale is shown as a rounded percentage, so 0.25 gives "25 %".
		slowMotionText.text = Mathf.RoundToInt(GameManager.GetInstance().GetSlowMotion() * 100) + " %";
		slowMotionBar.value = GameManager.GetInstance().GetSlowMotion();
		// The label shows the speed in metres per second with two decimals, while the bar takes
		// the raw stored value, so the two show different quantities.
		movementSpeedText.text = string.Format("{0:F2}", GameManager.GetInstance().GetMovementSpeedInMeters()) + " m/s";
		movementSpeedBar.value = GameManager.GetInstance().GetMovementSpeed();

		// 0 selects press and 1 selects touch; any other stored value leaves both toggles as they
		// are in the scene.
		switch(GameManager.GetInstance().GetTouchPadMovement()) {
			case 0:
				touchPadPressToggle.isOn = true;
				break;
			case 1:
				touchPadTouchToggle.isOn = true;
				break;
		}
		// 0 selects toggle mode and 1 selects hold mode; other values change neither toggle.
		switch(GameManager.GetInstance().GetToolGripMode()) {
			case 0:
				toolGripToggleToggle.isOn = true;
				break;
			case 1:
				toolGripHoldToggle.isOn = true;
				break;
		}
		Convert3DViewingModeToBool();
		
		// Quality toggles and custom parameters are loaded before the description is built,
		// because the description reads the quality toggles.
		ConvertGraphicsQualityToBool();
		UpdateCustomGraphicsParameters();
		UpdateGraphicsDescription();
		
		// Only from here on can OnGraphics save; any call it got while the quality toggles were
		// being set above returned without writing.
		graphicsInit = true;
	}

	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			// Releasing Escape leaves this panel through PopGUI.
			PopGUI();
		}
	}

	public void OnSoundOnOff() {
		// The setting is saved before the lookup, so it is kept even when no MusicPlayer exists.
		GameManager.GetInstance().SetSoundOn(soundOnOffToggle.isOn);
		// The leading slash limits the search to a root object with this name.
		GameObject musicPlayerGo = GameObject.Find("/MusicPlayer");
		if (musicPlayerGo) {
			MusicPlayer musicPlayer = musicPlayerGo.GetComponent<MusicPlayer>();
			musicPlayer.RefreshState();
		} else {
			print("Warning: MusicPlayer not found");
		}
	}
	
	public void OnGuideDots3D() {
		GameManager.GetInstance().SetGuideDots3D(guideDotsToggle.isOn);
	}

	public void OnFullscreen() {
		// The setting is saved before the root HardwareDetect object is looked up to refresh the
		// screen, so a missing object only loses the refresh.
		GameManager.GetInstance().SetFullscreen(fullScreenToggle.isOn);

		GameObject hardwareDetectGo = GameObject.Find("/HardwareDetect");
		if (hardwareDetectGo) {
			HardwareDetect hardwareDetect = hardwareDetectGo.GetComponent<HardwareDetect>();
			hardwareDetect.RefreshFullscreen();
		} else {
			print("Warning: HardwareDetect not found");
		}
	}
	
	public void OnFocusOnSelected() {
		GameManager.GetInstance().SetFocusOnSelected(focusOnSelectedToggle.isOn);
	}
	
	public void OnControlsHelp() {
		GameManager.GetInstance().SetShowCameraLookHelp(showControlsHelpToggle.isOn);
	}

	public void OnSlowMotion(float scale) {
		slowMotionText.text = Mathf.RoundToInt(scale * 100) + " %";
		slowMotionBar.value = scale;
		GameManager.GetInstance().SetSlowMotion(scale);
	}

	public void OnMovementSpeed(float speed) {
		// The bar and label are refreshed from what GameManager returns after saving, so they show
		// the stored value rather than the raw argument.
		GameManager.GetInstance().SetMovementSpeed(speed);
		movementSpeedText.text = string.Format("{0:F2}", GameManager.GetInstance().GetMovementSpeedInMeters()) + " m/s";
		movementSpeedBar.value = GameManager.GetInstance().GetMovementSpeed();
	}

	public void OnTouchPadMovementPress() {
		// 0 and 1 are the same codes Start reads back to choose the touch pad toggle.
		GameManager.GetInstance().SetTouchPadMovement(0);
	}
	
	public void OnTouchPadMovementTouch() {
		GameManager.GetInstance().SetTouchPadMovement(1);
	}
	
	public void OnToolGripToggle() {
		// 0 and 1 are the codes Start maps back to the toggle and hold toggles.
		GameManager.GetInstance().SetToolGripMode(0);
	}
	
	public void OnToolGripHold() {
		GameManager.GetInstance().SetToolGripMode(1);
	}
	
	public void OnAntiAliasing() {
		if(!customGraphicsInit)
			return;
		
		int antiAliasing = 0;
		// The first toggle found on wins; with none on, 0 (none) is kept and is both applied and
		// stored.
		if(graphicsNoneAAToggle.isOn)
			antiAliasing = 0;
		else if(graphicsFXAAToggle.isOn)
			antiAliasing = 1;
		else if(graphicsTAAToggle.isOn)
			antiAliasing = 2;
		
		HardwareDetect.SetGraphicsAntiAliasing(antiAliasing);
		GameManager.GetInstance().SetCustomGraphicsParameter("AntiAliasing", antiAliasing);
	}
	
	public void OnMSAA() {
		if(!customGraphicsInit)
			return;
		
		int msaa = 0;
		// Maps the chosen toggle to a sample count; with none on, 0 is kept, and the same number
		// goes to HardwareDetect and to storage.
		if(graphicsMSAA0xToggle.isOn)
			msaa = 0;
		else if(graphicsMSAA2xToggle.isOn)
			msaa = 2;
		else if(graphicsMSAA4xToggle.isOn)
			msaa = 4;
		else if(graphicsMSAA8xToggle.isOn)
			msaa = 8;
		
		HardwareDetect.SetGraphicsMSAA(msaa);
		GameManager.GetInstance().SetCustomGraphicsParameter("MSAA", msaa);
	}
	
	public void OnMiscEffects() {
		if(!customGraphicsInit)
			return;
		
		// Each effect is applied at once and stored as 1 or 0; UpdateCustomGraphicsParameters
		// reads only 1 as on.
		HardwareDetect.SetGraphicsBloom(graphicsBloomToggle.isOn);
		GameManager.GetInstance().SetCustomGraphicsParameter("Bloom", graphicsBloomToggle.isOn ? 1 : 0);
		HardwareDetect.SetGraphicsSSAO(graphicsSSAOToggle.isOn);
		GameManager.GetInstance().SetCustomGraphicsParameter("SSAO", graphicsSSAOToggle.isOn ? 1 : 0);
		HardwareDetect.SetGraphicsHDR(graphicsHDRToggle.isOn);
		GameManager.GetInstance().SetCustomGraphicsParameter("HDR", graphicsHDRToggle.isOn ? 1 : 0);
		HardwareDetect.SetGraphicsEyeAdapt(graphicsEyeAdaptToggle.isOn);
		GameManager.GetInstance().SetCustomGraphicsParameter("EyeAdapt", graphicsEyeAdaptToggle.isOn ? 1 : 0);
	}
	
	public void OnResetEffects() {
		if(!customGraphicsInit)
			return;
		
		// Only switches the toggles, to the same values OnGraphics applies for preset levels:
		// FXAA, 2x MSAA, bloom, SSAO and HDR on, eye adaptation off.
		graphicsFXAAToggle.isOn = true;
		graphicsMSAA2xToggle.isOn = true;
		graphicsBloomToggle.isOn = true;
		graphicsSSAOToggle.isOn = true;
		graphicsHDRToggle.isOn = true;
		graphicsEyeAdaptToggle.isOn = false;
	}
	
	public void OnGraphics() {
		if (!graphicsInit) {
			return;
		}
		
		// Preset levels push fixed post-processing values to HardwareDetect without storing them,
		// so the saved custom parameters remain for when Custom is chosen again.
		if(graphicsCustomToggle.isOn == false) {
			HardwareDetect.SetGraphicsAntiAliasing(1);
			HardwareDetect.SetGraphicsMSAA(2);
			HardwareDetect.SetGraphicsBloom(true);
			HardwareDetect.SetGraphicsSSAO(true);
			HardwareDetect.SetGraphicsHDR(true);
			HardwareDetect.SetGraphicsEyeAdapt(false);
		}
		
		// Saves the selected level, which may show the restart notice, then rebuilds the
		// description and the custom panel's visibility.
		ConvertGraphicsQualityToInt();
		UpdateGraphicsDescription();
	}
	
	public void OnWiggleToggle() {
		// Saves the mode, then shows only the wiggle help text; every view-mode handler hides the
		// guide dots text.
		Convert3DViewingModeToInt();
		
		wiggleText.SetActive(true);
		crossEyeText.SetActive(false);
		parallelEyeText.SetActive(false);
		sbsText.SetActive(false);
		vrText.SetActive(false);
		guideDotsText.SetActive(false);
	}
	
	public void OnCrossEyeToggle() {
		// Same steps as OnWiggleToggle, with only the cross-eye text shown.
		Convert3DViewingModeToInt();
		
		wiggleText.SetActive(false);
		crossEyeText.SetActive(true);
		parallelEyeText.SetActive(false);
		sbsText.SetActive(false);
		vrText.SetActive(false);
		guideDotsText.SetActive(false);
	}
	
	public void OnParallelEyeToggle() {
		Convert3DViewingModeToInt();
		
		wiggleText.SetActive(false);
		crossEyeText.SetActive(false);
		parallelEyeText.SetActive(true);
		sbsText.SetActive(false);
		vrText.SetActive(false);
		guideDotsText.SetActive(false);
	}
	
	public void OnSBSToggle() {
		Convert3DViewingModeToInt();
		
		wiggleText.SetActive(false);
		crossEyeText.SetActive(false);
		parallelEyeText.SetActive(false);
		sbsText.SetActive(true);
		vrText.SetActive(false);
		guideDotsText.SetActive(false);
	}
	
	public void OnVRToggle() {
		Convert3DViewingModeToInt();
		
		wiggleText.SetActive(false);
		crossEyeText.SetActive(false);
		parallelEyeText.SetActive(false);
		sbsText.SetActive(false);
		vrText.SetActive(true);
		guideDotsText.SetActive(false);
	}

	public void OnRestorePurchases() {
		string itemTitle = "Restore";
		string productId = "RestorePurchases";
		// An empty image array is passed, so the preview opens with no images.
		SwitchToPreview(itemTitle, productId, new ItemPackImage[0]);
	}

	protected void SwitchToPreview(string itemTitle, string productId, ItemPackImage[] previewImages) {
		// instantiate and prepare the item preview UI
		GameObject itemPreviewGo = Instantiate(itemPreview, Vector3.zero, Quaternion.identity);
		ItemPreviewUI itemPreviewUI = itemPreviewGo.GetComponent<ItemPreviewUI>();
		itemPreviewUI.productId = productId;
		itemPreviewUI.itemTitle = itemTitle;
		itemPreviewUI.itemImages = previewImages;
		itemPreviewUI.previousGui = gameObject;
		
		// switch GUIs - don't keep a reference around
		itemPreviewUI.PushGUI(gameObject, itemPreviewGo);
		Destroy(itemPreviewGo);
	}
	
	private void Convert3DViewingModeToBool() {
		// Codes 0 to 4 match Convert3DViewingModeToInt; any other stored value leaves all
		// view-mode toggles unchanged.
		switch(GameManager.GetInstance().GetViewingMode3D()) {
			case 0:
				wiggleToggle.isOn = true;
				break;
			case 1:
				crossEyeToggle.isOn = true;
				break;
			case 2:
				parallelEyeToggle.isOn = true;
				break;
			case 3:
				sbsToggle.isOn = true;
				break;
			case 4:
				vrToggle.isOn = true;
				break;
		}
	}
	
	private void Convert3DViewingModeToInt() {
		// Every toggle is checked, so if several were on, the last one checked (VR, 4) would be
		// the value left stored.
		if(wiggleToggle.isOn) {
			print("gm set wiggle");
			GameManager.GetInstance().SetViewingMode3D(0);
		}
		if(crossEyeToggle.isOn) {
			print("gm set cross");
			GameManager.GetInstance().SetViewingMode3D(1);
		}
		if(parallelEyeToggle.isOn) {
			print("gm set parallel");
			GameManager.GetInstance().SetViewingMode3D(2);
		}
		if(sbsToggle.isOn) {
			print("gm set sbs");
			GameManager.GetInstance().SetViewingMode3D(3);
		}
		if(vrToggle.isOn) {
			print("gm set vr");
			GameManager.GetInstance().SetViewingMode3D(4);
		}
	}
	
	/// <summary>
	/// The stored quality is kept for ConvertGraphicsQualityToInt, which shows the restart notice only
	/// when the selection differs from it; 99 is the custom level.
	/// </summary>
	private void ConvertGraphicsQualityToBool() {
		// A stored value outside 0-4 and 99 turns on no quality toggle.
		currentIndex = GameManager.GetInstance().GetGraphicsQuality();
		if(currentIndex == 0)
			graphicsLowToggle.isOn = true;
		else if(currentIndex == 1)
			graphicsMediumToggle.isOn = true;
		else if(currentIndex == 2)
			graphicsHighToggle.isOn = true;
		else if(currentIndex == 3)
			graphicsUltraToggle.isOn = true;
		else if(currentIndex == 4)
			graphicsUltimateToggle.isOn = true;
		else if(currentIndex == 99)
			graphicsCustomToggle.isOn = true;
	}
	
	private void ConvertGraphicsQualityToInt() {
		// Each branch saves its own code and compares the opening level with HardwareDetect's
		// index constant; the restart notice is only ever switched on here, never off.
		if(graphicsLowToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(0);
			if(currentIndex != HardwareDetect.SimpleIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
		if(graphicsMediumToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(1);
			if(currentIndex != HardwareDetect.GoodIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
		if(graphicsHighToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(2);
			if(currentIndex != HardwareDetect.BeautifulIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
		if(graphicsUltraToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(3);
			if(currentIndex != HardwareDetect.FantasticIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
		if(graphicsUltimateToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(4);
			if(currentIndex != HardwareDetect.UltimateIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
		if(graphicsCustomToggle.isOn) {
			GameManager.GetInstance().SetGraphicsQuality(99);
			if(currentIndex != HardwareDetect.CustomIndex)
				graphicsRestartText.gameObject.SetActive(true);
		}
	}
	
	private void UpdateCustomGraphicsParameters() {
		// An unknown stored value leaves the anti-aliasing or MSAA toggles untouched.
		switch(GameManager.GetInstance().GetCustomGraphicsParameter("AntiAliasing")) {
		case 0:
			graphicsNoneAAToggle.isOn = true;
			break;
		case 1:
			graphicsFXAAToggle.isOn = true;
			break;
		case 2:
			graphicsTAAToggle.isOn = true;
			break;
		}
		switch(GameManager.GetInstance().GetCustomGraphicsParameter("MSAA")) {
		case 0:
			graphicsMSAA0xToggle.isOn = true;
			break;
		case 2:
			graphicsMSAA2xToggle.isOn = true;
			break;
		case 4:
			graphicsMSAA4xToggle.isOn = true;
			break;
		case 8:
			graphicsMSAA8xToggle.isOn = true;
			break;
		}
		// Only a stored 1 turns an effect toggle on; 0 or any other value turns it off.
		graphicsBloomToggle.isOn = (GameManager.GetInstance().GetCustomGraphicsParameter("Bloom") == 1) ? true : false;
		graphicsSSAOToggle.isOn = (GameManager.GetInstance().GetCustomGraphicsParameter("SSAO") == 1) ? true : false;
		graphicsHDRToggle.isOn = (GameManager.GetInstance().GetCustomGraphicsParameter("HDR") == 1) ? true : false;
		graphicsEyeAdaptToggle.isOn = (GameManager.GetInstance().GetCustomGraphicsParameter("EyeAdapt") == 1) ? true : false;
		
		// Set last, so the effect handlers cannot save a half-loaded set of toggles while the
		// toggles above are being changed.
		customGraphicsInit = true;
	}
	
	private void UpdateGraphicsDescription() {
		// The custom panel is hidden first and shown again only for Custom, so leaving Custom
		// closes it.
		graphicsCustomPanel.SetActive(false);
		
		// If more than one quality toggle were on, the last matching one would decide the text.
		if(graphicsLowToggle.isOn)
			graphicsDescText.text = "Quarter resolution textures, No shadows.";
		if(graphicsMediumToggle.isOn)
			graphicsDescText.text = "Half resolution textures, Low resolution shadows.";
		if(graphicsHighToggle.isOn)
			graphicsDescText.text = "Full resolution textures, High resolution shadows.";
		if(graphicsUltraToggle.isOn)
			graphicsDescText.text = "High + Soft shadows, Sun shafts.";
		if(graphicsUltimateToggle.isOn)
			graphicsDescText.text = "Ultra + HDR, Post processing, FXAA, Bloom, SSAO, Anisotropic textures.";
		if(graphicsCustomToggle.isOn) {
			graphicsDescText.text = "Ultimate with configurable post processing settings.";
			graphicsCustomPanel.SetActive(true);
		}
		graphicsDescText.gameObject.SetActive(true);
	}
}
