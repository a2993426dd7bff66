using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The store screen, owned items, ads, screenshots, the tool bar and the hold buttons.</summary>
public class StoreTests : GameTest {
	const string Unpaid = IAPComboEventListener.BillingNotSupportedError;

	/// <summary>A purchase a test records is its own: the billing stand-in forgets it after the test.</summary>
	public override void Dispose() {
		((List<string>)typeof(IAPCombo).GetField("savedTransactions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		base.Dispose();
	}

	/// <summary>Hears the messages a hold button or a tool gets, with their values.</summary>
	class Heard : MonoBehaviour {
		public List<float> values = new List<float>();
		void OnThrottle(float seconds) { values.Add(seconds); }
		void OnFire(float seconds) { values.Add(seconds); }
	}

	static GameObject Child(Transform parent, string name, bool active = true) {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T Ui<T>(Transform parent, string name) where T : Component {
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>Gives each of the screen's own unset public fields a child, as its scene does: a hidden panel or a shown child with the component.</summary>
	static void Fill(MonoBehaviour screen) {
		foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			if (f.GetValue(screen) != null || f.Name == "activeBomb")
				continue;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(screen, Child(screen.transform, f.Name, false));
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(screen, Child(screen.transform, f.Name).AddComponent(f.FieldType));
		}
	}

	static PurchaseManager Store() {
		return GameObject.Find("/PurchaseManager").GetComponent<PurchaseManager>();
	}

	/// <summary>The store preview prefab: its texts, two picture slots, buy and restore buttons.</summary>
	static GameObject PreviewPrefab() {
		GameObject go = new GameObject("ItemPreview");
		go.AddComponent<RectTransform>();
		ItemPreviewUI p = go.AddComponent<ItemPreviewUI>();
		p.titleText = Ui<Text>(go.transform, "Title");
		p.priceText = Ui<Text>(go.transform, "Price");
		p.messageText = Ui<Text>(go.transform, "Message");
		p.previewImages = new[] { Ui<Image>(go.transform, "Picture1"), Ui<Image>(go.transform, "Picture2") };
		p.buyButton = Child(go.transform, "Buy");
		p.restoreButton = Child(go.transform, "Restore");
		return go;
	}

	/// <summary>The preview on show: the pushed copy, the one with a back link.</summary>
	static ItemPreviewUI Shown() {
		return Object.FindObjectsOfType<ItemPreviewUI>().Single(p => p.previousGui);
	}

	static GameObject MainCamera() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		new GameObject("Foam").transform.SetParent(cam.transform, false);
		return cam;
	}

	/// <summary>A level scene: the main camera with MouseOrbit, the PurchaseManager, the LevelUI with its HUD, ad panel and store preview prefab.</summary>
	static LevelUI Level() {
		using (Host.Suspend()) {
			GameObject cam = MainCamera();
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			GameObject root = new GameObject("LevelUI");
			root.AddComponent<RectTransform>();
			LevelUI ui = root.AddComponent<LevelUI>();
			ui.level = 1;
			ui.levelName = "Level1";
			ui.mouseOrbit = cam.AddComponent<MouseOrbit>();
			Fill(ui);
			ui.timeSlider.gameObject.SetActive(false);
			ui.bottomBar.AddComponent<HorizontalLayoutGroup>();
			ui.screenShot.AddComponent<RawImage>();
			ui.screenShot.AddComponent<AspectRatioFitter>();
			foreach (GameObject hud in new[] { ui.scorePanel, ui.partsPanel, ui.expanderButton, ui.bottomPanel })
				hud.SetActive(true);
			ui.adPanels = new[] { Child(root.transform, "AdPanel") };
			ui.adPanels[0].AddComponent<LayoutElement>().preferredHeight = 90f;
			ui.bombImages = new[] { new ItemPackImage { image = new Sprite() } };
			ui.itemPreview = PreviewPrefab();
			return ui;
		}
	}

	/// <summary>
	/// The tool bar: a WeaponUI whose button bar spans the screen, one slot per key 1, 2, 3 holding tools 0, 1, 2 of
	/// the named tool prefabs (each with its "weapon_" picture), its fire hold button, and the tool menu.
	/// </summary>
	static WeaponUI Tools(params string[] names) {
		using (Host.Suspend()) {
			if (!Camera.main)
				MainCamera();
			GameObject root = new GameObject("WeaponUI");
			RectTransform screen = root.AddComponent<RectTransform>();
			Host.SetAnchors(screen, Vector2.zero, Vector2.one);
			screen.sizeDelta = Vector2.zero;
			root.AddComponent<Canvas>();
			root.AddComponent<AudioSource>();
			WeaponUI w = root.AddComponent<WeaponUI>();
			Fill(w);
			w.loadingScreen = Child(root.transform, "LoadingScreen", false);
			w.loadingScreen.AddComponent<LoadingUI>();
			Host.SetAnchors(w.buttonBar.GetComponent<RectTransform>(), Vector2.zero, new Vector2(1f, 0f));
			GridLayoutGroup grid = w.buttonBar.AddComponent<GridLayoutGroup>();
			grid.cellSize = new Vector2(80f, 80f);
			grid.spacing = new Vector2(10f, 10f);
			w.adPanel.AddComponent<LayoutElement>();
			w.timeSlider.onValueChanged.AddListener(value => w.OnTimeSlider());
			w.fireButton.SetActive(false);
			ControlUI fire = w.fireButton.AddComponent<ControlUI>();
			fire.buttonName = "Fire";
			fire.listeners = new[] { root };
			w.weaponList = names.Select(name => {
				GameObject tool = new GameObject(name);
				tool.SetActive(false);
				SteamVRTool t = tool.AddComponent<SteamVRTool>();
				t.uiName = name;
				t.uiDesc = name + " tool";
				t.showFireButton = true;
				tool.AddComponent<Heard>();
				Host.RegisterResource("weapon_" + name.ToLowerInvariant(), new Sprite());
				return t;
			}).ToArray();
			w.weaponButtons = new WeaponButton[3];
			for (int i = 0; i < 3; i++) {
				WeaponButton b = Ui<WeaponButton>(w.buttonBar.transform, "Slot" + (i + 1));
				Fill(b);
				b.buttonKeyCode = KeyCode.Alpha1 + i;
				b.WeaponIndex = i;
				w.weaponButtons[i] = b;
			}
			GameObject menuRoot = new GameObject("ToolMenuUI");
			ToolMenuUI menu = menuRoot.AddComponent<ToolMenuUI>();
			Fill(menu);
			menu.buyBombPack = Ui<ItemPackUI>(menuRoot.transform, "BombPack");
			w.itemPreview = PreviewPrefab();
			return w;
		}
	}

	/// <summary>The tool under the main camera, if any.</summary>
	static SteamVRTool Held() {
		return Camera.main.GetComponentsInChildren<SteamVRTool>().SingleOrDefault();
	}

	static void Press(KeyCode key) {
		Host.SetKey(key, true);
		Host.RunFrames(1);
		Host.SetKey(key, false);
		Host.RunFrames(1);
	}

	// Job 1: the level's buy-bomb panel opens the store preview; unpaid, the purchase fails and says so.
	[Fact]
	public void BuyBombPanelOpensStorePreviewAndUnpaidPurchaseFails() {
		LevelUI ui = Level();
		Host.RunFrames(1);
		ui.OnBomb();
		Assert.True(ui.buyBombPanel.activeSelf);

		ui.OnBuyBomb();
		Host.RunFrames(1);
		ItemPreviewUI preview = Shown();
		Assert.False(ui.gameObject.activeSelf);
		Assert.Equal(ProductId.UNLOCKBOMB, preview.productId);
		Assert.Equal("Unlock Bomb", preview.titleText.text);
		Assert.Same(ui.bombImages[0].image, preview.previewImages[0].sprite);
		Assert.False(preview.previewImages[1].gameObject.activeSelf);
		Assert.Equal(Unpaid, preview.messageText.text);

		// The plugin's product data reaches the preview through the PurchaseManager; the purchase is answered unpaid.
		Store().SendMessage("ProductDataReceived", new IAPComboProduct(ProductId.UNLOCKBOMB, "1.99"));
		Assert.Equal("1.99", preview.priceText.text);
		preview.OnBuy();
		Assert.Equal("Purchase failed: " + Unpaid, preview.messageText.text);
		Assert.True(preview.buyButton.activeSelf);

		preview.OnBack();
		Host.RunFrames(1);
		Assert.True(ui.gameObject.activeSelf);
		Assert.True(ui.bombLockButton.activeSelf);
		Assert.False(Store().IsPurchased(ProductId.UNLOCKBOMB));
	}

	[Fact]
	public void SettingsRestoreOpensRestorePreviewAndUnpaidRestoreFails() {
		SettingsUI settings;
		using (Host.Suspend()) {
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			settings = new GameObject("Settings").AddComponent<SettingsUI>();
			Fill(settings);
			settings.itemPreview = PreviewPrefab();
		}
		Host.RunFrames(1);
		settings.OnRestorePurchases();
		Host.RunFrames(1);
		ItemPreviewUI preview = Shown();
		Assert.False(settings.gameObject.activeSelf);
		Assert.Equal("Restore", preview.titleText.text);
		Assert.False(preview.buyButton.activeSelf);
		Assert.False(preview.previewImages[0].gameObject.activeSelf);

		preview.OnRestore();
		Assert.Equal("Restore failed: " + Unpaid, preview.messageText.text);
		Assert.True(preview.restoreButton.activeSelf);
		Press(KeyCode.Escape);
		Assert.True(settings.gameObject.activeSelf);
		Assert.False(preview);
	}

	[Fact]
	public void LockedToolOpensStorePreviewForTheUnlock() {
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		WeaponUI w = Tools("Laser", "Cursor", "Saw");
		ToolMenuUI menu = GameObject.Find("/ToolMenuUI").GetComponent<ToolMenuUI>();
		Host.RunFrames(6);
		Press(KeyCode.Alpha3);
		Assert.Null(Held());
		Assert.True(w.weaponButtons[2].GetLocked());
		Assert.True(menu.buyBombPanel.activeSelf);

		w.OnBuyTool("UNLOCKBOMB");
		Host.RunFrames(1);
		ItemPreviewUI preview = Shown();
		Assert.False(w.gameObject.activeSelf);
		Assert.Equal(ProductId.UNLOCKBOMB, preview.productId);
		Assert.Equal("Saw", preview.titleText.text);
	}

	// Job 2: a saved value pack grants its three item packs and stops the ads; a refund takes them back.
	[Fact]
	public void ValuePackGrantsItsItemPacksUntilRefunded() {
		IAPCombo.RecordPurchaseForTest(ProductId.VALUEPACK2);
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		Host.RunFrames(1);
		PurchaseManager store = Store();
		Assert.True(store.IsPurchased(ProductId.ITEMPACK1));
		Assert.True(store.IsPurchased(ProductId.ITEMPACK5) && store.IsPurchased(ProductId.ITEMPACK6) && store.IsPurchased(ProductId.ITEMPACK7));
		Assert.False(store.IsPurchased(ProductId.ITEMPACK8));
		Assert.False(store.IsPackAvailable(ProductId.VALUEPACK2));
		Assert.True(store.IsPackAvailable(ProductId.VALUEPACK1));
		Assert.False(store.ShowAds());

		store.SendMessage("PurchaseRefund", ProductId.VALUEPACK2);
		Assert.False(store.IsPurchased(ProductId.ITEMPACK6));
		Assert.True(store.IsPackAvailable(ProductId.VALUEPACK2));
		Assert.True(store.ShowAds());
	}

	[Fact]
	public void LifetimeAccessUnlocksBombAndToolsAndRemovesAds() {
		IAPCombo.RecordPurchaseForTest(ProductId.FULLLIFETIMEACCESS);
		LevelUI ui = Level();
		ui.adAdapter = Child(ui.transform, "AdAdapter", false);
		WeaponUI w = Tools("Laser", "Cursor", "Saw");
		Host.RunFrames(6);
		Assert.True(Store().IsPurchased(ProductId.ITEMPACK16) && Store().IsPurchased(ProductId.UNLOCKBOMB));
		Assert.False(Store().IsPackAvailable(ProductId.FULLLIFETIMEACCESS));
		Assert.False(GameManager.GetInstance().HasLevelBeenCompleted());
		Assert.True(ui.bombUnlockButton.activeSelf);
		Assert.Null(ui.adAdapter);
		Press(KeyCode.Alpha3);
		Assert.False(w.weaponButtons[2].GetLocked());
		Assert.Equal("Saw", Held().uiName);
	}

	[Fact]
	public void CompletingTheLevelUnlocksBombAndTools() {
		LevelUI ui = Level();
		ui.completeSound = AudioClip.Create("Complete", 44100, 1, 44100, false);
		Disassemble lid = Part("Lid", 8);
		WeaponUI w = Tools("Laser", "Cursor", "Saw");
		Host.RunFrames(6);
		Press(KeyCode.Alpha3);
		Assert.True(w.weaponButtons[2].GetLocked());
		Assert.True(ui.bombLockButton.activeSelf);

		Host.RunSeconds(61f, 0.5f);
		lid.OnDisassemble();
		lid.OnDisassemble();
		Host.RunSeconds(4f);
		Assert.True(ui.bombUnlockPanel.activeSelf);
		Assert.True(ui.bombUnlockButton.activeSelf);
		Assert.False(w.weaponButtons[2].GetLocked());
		Assert.Equal("Saw", Held().uiName);
	}

	// Job 3: while nothing is bought the level keeps its ad adapter. The banner's height and the interstitial go to
	// the Windows shim, which has no banner (height 0, as with ads off) and shows nothing.
	[Fact]
	public void AdsShowWhileNothingIsBought() {
		LevelUI ui = Level();
		ui.adAdapter = Child(ui.transform, "AdAdapter", false);
		Host.RunFrames(2);
		Assert.True(ui.adAdapter.activeSelf);
	}

	// Job 4: the screenshot hides the HUD, is captured, shown at the screen's size and saved to the photo album.
	[Fact]
	public void ScreenshotHidesHudCapturesShowsAndSaves() {
		LevelUI ui = Level();
		Canvas controls;
		using (Host.Suspend())
			controls = new GameObject("ControlUI").AddComponent<Canvas>();
		Host.RunFrames(1);
		ui.OnScreenshot();
		Host.RunFrames(2);
		Assert.False(ui.scorePanel.activeSelf || ui.bottomPanel.activeSelf || controls.enabled);
		Host.RunSeconds(1f);
		Assert.True(ui.screenShotPanel.activeSelf);
		Assert.True(ui.scorePanel.activeSelf && ui.bottomPanel.activeSelf && controls.enabled);
		Texture shot = ui.screenShot.GetComponent<RawImage>().texture;
		Assert.Equal(Screen.width, shot.width);
		Assert.Equal(16f / 9f, ui.screenShot.GetComponent<AspectRatioFitter>().aspectRatio, 3);

		ui.OnScreenshotSave();
		Host.RunFrames(2);
		Assert.False(ui.screenShotPanel.activeSelf);
		Assert.True(shot == null);
	}

	[Fact]
	public void ScreenshotShareKeepsThePanelAndExitClosesIt() {
		LevelUI ui = Level();
		Host.RunFrames(1);
		ui.OnScreenshot();
		Host.RunSeconds(1f);
		ui.OnScreenshotShare();
		Assert.True(ui.screenShotPanel.activeSelf);
		ui.OnScreenshotExit();
		Host.RunFrames(2);
		Assert.False(ui.screenShotPanel.activeSelf);
	}

	// Job 5: the tool bar preloads its tools, restores the saved slots, selects by key, cycles a slot and fires.
	[Fact]
	public void ToolBarPreloadsRestoresSelectsAndFires() {
		GameManager.GetInstance().SetWeaponButtons(new[] { 0, 1, 3 });
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		WeaponUI w = Tools("Laser", "Cursor", "Saw", "Drill");
		ToolMenuUI menu = GameObject.Find("/ToolMenuUI").GetComponent<ToolMenuUI>();
		Host.RunFrames(1);
		Assert.Single(Camera.main.GetComponentsInChildren<SteamVRTool>(true));
		Host.RunFrames(5);
		Assert.Equal(3, w.weaponButtons[2].WeaponIndex);
		Assert.Same(Resources.Load<Sprite>("weapon_drill"), w.weaponButtons[2].WeaponSprite);
		Assert.True(w.weaponButtons[0].isSelected);
		Assert.Equal("Laser", Held().uiName);
		Assert.Equal("Laser", menu.toolNameTxt.text);
		Assert.Equal("Laser tool", menu.toolDescTxt.text);
		Assert.False(menu.buyBombPanel.activeSelf);

		List<float> fired = Held().GetComponent<Heard>().values;
		w.OnFire(0.5f);
		w.OnFire(0.5f);
		w.OnFire(0f);
		Assert.Equal(new[] { 0.5f, 0f }, fired);

		Press(KeyCode.Alpha2);
		Assert.Equal("Cursor", Held().uiName);
		Assert.True(w.weaponButtons[1].isSelected && !w.weaponButtons[0].isSelected);
		w.OnRightArrow();
		Host.RunFrames(1);
		Assert.Equal(2, w.weaponButtons[1].WeaponIndex);
		Assert.Equal(new[] { 0, 2, 3 }, FreshGameManager().GetWeaponButtons());
		Assert.True(menu.buyBombPanel.activeSelf);
		Assert.Null(Held());

		w.timeSlider.value = 0.5f;
		Assert.Equal(0.25f, Time.timeScale);
	}

	[Fact]
	public void CyclingASlotSkipsTheFirstToolBothWays() {
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		WeaponUI w = Tools("Laser", "Cursor", "Saw");
		Host.RunFrames(6);
		Press(KeyCode.Alpha3);
		w.OnRightArrow();
		Assert.Equal(1, w.weaponButtons[2].WeaponIndex);
		w.OnLeftArrow();
		Assert.Equal(2, w.weaponButtons[2].WeaponIndex);
		w.OnLeftArrow();
		w.OnLeftArrow();
		Assert.Equal(2, w.weaponButtons[2].WeaponIndex);
		Press(KeyCode.Alpha1);
		w.OnLeftArrow();
		Assert.Equal(0, w.weaponButtons[0].WeaponIndex);
	}

	// With the VR tool bar expanded and no button pressed, time stays at the resting scale its slider's value-changed call keeps.
	[Fact]
	public void TimeStaysAtTheRestingScaleOnTheExpandedVRBar() {
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		WeaponUI w = Tools("Laser", "Cursor", "Saw");
		Host.RunFrames(6);
		VRControllerTracker.Init();
		try {
			w.OnWeaponExpander();
			Host.RunFrames(60);
			Assert.Equal(1f, Time.timeScale);
		} finally {
			VRControllerTracker.UnInit();
		}
	}

	// Job 6: a hold button sends its listeners the seconds held while pressed by pointer or key, and 0 when let go.
	[Fact]
	public void HoldButtonSendsSecondsHeldThenZero() {
		GameObject root = new GameObject("ControlUI");
		ControlUI button = Ui<ControlUI>(root.transform, "Throttle");
		button.buttonName = "Throttle";
		button.buttonKeyCode = KeyCode.T;
		List<float> heard = new GameObject("Engine").AddComponent<Heard>().values;
		button.listeners = new[] { GameObject.Find("/Engine") };
		Host.RunFrames(1);
		Assert.Equal(0f, heard.Last());

		button.OnPointerDown(new PointerEventData(null));
		Host.RunSeconds(0.5f);
		Assert.InRange(heard.Last(), 0.45f, 0.5f);
		button.OnPointerUp(new PointerEventData(null));
		Host.RunFrames(1);
		Assert.Equal(0f, heard.Last());

		Host.SetKey(KeyCode.T, true);
		Host.RunSeconds(0.25f);
		Assert.InRange(heard.Last(), 0.2f, 0.25f);
		Host.SetKey(KeyCode.T, false);
		Host.RunFrames(1);
		Assert.Equal(0f, heard.Last());
	}

	[Fact]
	public void HoldButtonsAreHiddenInDemoMode() {
		GameManager.GetInstance().SetDemoMode(true);
		GameObject root = new GameObject("ControlUI");
		Ui<ControlUI>(Child(root.transform, "Bar").transform, "Throttle");
		Host.RunFrames(1);
		Assert.False(root.activeSelf);
	}
}
