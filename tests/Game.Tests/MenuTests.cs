/*
 * Drives the game's menu, level-screen, settings, quality, achievement and small UI components by
 * advancing frames and seconds through Host, then checks what they show and what they save. Small
 * builders (Child, Fill, Level, Settings, Wire, Tracker, Check) put together the objects a scene
 * would hold, so each test sets up only what it uses. Settings are checked on the live GameManager
 * and again through FreshGameManager, to see what a new instance reads back from PlayerPrefs.
 * Dispose puts the screen size back, because one test changes it.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's screens around a level, their settings and records (issue 4).</summary>
public class MenuTests : GameTest {
	/// <summary>
	/// The title test sets the screen to 1920 by 1200 and then 2000 by 1000, so the size is reset
	/// to 1280 by 720 before the base cleanup runs, and later tests don't inherit it.
	/// </summary>
	public override void Dispose() {
		Host.SetScreenSize(1280, 720);
		base.Dispose();
	}

	/// <summary>The back key (Escape) pressed and let go.</summary>
	static void Escape() {
		// The key is pressed in one frame and released in the next, so code that watches for the
		// key going down or coming up sees each change in its own frame.
		Host.SetKey(KeyCode.Escape, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.Escape, false);
		Host.RunFrames(1);
	}

	/// <summary>
	/// Passing null as parent, as the VR test does, leaves the object at the root. SetParent with
	/// false keeps the local position and scale rather than the world ones, and active lets panels
	/// start hidden.
	/// </summary>
	static GameObject Child(Transform parent, string name, bool active = true) {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>Gives the named fields (else all the screen's own unset ones) a child: a hidden panel or a shown component.</summary>
	static void Fill(MonoBehaviour screen, params string[] names) {
		// With names given, inherited public fields count too, and each named field is set even if
		// it is already filled. With no names, DeclaredOnly limits the scan to fields the screen's
		// own class declares, and only null ones are filled. For example, Fill(s) on SettingsUI
		// fills its own unset fields, while Level passes an explicit list for LevelUI.
		BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | (names.Length == 0 ? BindingFlags.DeclaredOnly : 0);
		foreach (FieldInfo f in screen.GetType().GetFields(flags)) {
			if (names.Length > 0 ? !names.Contains(f.Name) : f.GetValue(screen) != null)
				continue;
			// GameObject fields get an inactive child, since panels start hidden. Component-typed
			// fields get an active child that carries that component. Fields of any other type are
			// left alone.
			if (f.FieldType == typeof(GameObject))
				f.SetValue(screen, Child(screen.transform, f.Name, false));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(screen, Child(screen.transform, f.Name).AddComponent(f.FieldType));
		}
	}

	/// <summary>
	/// The MainCamera tag is what lets Camera.main find it.
	/// </summary>
	static GameObject MainCamera() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		return cam;
	}

	/// <summary>A level scene's objects but its parts: the main camera, PurchaseManager and LevelUI with its widgets and prefabs.</summary>
	static LevelUI Level(int level) {
		// Every field is assigned inside the Host.Suspend scope. Returning from inside the using
		// still disposes the scope, but only after the LevelUI is fully set up.
		using (Host.Suspend()) {
			GameObject cam = MainCamera();
			// The level scene has a child named Foam under the camera, so one is built here.
			new GameObject("Foam").transform.SetParent(cam.transform, false);
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			LevelUI ui = new GameObject("LevelUI").AddComponent<LevelUI>();
			ui.level = level;
			ui.mouseOrbit = cam.AddComponent<MouseOrbit>();
			ui.completeSound = AudioClip.Create("Complete", 44100, 1, 44100, false);
			// Only these named fields are filled, including any inherited ones; the remaining
			// fields are set by hand below.
			Fill(ui, "scoreText", "timeText", "partsText", "bonusText", "completeTitleText", "completeScoreText",
				"completeHighScoreText", "completeTimeText", "completeBestTimeText", "exitPanel", "screenShotPanel",
				"completePanel", "bombUnlockPanel", "buyBombPanel", "bombLockButton", "bombUnlockButton",
				"bombExplodeButton", "hintButton", "hintPanel", "timeSlider", "bombPrefab", "loadingScreen");
			// The slider starts hidden and reports each change to OnTimeSlider, which the bomb
			// test relies on when it moves the value.
			ui.timeSlider.gameObject.SetActive(false);
			ui.timeSlider.onValueChanged.AddListener(value => ui.OnTimeSlider());
			ui.cameraLook = Child(ui.transform, "CameraLook");
			ui.bottomBar = Child(ui.transform, "BottomBar");
			ui.bottomBar.AddComponent<HorizontalLayoutGroup>();
			ui.loadingScreen.AddComponent<LoadingUI>();
			// The bomb prefab gets a mesh and a Bomb with one explosion, an inactive child, for
			// OnBomb to place and set off.
			ui.bombPrefab.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			ui.bombPrefab.AddComponent<Bomb>().bombExplosions = new[] { new BombExplosion { explosion = Child(ui.transform, "Explosion", false) } };
			ui.bombPosition = new Vector3(100f, 0f, 0f);
			return ui;
		}
	}

	/// <summary>The settings screen as its scene holds it, the restart notice hidden.</summary>
	static SettingsUI Settings() {
		// Fill with no names fills every unset public field SettingsUI declares. The restart
		// notice is then hidden, so tests can see whether a preset change shows it.
		SettingsUI s = new GameObject("Settings").AddComponent<SettingsUI>();
		Fill(s);
		s.graphicsRestartText.gameObject.SetActive(false);
		return s;
	}

	/// <summary>The settings screen's toggles call its handlers, as its scene wires them.</summary>
	static SettingsUI Wire(SettingsUI s) {
		// Several toggles of one group share a handler, so the handler has to read the toggles'
		// states itself.
		On(s.OnSoundOnOff, s.soundOnOffToggle);
		On(s.OnGuideDots3D, s.guideDotsToggle);
		On(s.OnFullscreen, s.fullScreenToggle);
		On(s.OnFocusOnSelected, s.focusOnSelectedToggle);
		On(s.OnControlsHelp, s.showControlsHelpToggle);
		On(s.OnTouchPadMovementPress, s.touchPadPressToggle);
		On(s.OnTouchPadMovementTouch, s.touchPadTouchToggle);
		On(s.OnToolGripToggle, s.toolGripToggleToggle);
		On(s.OnToolGripHold, s.toolGripHoldToggle);
		On(s.OnWiggleToggle, s.wiggleToggle);
		On(s.OnCrossEyeToggle, s.crossEyeToggle);
		On(s.OnParallelEyeToggle, s.parallelEyeToggle);
		On(s.OnSBSToggle, s.sbsToggle);
		On(s.OnVRToggle, s.vrToggle);
		On(s.OnGraphics, s.graphicsCustomToggle, s.graphicsUltimateToggle, s.graphicsUltraToggle, s.graphicsHighToggle,
			s.graphicsMediumToggle, s.graphicsLowToggle);
		// Each group's toggles are listed in their stored order. For antialiasing, None, FXAA and
		// TAA match the saved values 0, 1 and 2, as the graphics test shows when TAA is saved as
		// 2.
		On(s.OnAntiAliasing, s.graphicsNoneAAToggle, s.graphicsFXAAToggle, s.graphicsTAAToggle);
		On(s.OnMSAA, s.graphicsMSAA0xToggle, s.graphicsMSAA2xToggle, s.graphicsMSAA4xToggle, s.graphicsMSAA8xToggle);
		On(s.OnMiscEffects, s.graphicsBloomToggle, s.graphicsSSAOToggle, s.graphicsHDRToggle, s.graphicsEyeAdaptToggle);
		return s;
	}

	/// <summary>
	/// The toggle's new bool is dropped and the handler is called with no argument.
	/// </summary>
	static void On(UnityAction handler, params Toggle[] toggles) {
		foreach (Toggle t in toggles)
			t.onValueChanged.AddListener(on => handler());
	}

	/// <summary>A choice in a toggle group: the old toggle goes off, then the new one on.</summary>
	static void Pick(Toggle from, Toggle to) {
		// Turning the old toggle off first lets its handler run before the new one is on, so the
		// new toggle's handler runs last and sees the final state. Pick(a, a) turns a toggle off
		// and on again, which re-picks the same choice.
		from.isOn = false;
		to.isOn = true;
	}

	[Fact]
	public void SettingsAreSavedOnlyWhenChangedAndReadBack() {
		// Setting sound on, quality 1 and slow motion 0.05 writes none of their keys. So these are
		// the values already held, and setting a value it already has is not stored.
		GameManager gm = GameManager.GetInstance();
		gm.SetSoundOn(true);
		gm.SetGraphicsQuality(1);
		gm.SetSlowMotion(0.05f);
		Assert.False(PlayerPrefs.HasKey("SoundOn") || PlayerPrefs.HasKey("GraphicsQuality") || PlayerPrefs.HasKey("SlowMotion"));

		gm.SetSoundOn(false);
		gm.SetViewingMode3D(2);
		gm.SetGuideDots3D(false);
		gm.SetShowCameraLookHelp(false);
		gm.SetFocusOnSelected(false);
		gm.SetGraphicsQuality(99);
		gm.SetSlowMotion(0.35f);
		gm.SetMovementSpeed(0.1234f);
		// A speed of 0.1234 comes back as 0.125, so the speed is stored rounded, and the same
		// value survives a reload below.
		Assert.Equal(0.125f, gm.GetMovementSpeed(), 5);
		// Setting one custom parameter also stores the others: CustomMSAA reads 2 although only
		// Bloom was set.
		gm.SetCustomGraphicsParameter("Bloom", 0);
		Assert.Equal(2, PlayerPrefs.GetInt("CustomMSAA", -1));
		gm.SetCustomGraphicsParameter("MSAA", 8);

		// A new GameManager must read back every value changed above.
		GameManager fresh = FreshGameManager();
		Assert.False(fresh.GetSoundOn() || fresh.GetGuideDots3D() || fresh.GetShowCameraLookHelp() || fresh.GetFocusOnSelected());
		Assert.Equal(2, fresh.GetViewingMode3D());
		Assert.Equal(99, fresh.GetGraphicsQuality());
		Assert.Equal(0.35f, fresh.GetSlowMotion());
		Assert.Equal(0.125f, fresh.GetMovementSpeed(), 5);
		// The expected read-backs are AntiAliasing 1, MSAA 8 as just set, SSAO 1, EyeAdapt 0,
		// Bloom 0 as set, and HDR 1.
		Assert.Equal(new[] { 1, 8, 1, 0, 0, 1 }, new[] { "AntiAliasing", "MSAA", "SSAO", "EyeAdapt", "Bloom", "HDR" }.Select(fresh.GetCustomGraphicsParameter));
	}

	[Fact]
	public void ScreensArePushedPoppedAndSwitchedAndEscapeGoesBack() {
		// The title stays active, while the menu and both prefabs start inactive and are shown
		// only when pushed.
		BaseUI title = new GameObject("Title").AddComponent<BaseUI>();
		GameObject menu = new GameObject("MainMenu");
		MainMenuUI menuUI = menu.AddComponent<MainMenuUI>();
		menu.SetActive(false);
		GameObject aboutPrefab = new GameObject("About");
		aboutPrefab.AddComponent<AboutUI>();
		aboutPrefab.SetActive(false);
		SettingsUI settingsPrefab = Settings();
		settingsPrefab.gameObject.SetActive(false);
		Host.RunFrames(1);

		// PushActiveGUI hides the pusher, shows the target in place and records the pusher as the
		// target's previousGui, which Escape follows back.
		title.PushActiveGUI(menu);
		Assert.False(title.gameObject.activeSelf);
		Assert.True(menu.activeSelf);
		Assert.Same(title.gameObject, menuUI.previousGui);
		Escape();
		Assert.True(title.gameObject.activeSelf);
		Assert.False(menu.activeSelf);

		title.PushActiveGUI(menu);
		// PushGUI with a prefab makes a new copy. FindObjectOfType finds the copy, because it
		// skips inactive objects such as the prefab. Escape then destroys that copy rather than
		// hiding it.
		menuUI.PushGUI(aboutPrefab);
		AboutUI about = Object.FindObjectOfType<AboutUI>();
		Assert.False(menu.activeSelf);
		Assert.Same(menu, about.previousGui);
		Escape();
		Assert.True(about == null);
		Assert.True(menu.activeSelf);

		menuUI.PushGUI(settingsPrefab.gameObject);
		SettingsUI settings = Object.FindObjectOfType<SettingsUI>();
		Host.RunFrames(1);
		Assert.False(menu.activeSelf);
		Escape();
		Assert.True(settings == null);
		Assert.True(menu.activeSelf);
		// The menu keeps its own way back past the screens it pushed.
		Escape();
		Assert.True(title.gameObject.activeSelf);
		title.PushActiveGUI(menu);

		// SwitchGUI replaces the menu outright: after a frame the menu is destroyed, and the new
		// About copy has no previousGui.
		menuUI.SwitchGUI(aboutPrefab);
		Host.RunFrames(1);
		about = Object.FindObjectOfType<AboutUI>();
		Assert.True(menuUI == null);
		Assert.True(about.gameObject.activeSelf);
		Assert.Null(about.previousGui);
	}

	/// <summary>
	/// Registers a small texture under name as a resource the title screen can pick.
	/// </summary>
	static Texture2D Splash(string name) {
		Texture2D t = new Texture2D(4, 4, TextureFormat.RGB24, false);
		Host.RegisterResource(name, t);
		return t;
	}

	[Fact]
	public void TitleShowsTheSplashForTheScreenAndQuitsOnEscape() {
		// Title1920x1200 matches the first screen size exactly. At 2000 by 1000, which matches
		// neither texture, the wide one is shown.
		Texture2D exact = Splash("Title1920x1200"), wide = Splash("Title2436x1125");
		Host.SetScreenSize(1920, 1200);
		TitleUI title = new GameObject("Title").AddComponent<TitleUI>();
		RawImage splash = Child(title.transform, "Splash").AddComponent<RawImage>();
		Host.RunFrames(1);
		Assert.Same(exact, splash.texture);
		Host.SetScreenSize(2000, 1000);
		Host.RunFrames(1);
		Assert.Same(wide, splash.texture);

		// Closing the welcome screen turns off the camera-look help and saves that, so a fresh
		// GameManager reads false. Escape on the title then makes Host record a quit.
		title.OnCloseWelcomeUI();
		Assert.False(FreshGameManager().GetShowCameraLookHelp());
		Assert.False(Host.quitCalled);
		Escape();
		Assert.True(Host.quitCalled);
	}

	[Fact]
	public void LevelScreenShowsProgressThenTheCompletePanelAndUnlocksTheBomb() {
		// Lid (8) and Screw (4) are required, and the optional Sticker (2) is a bonus. So
		// partsText counts the 2 required parts left and bonusText the 1 optional one.
		Disassemble lid = Part("Lid", 8), screw = Part("Screw", 4), sticker = Part("Sticker", 2);
		sticker.isOptional = true;
		LevelUI ui = Level(3);
		Host.RunFrames(1);
		Assert.Equal("2", ui.partsText.text);
		Assert.Equal("1", ui.bonusText.text);
		Assert.True(ui.bombLockButton.activeSelf);

		// Sixty-one seconds in half-second steps makes the clock read 01:01. Taking the Lid scores
		// 8 and leaves 1 part.
		Host.RunSeconds(61f, 0.5f);
		TakeOff(lid);
		Host.RunFrames(1);
		Assert.Equal("8", ui.scoreText.text);
		Assert.Equal("1", ui.partsText.text);
		Assert.Equal("01:01", ui.timeText.text);
		// After the last required part, the complete panel is still hidden at 2.9 seconds and
		// shown by 3.1. The score 8 + 4 = 12 is also a new high score, and the time is a new best.
		TakeOff(screw);
		Host.RunSeconds(2.9f);
		Assert.False(ui.completePanel.activeSelf);
		Host.RunSeconds(0.2f);
		Assert.True(ui.completePanel.activeSelf);
		Assert.Equal("Disassembled!", ui.completeTitleText.text);
		Assert.Equal("12", ui.completeScoreText.text);
		Assert.Equal("12  New!", ui.completeHighScoreText.text);
		Assert.StartsWith("01:01.", ui.completeTimeText.text);
		Assert.Equal(ui.completeTimeText.text + "  New!", ui.completeBestTimeText.text);
		Assert.True(ui.bombUnlockPanel.activeSelf);
		// The bomb unlock button shows one frame after the unlock panel.
		Host.RunFrames(1);
		Assert.True(ui.bombUnlockButton.activeSelf);
	}

	[Fact]
	public void ExtendedPlayGoesOnUntilTheBonusPartsAreDone() {
		// Only the Lid is required here, so taking it completes the level while the optional
		// Sticker remains.
		Disassemble lid = Part("Lid", 8), sticker = Part("Sticker", 2);
		sticker.isOptional = true;
		LevelUI ui = Level(3);
		Host.RunSeconds(61f, 0.5f);
		TakeOff(lid);
		Host.RunSeconds(3.1f);
		Assert.True(ui.completePanel.activeSelf);

		// Extended play closes the panel and keeps it closed while a bonus part remains.
		ui.OnExtendedPlay();
		Host.RunSeconds(4f);
		Assert.False(ui.completePanel.activeSelf);
		// An exploded bonus part ends extended play as Destroyed!, with a score of 0 and no time.
		sticker.isExploded = true;
		TakeOff(sticker);
		Host.RunSeconds(3.1f);
		Assert.True(ui.completePanel.activeSelf);
		Assert.Equal("Destroyed!", ui.completeTitleText.text);
		Assert.Equal("0", ui.completeScoreText.text);
		Assert.Equal("--:--.--", ui.completeTimeText.text);

		// With no parts left, ten seconds of extended play pass without the panel coming back.
		ui.OnExtendedPlay();
		Host.RunSeconds(10f);
		Assert.False(ui.completePanel.activeSelf);
	}

	[Fact]
	public void ExitPanelReloadAndMainMenuLeaveTheLevel() {
		// The menu exists before the level loads and is hidden. The registered Level3 scene builds
		// a Lid and the level screen.
		GameObject menu = new GameObject("MainMenu");
		menu.AddComponent<MainMenuUI>();
		Host.RegisterScene("Level3", () => {
			Part("Lid", 8);
			Level(3);
		});
		Host.RunFrames(1);
		menu.SetActive(false);
		Host.LoadScene("Level3");
		Host.RunFrames(1);
		LevelUI ui = Object.FindObjectOfType<LevelUI>();

		// The first Escape opens the exit panel and the second closes it.
		Escape();
		Assert.True(ui.exitPanel.activeSelf);
		Escape();
		Host.RunFrames(1);
		Assert.False(ui.exitPanel.activeSelf);

		// Reload clears the scene first, so the Lid is gone a frame later. A few frames after
		// that, a new LevelUI and Lid exist, the old LevelUI is destroyed, and the part count is 1
		// again.
		ui.OnReload();
		Host.RunFrames(1);
		Assert.Null(GameObject.Find("Lid"));
		Host.RunFrames(3);
		LevelUI reloaded = Object.FindObjectOfType<LevelUI>();
		Assert.True(ui == null);
		Assert.NotNull(GameObject.Find("Lid"));
		Assert.Equal(1, GameManager.GetInstance().GetParts());

		// Going back to the main menu destroys the level, keeps a main camera and shows the hidden
		// menu again.
		reloaded.OnMainMenu();
		Host.RunFrames(1);
		Assert.True(reloaded == null);
		Assert.Null(GameObject.Find("Lid"));
		Assert.NotNull(Camera.main);
		Assert.True(menu.activeSelf);
	}

	[Fact]
	public void HintButtonAppearsWhenFewPartsStayTooLongAndAHintKeepsNoRecord() {
		// One optional bonus part plus 20 required parts, each with a TouchAnim the hint can
		// select.
		Part("Sticker", 2).isOptional = true;
		Disassemble[] parts = new Disassemble[20];
		for (int i = 0; i < parts.Length; i++) {
			parts[i] = Part("Part" + i, 4);
			parts[i].gameObject.AddComponent<TouchAnim>();
		}
		LevelUI ui = Level(5);
		Host.RunFrames(1);
		// With 19 parts taken, one stays. The hint button is still hidden after 298 seconds and
		// shown by 302.
		for (int i = 0; i < 19; i++)
			TakeOff(parts[i]);
		Host.RunSeconds(298f, 1f);
		Assert.False(ui.hintButton.activeSelf);
		Host.RunSeconds(4f, 1f);
		Assert.True(ui.hintButton.activeSelf);

		// The hint selects the remaining part's TouchAnim, closes the hint panel the next frame
		// and deselects the part after 0.6 seconds.
		ui.OnHintButton();
		Assert.True(ui.hintPanel.activeSelf);
		ui.OnHintEnable();
		TouchAnim last = parts[19].GetComponent<TouchAnim>();
		Assert.True(last.GetSelected());
		Host.RunFrames(1);
		Assert.False(ui.hintPanel.activeSelf);
		Host.RunSeconds(0.6f);
		Assert.False(last.GetSelected());

		// Taking the last part after using a hint scores 0 and saves neither a completion nor a
		// high score for level 5.
		TakeOff(parts[19]);
		Assert.Equal(0, GameManager.GetInstance().GetScore());
		GameManager fresh = FreshGameManager();
		fresh.OnLoadLevel(5);
		Assert.False(fresh.HasLevelBeenCompleted());
		Assert.Equal(0, fresh.GetHiScore());
	}

	[Fact]
	public void BombIsForSaleUntilUnlockedThenPlacedSetOffAndSlowedByTheSlider() {
		// Before the bomb is unlocked, OnBomb only opens the buy panel and places no bomb, and
		// Escape closes the panel.
		Disassemble lid = Part("Lid", 8);
		LevelUI ui = Level(4);
		Host.RunFrames(1);
		ui.OnBomb();
		Assert.True(ui.buyBombPanel.activeSelf);
		Assert.Null(ui.activeBomb);
		Escape();
		Host.RunFrames(1);
		Assert.False(ui.buyBombPanel.activeSelf);
		// Completing level 4 unlocks the bomb, and extended play keeps the level going so it can
		// be used.
		Host.RunSeconds(61f, 0.5f);
		TakeOff(lid);
		Host.RunSeconds(3.1f);
		ui.OnExtendedPlay();
		Host.RunFrames(2);

		// The first OnBomb places a bomb, together with an object named after it plus _Concave.
		// The second OnBomb sets it off and slows time to 0.05, the slow-motion value the settings
		// test shows as 5 %.
		ui.OnBomb();
		Assert.NotNull(ui.activeBomb);
		Assert.NotNull(GameObject.Find(ui.activeBomb.name + "_Concave"));
		Host.RunFrames(1);
		Assert.True(ui.bombExplodeButton.activeSelf);
		ui.OnBomb();
		Assert.True(ui.timeSlider.gameObject.activeSelf);
		Assert.Equal(0.05f, Time.timeScale, 4);
		// The slider holds the square root of the time scale: sqrt(0.05) is about 0.2236, and
		// setting 0.5 gives 0.5 × 0.5 = 0.25 after 30 frames.
		Assert.Equal(Mathf.Sqrt(0.05f), ui.timeSlider.value, 4);

		ui.timeSlider.value = 0.5f;
		Host.RunFrames(30);
		Assert.Equal(0.25f, Time.timeScale, 4);
		// After 5.1 seconds, time runs at normal speed again and the slider hides.
		Host.RunSeconds(5.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(ui.timeSlider.gameObject.activeSelf);
	}

	[Fact]
	public void SettingsScreenChangesTheGameSettingsAndShowsThem() {
		// HardwareDetect is added before the settings screen, as the scene holds it.
		new GameObject("HardwareDetect").AddComponent<HardwareDetect>();
		SettingsUI s = Wire(Settings());
		Host.RunFrames(1);
		// At start the game is full screen, and slow motion 0.05 shows as 5 %.
		Assert.True(Screen.fullScreen);
		Assert.Equal("5 %", s.slowMotionText.text);

		// A value of 0.35 shows as 35 %. Speed 0.1234 is rounded to 0.125, shown as 1.25 m/s (ten
		// times the stored value) and as 0.125 on the bar.
		s.OnSlowMotion(0.35f);
		s.OnMovementSpeed(0.1234f);
		Assert.Equal("35 %", s.slowMotionText.text);
		Assert.Equal("1.25 m/s", s.movementSpeedText.text);
		Assert.Equal(0.125f, s.movementSpeedBar.value, 5);
		// Choosing cross-eye shows its text, hides wiggle's and stores viewing mode 1.
		Pick(s.wiggleToggle, s.crossEyeToggle);
		Assert.True(s.crossEyeText.activeSelf);
		Assert.False(s.wiggleText.activeSelf);
		s.touchPadTouchToggle.isOn = true;
		s.toolGripHoldToggle.isOn = true;
		s.fullScreenToggle.isOn = false;
		// The full-screen change is checked only after a few frames have run.
		Host.RunFrames(3);
		Assert.False(Screen.fullScreen);

		GameManager gm = GameManager.GetInstance();
		Assert.Equal(0.35f, gm.GetSlowMotion());
		Assert.Equal(1, gm.GetViewingMode3D());
		Assert.Equal(1, gm.GetTouchPadMovement());
		Assert.Equal(1, gm.GetToolGripMode());
		s.fullScreenToggle.isOn = true;
		Host.RunFrames(1);
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void GraphicsPresetsAndCustomEffectsReachThePostProcessingProfile() {
		// Quality 99 with Bloom off and MSAA 4 is saved before the settings screen exists, so the
		// screen has to apply it on start.
		GameManager gm = GameManager.GetInstance();
		gm.SetGraphicsQuality(99);
		gm.SetCustomGraphicsParameter("Bloom", 0);
		gm.SetCustomGraphicsParameter("MSAA", 4);
		PostProcessingProfile profile = new PostProcessingProfile();
		MainCamera().AddComponent<PostProcessingBehaviour>().profile = profile;
		new GameObject("HardwareDetect").AddComponent<HardwareDetect>();
		SettingsUI s = Wire(Settings());
		Host.RunFrames(1);
		// Quality 99 gives the custom level: bloom off, SSAO and antialiasing on, MSAA 4, and the
		// custom panel shown.
		Assert.Equal(HardwareDetect.CustomIndex, QualitySettings.GetQualityLevel());
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.False(profile.bloom.enabled);
		Assert.True(profile.ambientOcclusion.enabled && profile.antialiasing.enabled);
		Assert.True(s.graphicsCustomPanel.activeSelf);

		// Ultra stores quality 3, asks for a restart, shows its description, hides the custom
		// panel, turns bloom on and sets MSAA 2.
		Pick(s.graphicsCustomToggle, s.graphicsUltraToggle);
		Assert.Equal(3, gm.GetGraphicsQuality());
		Assert.True(s.graphicsRestartText.gameObject.activeSelf);
		Assert.Equal("High + Soft shadows, Sun shafts.", s.graphicsDescText.text);
		Assert.False(s.graphicsCustomPanel.activeSelf);
		Assert.True(profile.bloom.enabled);
		Assert.Equal(2, QualitySettings.antiAliasing);

		// Back on custom, its saved effects return, with bloom off. TAA and eye adaptation are
		// applied and saved, TAA as 2, third in the None, FXAA, TAA order.
		Pick(s.graphicsUltraToggle, s.graphicsCustomToggle);
		Pick(s.graphicsFXAAToggle, s.graphicsTAAToggle);
		s.graphicsEyeAdaptToggle.isOn = true;
		Assert.True(s.graphicsCustomPanel.activeSelf);
		Assert.False(profile.bloom.enabled);
		Assert.True(profile.eyeAdaptation.enabled);
		Assert.Equal(AntialiasingModel.Method.Taa, profile.antialiasing.settings.method);
		GameManager fresh = FreshGameManager();
		Assert.Equal(99, fresh.GetGraphicsQuality());
		Assert.Equal(2, fresh.GetCustomGraphicsParameter("AntiAliasing"));
		Assert.Equal(1, fresh.GetCustomGraphicsParameter("EyeAdapt"));
	}

	[Fact]
	public void GraphicsPresetPickedBackIsSavedAndOnlyAChangeAsksForARestart() {
		// The test starts from quality 0, the Low preset.
		GameManager.GetInstance().SetGraphicsQuality(0);
		MainCamera().AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
		new GameObject("HardwareDetect").AddComponent<HardwareDetect>();
		SettingsUI s = Wire(Settings());
		Host.RunFrames(1);
		// Re-picking the current preset asks for no restart.
		Pick(s.graphicsLowToggle, s.graphicsLowToggle);
		Assert.False(s.graphicsRestartText.gameObject.activeSelf);

		// Changing to Ultimate asks for a restart. Going back to Low saves 0, and a new
		// GameManager with HardwareDetect then applies the simple quality level.
		Pick(s.graphicsLowToggle, s.graphicsUltimateToggle);
		Assert.True(s.graphicsRestartText.gameObject.activeSelf);
		Pick(s.graphicsUltimateToggle, s.graphicsLowToggle);
		Assert.Equal(0, PlayerPrefs.GetInt("GraphicsQuality"));
		FreshGameManager();
		new GameObject("HardwareDetect").AddComponent<HardwareDetect>();
		Host.RunFrames(1);
		Assert.Equal(HardwareDetect.SimpleIndex, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void DynamicQualityAppliesItsItemsWhenTheQualityLevelChanges() {
		// Quality level 1 matches the items named Good and level 3 those named Fantastic. A name
		// lists alternatives separated by |, and * matches every level.
		QualitySettings.SetQualityLevel(1, true);
		GameObject shadows = new GameObject("Shadows");
		Light sun = new GameObject("Sun").AddComponent<Light>();
		int calls = 0;
		QualityItem always = new QualityItem { qualityName = "*", qualityAction = "UnityEvent", targets = new GameObject[0], unityEvent = new UnityEvent() };
		always.unityEvent.AddListener(() => calls++);
		new GameObject("DynamicQuality").AddComponent<DynamicQuality>().qualityList = new[] {
			new QualityItem { qualityName = "Simple|Good", qualityAction = "Disable", targets = new[] { shadows } },
			new QualityItem { qualityName = "Fantastic|Ultimate", qualityAction = "Enable", targets = new[] { shadows } },
			new QualityItem { qualityName = "Good", qualityAction = "SetProperty", targets = new[] { sun.gameObject }, component = "Light", variableName = "intensity", variableValue = "0.5" },
			new QualityItem { qualityName = "Fantastic", qualityAction = "Disable", targets = new[] { sun.gameObject }, component = "Light" },
			always
		};
		// At level 1 the shadows are disabled, the sun's intensity becomes 0.5 and the * event
		// runs once.
		Host.RunFrames(2);
		Assert.False(shadows.activeSelf);
		Assert.Equal(0.5f, sun.intensity);
		Assert.Equal(1, calls);

		// At level 3 the shadows are enabled, the sun's Light component, not its object, is
		// disabled, and the * event runs again, so items apply on each level change.
		QualitySettings.SetQualityLevel(3, true);
		Host.RunFrames(2);
		Assert.True(shadows.activeSelf);
		Assert.False(sun.enabled);
		Assert.Equal(2, calls);
	}

	[Fact]
	public void DynamicQualityFindsChildComponentsByShortNameAndReadsDottedValuesInAnyLocale() {
		// German culture writes decimals with a comma, so reading "0.5" as 0.5 shows the value is
		// parsed the same in any culture. The old culture is restored in finally, so other tests
		// keep theirs.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			QualitySettings.SetQualityLevel(1, true);
			GameObject lamp = new GameObject("Lamp");
			Light bulb = new GameObject("Bulb").AddComponent<Light>();
			bulb.transform.SetParent(lamp.transform, false);
			// recursive lets the Light be found on a child of the target rather than on the target
			// itself.
			new GameObject("DynamicQuality").AddComponent<DynamicQuality>().qualityList = new[] {
				new QualityItem { qualityName = "Good", qualityAction = "SetProperty", targets = new[] { lamp }, component = "Light", variableName = "intensity", variableValue = "0.5", recursive = true }
			};
			Host.RunFrames(1);
			Assert.Equal(0.5f, bulb.intensity);
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void MusicFollowsTheSoundSetting() {
		// Sound is on, so the music plays from the first frame. It then follows the toggle at
		// once, and the off state is saved.
		GameObject player = new GameObject("MusicPlayer");
		AudioSource music = player.AddComponent<AudioSource>();
		music.playOnAwake = false;
		music.loop = true;
		music.clip = AudioClip.Create("Theme", 44100 * 120, 2, 44100, true);
		player.AddComponent<MusicPlayer>();
		SettingsUI s = Wire(Settings());
		Host.RunFrames(1);
		Assert.True(music.isPlaying);

		s.soundOnOffToggle.isOn = false;
		Assert.False(music.isPlaying);
		Assert.False(FreshGameManager().GetSoundOn());
		s.soundOnOffToggle.isOn = true;
		Assert.True(music.isPlaying);
	}

	/// <summary>
	/// Each tracker sits at its own x with a BoxCollider, and its achievement name is the object's
	/// name.
	/// </summary>
	static AchievementTracker Tracker(string name, AchievementCondition condition, AchievementAction action, float x) {
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0f, 0f);
		go.AddComponent<BoxCollider>();
		AchievementTracker t = go.AddComponent<AchievementTracker>();
		t.condition = condition;
		t.action = action;
		t.achievementName = name;
		return t;
	}

	[Fact]
	public void AchievementTrackersUnlockAndCountOnTheirConditions() {
		GameObject cam = MainCamera();
		AchievementTracker room = Tracker("ROOM", AchievementCondition.CameraEnter, AchievementAction.Unlock, 10f);
		AchievementTracker lid = Tracker("LID", AchievementCondition.Disassemble, AchievementAction.Unlock, 20f);
		AchievementTracker gate = Tracker("GATE", AchievementCondition.TriggerEnter, AchievementAction.Unlock, 30f);
		AchievementTracker wall = Tracker("WALL", AchievementCondition.LinkedCrash, AchievementAction.Unlock, 40f);
		AchievementTracker button = Tracker("BUTTON", AchievementCondition.LinkedTouch, AchievementAction.Unlock, 50f);
		AchievementTracker floor = Tracker("screw", AchievementCondition.CollisionEnter, AchievementAction.Increment, 60f);
		GameObject ball = new GameObject("Ball");
		Collider ballCollider = ball.AddComponent<BoxCollider>();
		// The gate and the wall react only to their condition parameter, the ball.
		gate.conditionParam = wall.conditionParam = ball;
		Disassemble part = Part("Part", 8);
		// The part lists the LID tracker as a listener, so taking the part off unlocks LID.
		part.listeners = new[] { lid.gameObject };
		AchievementManager stats = AchievementManager.Instance;
		GameManager.GetInstance().OnLoadLevel(7);

		// Unlocks are written to the console, so the console is captured for the whole run and
		// restored in finally.
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try {
			Host.RunFrames(1);
			// Moving the camera to the ROOM tracker's position unlocks ROOM.
			cam.transform.position = room.transform.position;
			Host.RunFrames(2);
			// The gate and the wall are each fired first with the camera, which is not their
			// parameter, and then with the ball. The checks below require exactly one unlock for
			// each name.
			Host.Trigger(gate.GetComponent<Collider>(), cam.AddComponent<BoxCollider>(), "Enter");
			Host.Trigger(gate.GetComponent<Collider>(), ballCollider, "Enter");
			wall.SendMessage("OnLinkedCrash", cam);
			wall.SendMessage("OnLinkedCrash", ball);
			button.SendMessage("OnLinkedTouch", true);
			// Two collisions with the ball leave the screw count at 1, not 2.
			Host.Collide(floor.GetComponent<Collider>(), ballCollider, Vector3.down, floor.transform.position);
			Host.Collide(floor.GetComponent<Collider>(), ballCollider, Vector3.down, floor.transform.position);
			// Completing level 7 unlocks COMPLETED_7.
			Host.RunSeconds(61f, 0.5f);
			TakeOff(part);
		} finally {
			System.Console.SetOut(console);
		}
		// Lines are trimmed so a trailing carriage return can't break the exact match.
		string[] lines = log.ToString().Split('\n').Select(l => l.Trim()).ToArray();
		foreach (string name in new[] { "ROOM", "LID", "GATE", "WALL", "BUTTON", "COMPLETED_7" })
			Assert.Equal(1, lines.Count(l => l == "Achievement unlocked: " + name));
		// The screw count is a private field, so it is read by reflection.
		FieldInfo screws = typeof(AchievementManager).GetField("totalScrewsCount", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Equal(1, screws.GetValue(stats));
	}

	/// <summary>
	/// Builds one level's check mark under the menu, with all fields assigned inside the
	/// Host.Suspend scope.
	/// </summary>
	static CompleteCheckUI Check(GameObject menu, int level) {
		using (Host.Suspend()) {
			CompleteCheckUI c = Child(menu.transform, "Level" + level).AddComponent<CompleteCheckUI>();
			c.levelNo = level;
			c.checkMark = Child(c.transform, "Check").AddComponent<Image>();
			return c;
		}
	}

	[Fact]
	public void LevelMarksFollowCompletionAndAboutOpensItsLinks() {
		GameObject menu = new GameObject("Levels");
		CompleteCheckUI three = Check(menu, 3), four = Check(menu, 4);
		Disassemble lid = Part("Lid", 8);
		Host.RunFrames(1);
		Assert.False(three.checkMark.enabled);
		// The menu is hidden while level 3 is completed and then shown again. On showing, level
		// three's mark is on and level four's stays off.
		menu.SetActive(false);
		GameManager.GetInstance().OnLoadLevel(3);
		Host.RunSeconds(61f, 0.5f);
		TakeOff(lid);
		menu.SetActive(true);
		Assert.True(three.checkMark.enabled);
		Assert.False(four.checkMark.enabled);

		// Host records opened links in call order.
		AboutUI about = new GameObject("About").AddComponent<AboutUI>();
		about.OnFacebookButton();
		about.OnYoutubeButton();
		about.OnRateUsButton();
		about.OnDemolition3dButton();
		// The video page is the game's own field; the two store buttons open two different store listings.
		Assert.Equal(3, Host.openedURLs.Count);
		Assert.Equal(typeof(AboutUI).GetField("YOUTUBEPAGEURL", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), Host.openedURLs[0]);
		Assert.StartsWith("market://details?id=", Host.openedURLs[1]);
		Assert.StartsWith("market://details?id=", Host.openedURLs[2]);
		Assert.NotEqual(Host.openedURLs[1], Host.openedURLs[2]);
	}

	[Fact]
	public void ExpanderAndScrollbarMoveInRealTime() {
		// Time runs at 0.05, yet the expander reaches its full size within seven frames, so these
		// components move in real time.
		Time.timeScale = 0.05f;
		ExpanderUI expander;
		using (Host.Suspend()) {
			expander = new GameObject("Expander").AddComponent<ExpanderUI>();
			expander.expanderPanelRect = Child(expander.transform, "Panel").GetComponent<RectTransform>();
			expander.expanderPanelRect.localScale = new Vector3(1f, 0f, 1f);
			expander.expanderIcon = Child(expander.transform, "Icon").AddComponent<Image>();
			expander.dropdownSprite = new Sprite();
			expander.dropupSprite = new Sprite();
		}
		GameObject list = new GameObject("List");
		ScrollRect view = Child(list.transform, "View").AddComponent<ScrollRect>();
		Scrollbar bar = Child(list.transform, "Scrollbar").AddComponent<Scrollbar>();
		bar.direction = Scrollbar.Direction.BottomToTop;
		view.verticalScrollbar = bar;
		bar.gameObject.AddComponent<ScrollbarUI>();
		// After a frame the ScrollbarUI detaches itself from the ScrollRect and hides.
		Host.RunFrames(1);
		Assert.Null(view.verticalScrollbar);
		Assert.False(bar.gameObject.activeSelf);

		// Opening scales the panel's height to 0.5 in three frames and to 1 in seven, with the
		// dropdown icon. Closing brings it back to 0 in seven frames with the dropup icon.
		expander.OnExpandButton();
		Host.RunFrames(3);
		Assert.Equal(0.5f, expander.expanderPanelRect.localScale.y, 3);
		Host.RunFrames(4);
		Assert.Equal(1f, expander.expanderPanelRect.localScale.y);
		Assert.Same(expander.dropdownSprite, expander.expanderIcon.sprite);
		expander.OnExpandButton();
		Host.RunFrames(7);
		Assert.Equal(0f, expander.expanderPanelRect.localScale.y);
		Assert.Same(expander.dropupSprite, expander.expanderIcon.sprite);

		bar.gameObject.SetActive(true);
		// With the laser touching, a 0.2 swipe leaves the value at 0, while 0.7 moves it to 0.05.
		// A full thumbstick push then adds 0.025, giving 0.075.
		bar.SendMessage("OnLaserScrollUITouch", true);
		bar.SendMessage("OnLaserScrollUI", new Vector2(0f, 0.2f));
		Assert.Equal(0f, bar.value);
		bar.SendMessage("OnLaserScrollUI", new Vector2(0f, 0.7f));
		Assert.Equal(0.05f, bar.value, 4);
		bar.SendMessage("OnLaserThumbstickUI", new Vector2(0f, 1f));
		Assert.Equal(0.075f, bar.value, 4);
	}

	[Fact]
	public void VRCanvasShowsWhenLookingDown() {
		// The canvas starts as a root object with no parent.
		GameObject head = new GameObject("Head");
		GameObject canvas = Child(null, "LevelCanvas");
		Canvas c = canvas.AddComponent<Canvas>();
		VRUIEnabler enabler;
		using (Host.Suspend()) {
			enabler = head.AddComponent<VRUIEnabler>();
			enabler.ui = canvas;
			enabler.uiShader = Shader.Find("UI/Overlay");
			enabler.uiScaleFactor = new Vector3(0.01f, 0.01f, 0.01f);
		}
		Assert.False(c.enabled);
		// Pitching the head 90 degrees looks down. The canvas becomes a world-space panel at (0,
		// -5, -2) with scale 0.01, and the default canvas material takes uiShader.
		head.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
		Host.RunFrames(1);
		Assert.True(c.enabled);
		Assert.Equal(RenderMode.WorldSpace, c.renderMode);
		Assert.Equal(0f, Vector3.Distance(new Vector3(0f, -5f, -2f), canvas.transform.position), 3);
		Assert.Equal(0.01f, canvas.transform.localScale.x, 5);
		Assert.Same(enabler.uiShader, Canvas.GetDefaultCanvasMaterial().shader);
		// Turned off while the panel shows, it gives the shared canvas material its own shader back, and on again shows the panel.
		enabler.enabled = false;
		Assert.Equal("UI/Default", Canvas.GetDefaultCanvasMaterial().shader.name);
		enabler.enabled = true;
		Host.RunFrames(1);
		Assert.Same(enabler.uiShader, Canvas.GetDefaultCanvasMaterial().shader);

		// Looking straight ahead hides the panel and gives the material its own shader back.
		// Disabling the enabler then returns the canvas to screen-space overlay at scale 1.
		head.transform.rotation = Quaternion.identity;
		Host.RunFrames(1);
		Assert.False(c.enabled);
		Assert.NotSame(enabler.uiShader, Canvas.GetDefaultCanvasMaterial().shader);
		enabler.enabled = false;
		Assert.True(c.enabled);
		Assert.Equal(RenderMode.ScreenSpaceOverlay, c.renderMode);
		Assert.Equal(1f, canvas.transform.localScale.x);
	}
}
