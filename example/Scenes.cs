using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: the objects the game's scenes would hold, built from code. "Loader" is the first
/// scene (loader, title, menus, music, purchases, hardware); "Level1" a small level of three parts, one
/// of them optional. Missing art is a blank placeholder.
/// </summary>
public static class Scenes {
	public const string Level = "Level1";
	/// <summary>The item pack screen, which the main menu's button would show.</summary>
	public static ItemPackUI itemPack;

	public static void Register() {
		Host.RegisterScene("Loader", BuildLoader);
		Host.RegisterScene(Level, BuildLevel);
		// The title splash for a 16:9 screen.
		Texture2D splash = new Texture2D(1, 1, TextureFormat.RGB24, false);
		splash.name = "Title2560x1440";
		Host.RegisterResource(splash.name, splash);
		// The expansion data, where the downloader looks for it on the device.
		string expansion = GooglePlayDownloader.GetExpansionFilePath();
		Directory.CreateDirectory(expansion);
		File.WriteAllBytes(Path.Combine(expansion, "main.1.game.obb"), new byte[0]);
	}

	static void BuildLoader() {
		new GameObject("EventSystem").AddComponent<EventSystem>();
		NewCamera();

		GameObject music = new GameObject("MusicPlayer");
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = Clip("Music", 180f);
		source.loop = true;
		music.AddComponent<MusicPlayer>();
		music.SetActive(false);

		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
		new GameObject("HardwareDetect").AddComponent<HardwareDetect>();

		// A prefab: it stays inactive, and a copy is shown while a level loads.
		LoadingUI loading = NewScreen<LoadingUI>("LoadingScreen");
		loading.progressBar = NewUI<Image>("ProgressBar", loading.transform);

		MainMenuUI mainMenu = NewScreen<MainMenuUI>("MainMenu");
		itemPack = NewScreen<ItemPackUI>("ItemPack");
		itemPack.mainMenu = mainMenu.gameObject;
		itemPack.loadingScreen = loading.gameObject;

		TitleUI title = NewScreen<TitleUI>("Title");
		title.mainMenu = mainMenu.gameObject;
		title.exitButton = NewUI<Image>("ExitButton", title.transform).gameObject;
		NewUI<RawImage>("Splash", title.transform);

		GameObject loader = new GameObject("Loader");
		LoaderUI loaderUI = loader.AddComponent<LoaderUI>();
		loaderUI.titleScreen = title.gameObject;
		loaderUI.musicPlayer = music;
		NewUI<Text>("StatusText", loader.transform);
	}

	static void BuildLevel() {
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Camera camera = NewCamera();
		MouseOrbit orbit = camera.gameObject.AddComponent<MouseOrbit>();
		// The first child of the camera, which MouseOrbit removes from its stereo copy.
		new GameObject("Foam").transform.SetParent(camera.transform, false);

		GameObject machine = new GameObject("Machine");
		Disassemble screw = NewPart(machine, "Screw", new Vector3(-0.8f, 0.6f, 0f), new Vector3(0.2f, 0.2f, 0.2f), 8);
		// The lid slides up and off once the screw is out.
		Disassemble lid = NewPart(machine, "Lid", new Vector3(0f, 0.6f, 0f), new Vector3(1.2f, 0.2f, 0.8f), 24);
		lid.constrainDirection = Vector3.up;
		lid.constrainDistance = 0.5f;
		lid.prerequisites = new GameObject[] { screw.gameObject };
		NewPart(machine, "Sticker", new Vector3(0.8f, 0.55f, -0.3f), new Vector3(0.3f, 0.1f, 0.3f), 4).isOptional = true;

		GameObject ui = new GameObject("LevelUI");
		ui.AddComponent<Canvas>();
		LevelUI level = ui.AddComponent<LevelUI>();
		level.level = 1;
		level.levelName = Level;
		level.mouseOrbit = orbit;
		level.completeSound = Clip("Complete", 2f);
		level.scoreText = NewUI<Text>("Score", ui.transform);
		level.timeText = NewUI<Text>("Time", ui.transform);
		level.partsText = NewUI<Text>("Parts", ui.transform);
		level.bonusText = NewUI<Text>("Bonus", ui.transform);
		level.bottomBar = NewUI<HorizontalLayoutGroup>("BottomBar", ui.transform).gameObject;
		RectTransform cameraLook = NewUI<Image>("CameraLook", ui.transform).GetComponent<RectTransform>();
		cameraLook.sizeDelta = new Vector2(100f, 100f);
		cameraLook.position = new Vector3(Screen.width - 60f, 60f, 0f);
		level.cameraLook = cameraLook.gameObject;
		level.timeSlider = NewUI<Scrollbar>("TimeSlider", ui.transform);
		level.timeSlider.gameObject.SetActive(false);
		level.timeSlider.onValueChanged.AddListener(value => level.OnTimeSlider());
		level.bombLockButton = NewUI<Image>("BombLock", ui.transform).gameObject;
		level.bombUnlockButton = NewUI<Image>("BombUnlock", ui.transform).gameObject;
		level.bombExplodeButton = NewUI<Image>("BombExplode", ui.transform).gameObject;
		level.hintButton = NewPanel("HintButton", ui.transform);
		level.hintPanel = NewPanel("HintPanel", ui.transform);
		level.exitPanel = NewPanel("ExitPanel", ui.transform);
		level.screenShotPanel = NewPanel("ScreenShotPanel", ui.transform);
		level.buyBombPanel = NewPanel("BuyBombPanel", ui.transform);
		level.bombUnlockPanel = NewPanel("BombUnlockPanel", ui.transform);
		GameObject complete = NewPanel("CompletePanel", ui.transform);
		level.completePanel = complete;
		level.completeTitleText = NewUI<Text>("Title", complete.transform);
		level.completeScoreText = NewUI<Text>("Score", complete.transform);
		level.completeHighScoreText = NewUI<Text>("HighScore", complete.transform);
		level.completeTimeText = NewUI<Text>("Time", complete.transform);
		level.completeBestTimeText = NewUI<Text>("BestTime", complete.transform);
	}

	static Camera NewCamera() {
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 2f, -4f);
		go.transform.rotation = Quaternion.LookRotation(-go.transform.position);
		go.AddComponent<AudioListener>();
		return go.AddComponent<Camera>();
	}

	/// <summary>A part of the machine: its mesh, a box collider on the layer taps are cast against, its selection and its removal.</summary>
	static Disassemble NewPart(GameObject machine, string name, Vector3 position, Vector3 size, int vertices) {
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("ConcaveRehit");
		go.transform.SetParent(machine.transform, false);
		go.transform.localPosition = position;
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[vertices] };
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<PrepRigidbody>().useGravity = true;
		go.AddComponent<TouchAnim>();
		return go.AddComponent<Disassemble>();
	}

	static T NewScreen<T>(string name) where T : BaseUI {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.AddComponent<Canvas>();
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static GameObject NewPanel(string name, Transform parent) {
		GameObject go = NewUI<Image>(name, parent).gameObject;
		go.SetActive(false);
		return go;
	}

	static T NewUI<T>(string name, Transform parent) where T : Component {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static AudioClip Clip(string name, float seconds) {
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}
}
