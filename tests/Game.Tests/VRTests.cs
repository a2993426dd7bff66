using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 10: VR play, the controller tools, the VR tool bar and level input, and the VR screens.</summary>
public class VRTests : GameTest {
	/// <summary>The controller's state is the game's static: each test leaves the VR view off.</summary>
	public override void Dispose() {
		VRControllerTracker.UnInit();
		base.Dispose();
	}

	/// <summary>What a tool's listener hears from the trigger.</summary>
	class TriggerListener : MonoBehaviour {
		public List<float> pinches = new List<float>();
		public int touches;

		void OnPinch(float value) {
			pinches.Add(value);
		}

		void OnTouch() {
			touches++;
		}
	}

	static Camera MainCamera() {
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	static Material Standard(float alpha) {
		Material m = new Material(Shader.Find("Standard"));
		m.color = new Color(1f, 1f, 1f, alpha);
		return m;
	}

	/// <summary>A controller hand: a kinematic body holding its tool through the fixed joint its SteamVRMouseOrbit names.</summary>
	static SteamVRMouseOrbit Hand(Vector3 position) {
		GameObject go = new GameObject("Hand");
		go.transform.position = position;
		go.AddComponent<Rigidbody>().isKinematic = true;
		SteamVRMouseOrbit hand = go.AddComponent<SteamVRMouseOrbit>();
		hand.fixedJoint = go.AddComponent<FixedJoint>();
		return hand;
	}

	/// <summary>A held tool as the hand holds it: colliders off, and (withBody) a kinematic body the hand's joint holds.</summary>
	static T HeldTool<T>(string name, SteamVRMouseOrbit hand, bool withBody) where T : SteamVRTool {
		GameObject go = new GameObject(name);
		go.transform.SetParent(hand.transform, false);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
		go.AddComponent<MeshRenderer>().sharedMaterial = Standard(1f);
		go.AddComponent<BoxCollider>().enabled = false;
		if (withBody) {
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			hand.fixedJoint.connectedBody = body;
		}
		go.AddComponent<PrepRigidbody>();
		go.AddComponent<Disassemble>().doNotCount = true;
		go.AddComponent<SteamVRMouseOrbit>().raycastOrigins = new Transform[] { go.transform };
		return go.AddComponent<T>();
	}

	// Job 1: the trigger pinches the tool's listeners on every change and touches them on the press.
	[Fact]
	public void TriggerPinchesListenersOnChangeAndTouchesOnThePress() {
		SteamVRMouseOrbit tool = new GameObject("Screwdriver").AddComponent<SteamVRMouseOrbit>();
		GameObject gone = new GameObject("Gone");
		TriggerListener listener = new GameObject("Motor").AddComponent<TriggerListener>();
		tool.listeners = new GameObject[] { gone, listener.gameObject };
		Object.Destroy(gone);
		Host.RunFrames(1);

		foreach (float trigger in new float[] { 0.00390625f, 0.0625f, 0.25f, 0.5f, 0f, 0.125f })
			tool.SendMessage("OnFire", trigger);
		Assert.Equal(new List<float> { 0.0390625f, 0.625f, 1f, 0f, 1f }, listener.pinches);
		Assert.Equal(2, listener.touches);
	}

	// Job 2: a thrown tool leaves the hand, comes off, gets a body and flies along the hand's forward axis.
	[Fact]
	public void ThrowReleasesTheToolAndSendsItAlongTheHandsForward() {
		SteamVRMouseOrbit hand = Hand(Vector3.zero);
		hand.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
		hand.transform.localScale = 2f * Vector3.one;
		FixedJoint joint = hand.fixedJoint;
		SteamVRTool tool = HeldTool<SteamVRTool>("Hammer", hand, true);
		Rigidbody body = tool.GetComponent<Rigidbody>();
		Host.RunFrames(1);

		tool.SendMessage("OnThrow", 1f);
		Assert.Null(tool.transform.parent);
		Assert.True(tool.GetComponent<Collider>().enabled);
		Assert.True(tool.GetComponent<Disassemble>().GetDisassembled());
		Assert.True(body.useGravity && !body.isKinematic);
		// 10 / the hand's scale 2, times its forward vector 2 long: 10 along world x.
		Assert.Equal(10f, body.velocity.x, 3);
		Host.RunFrames(1);
		Assert.True(joint == null);
		Assert.True(tool.transform.position.x > 0.1f);
	}

	// Job 2, the place branch: a tool with no body gets the one its PrepRigidbody prepares; a hand
	// whose joint holds something else keeps it.
	[Fact]
	public void PlaceGivesABodilessToolItsPreparedBodyAndTheHandKeepsAnUnrelatedJoint() {
		SteamVRMouseOrbit hand = Hand(Vector3.zero);
		hand.fixedJoint.connectedBody = new GameObject("Other").AddComponent<Rigidbody>();
		SteamVRTool tool = HeldTool<SteamVRTool>("Tape", hand, false);
		tool.GetComponent<PrepRigidbody>().mass = 3f;
		Host.RunFrames(1);

		tool.SendMessage("OnPlace", 1f);
		Rigidbody body = tool.GetComponent<Rigidbody>();
		Assert.Equal(3f, body.mass);
		Assert.True(body.useGravity && !body.isKinematic);
		Assert.Null(tool.transform.parent);
		Host.RunFrames(10);
		Assert.True(tool.transform.position.y < 0f);
		Assert.True(hand.fixedJoint != null);
	}

	static SteamVRStickyTool StickyTool(SteamVRMouseOrbit hand) {
		SteamVRStickyTool tool = HeldTool<SteamVRStickyTool>("Sticky", hand, true);
		tool.stickyOffset = 0.1f;
		tool.ghostShader = Shader.Find("Ghost");
		tool.ghostColor = new Color(0f, 1f, 0f, 0.5f);
		tool.stickySound = Clip(0.5f);
		return tool;
	}

	// Job 3: the ghost shows where the tool will stick; released, it sticks to the part it points at.
	[Fact]
	public void StickyToolGhostShowsTheSpotAndReleaseSticksItToThePart() {
		MainCamera();
		GameObject cabinet = new GameObject("Cabinet");
		cabinet.transform.position = new Vector3(0f, 0f, 5f);
		GameObject concave = new GameObject("Cabinet_Concave");
		concave.layer = LayerMask.NameToLayer("ConcaveRehit");
		concave.transform.position = cabinet.transform.position;
		concave.AddComponent<BoxCollider>().size = 2f * Vector3.one;
		concave.AddComponent<ConcaveRehit>().parentObject = cabinet;
		SteamVRMouseOrbit hand = Hand(new Vector3(0.3f, -0.3f, 0.5f));
		FixedJoint joint = hand.fixedJoint;
		SteamVRStickyTool tool = StickyTool(hand);
		Host.RunFrames(2);

		Transform ghost = tool.transform.GetChild(0);
		Assert.Null(ghost.GetComponent<Collider>());
		Material ghostMaterial = ghost.GetComponent<Renderer>().material;
		Assert.Equal("Ghost", ghostMaterial.shader.name);
		Assert.Equal(0.5f, ghostMaterial.color.a);
		// The camera's gaze meets the near face at z 4; the ghost sits stickyOffset off it.
		Assert.Equal(3.9f, ghost.position.z, 3);
		Assert.Equal(-1f, ghost.up.z, 3);

		tool.SendMessage("OnPlace", 1f);
		Assert.Same(cabinet.transform, tool.transform.parent);
		Assert.Equal(new Vector3(0f, 0f, 3.9f), tool.transform.position);
		Assert.Equal(-1f, tool.transform.up.z, 3);
		Assert.True(GameObject.Find("Stick sound").GetComponent<AudioSource>().isPlaying);
		Host.RunFrames(1);
		Assert.Null(tool.GetComponent<Rigidbody>());
		Assert.True(joint == null);
		Assert.True(ghost == null);
	}

	// Job 3, the fall branch: with nothing ahead the ghost is parked out of sight, and the released tool falls.
	[Fact]
	public void StickyToolWithNothingAheadParksItsGhostAndFalls() {
		MainCamera();
		SteamVRMouseOrbit hand = Hand(Vector3.zero);
		FixedJoint joint = hand.fixedJoint;
		SteamVRStickyTool tool = StickyTool(hand);
		Host.RunFrames(2);
		Assert.Equal(new Vector3(0f, 0f, -1000f), tool.transform.GetChild(0).localPosition);

		tool.SendMessage("OnPlace", 1f);
		Assert.Null(tool.transform.parent);
		Rigidbody body = tool.GetComponent<Rigidbody>();
		Assert.True(body.useGravity && !body.isKinematic);
		Host.RunFrames(10);
		Assert.True(tool.transform.position.y < 0f);
		Assert.True(joint == null);
	}

	// Job 4: switched on by a grab, the part finder scans the cone ahead of its screen each refresh
	// and shows one dot for each part still on, and beeps; let go, it goes dark.
	[Fact]
	public void PartFinderDotsEachPartStillOnInItsConeAndBeeps() {
		GameObject finderObject = new GameObject("PartFinder");
		finderObject.AddComponent<SteamVRTool>();
		GameObject screen = new GameObject("Screen");
		screen.transform.SetParent(finderObject.transform, false);
		GameObject dot = new GameObject("Dot");
		dot.transform.SetParent(screen.transform, false);
		dot.transform.localPosition = new Vector3(0f, 0.01f, 0f);
		dot.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		dot.SetActive(false);
		ButtonSwitch power = new GameObject("Power").AddComponent<ButtonSwitch>();
		power.touchListeners = new GameObject[] { finderObject };
		SteamVRPartFinder finder = finderObject.AddComponent<SteamVRPartFinder>();
		finder.screen = screen;
		finder.dotPrefab = dot;
		finder.maxDots = 2;
		finder.range = 2f;
		finder.screenScaleFactor = 0.1f;
		finder.powerButton = power;
		finder.scanSound = finderObject.AddComponent<AudioSource>();
		finder.scanSound.clip = Clip(1f);
		finder.beepSound = finderObject.AddComponent<AudioSource>();
		finder.beepSound.clip = Clip(1f);
		Part("Ahead", 8).transform.position = new Vector3(1f, 0f, 4f);
		Part("Behind", 8).transform.position = new Vector3(0f, 0f, -3f);
		Disassemble optional = Part("Sticker", 2);
		optional.isOptional = true;
		optional.transform.position = new Vector3(0f, 0f, 1f);
		Disassemble off = Part("Loose", 2);
		off.disassembleState = DisassembleState.Disassembled;
		off.transform.position = new Vector3(0f, 0f, 1f);
		Host.RunFrames(1, 0.25f);

		finderObject.SendMessage("OnGrab");
		Assert.True(power.isOn && finder.isOn);
		Host.RunFrames(6, 0.25f);
		List<GameObject> shown = new List<GameObject>();
		foreach (Transform t in screen.transform) {
			if (t.gameObject.activeSelf)
				shown.Add(t.gameObject);
		}
		Assert.Single(shown);
		// Beyond range, pinned to the screen's edge toward the part: 0.1 * 2 * (1, 0, 4) / |(1, 0, 4)|.
		Vector3 toPart = 0.2f * new Vector3(1f, 0f, 4f).normalized;
		Assert.Equal(toPart.x, shown[0].transform.localPosition.x, 4);
		Assert.Equal(toPart.z, shown[0].transform.localPosition.z, 4);
		Assert.Equal(0.01f, shown[0].transform.localPosition.y, 4);
		// Scanned at 1.25 s, read at 1.75 s: half faded.
		Assert.Equal(0.5f, shown[0].GetComponent<Renderer>().material.GetColor("_TintColor").a, 3);
		Assert.True(finder.beepSound.isPlaying);
		Assert.False(finder.scanSound.isPlaying);

		finderObject.SendMessage("OnUnGrab", new GameObject("Hand"));
		Assert.False(power.isOn || finder.isOn);
		Assert.False(shown[0].activeSelf);
	}

	static Clock Bomb(string name, string countdown) {
		Clock clock = new GameObject(name).AddComponent<Clock>();
		clock.clockMode = Clock.ClockMode.Countdown;
		clock.format = "mm:ss.ff";
		clock.textMesh = clock.gameObject.AddComponent<TextMesh>();
		clock.gameObject.AddComponent<SteamVRRemoteDetonator>();
		foreach (char digit in countdown)
			clock.SendMessage("OnKeypadCombination", digit.ToString());
		return clock;
	}

	// Job 5: a touch on the remote starts the countdown of every registered detonator.
	[Fact]
	public void RemoteTouchStartsEveryRegisteredDetonatorsCountdown() {
		Clock first = Bomb("Bomb", "000500"), second = Bomb("Bomb2", "000300");
		ButtonSwitch remote = new GameObject("Remote").AddComponent<ButtonSwitch>();
		remote.gameObject.AddComponent<SteamVRRemoteDetonator>();
		remote.touchListeners = new GameObject[] { remote.gameObject };
		Host.RunFrames(2, 0.25f);
		Assert.Equal("00:05.00", first.textMesh.text);

		remote.SendMessage("OnTouch");
		Host.RunFrames(4, 0.25f);
		Assert.Equal("00:04.00", first.textMesh.text);
		Assert.Equal("00:02.00", second.textMesh.text);
	}

	static MeshRenderer Shown(string name, Material material) {
		MeshRenderer r = new GameObject(name).AddComponent<MeshRenderer>();
		r.sharedMaterial = material;
		return r;
	}

	// Job 6: worn, the glasses hide themselves and turn opaque standard materials see-through; taken
	// off after the half-second lock, they restore them.
	[Fact]
	public void XRayGlassesTurnOpaqueMaterialsSeeThroughAndBack() {
		Shader xray = Shader.Find("XRay");
		SteamVRXRayGlasses glasses = new GameObject("Glasses").AddComponent<SteamVRXRayGlasses>();
		glasses.xrayShader = xray;
		MeshRenderer lens = glasses.gameObject.AddComponent<MeshRenderer>();
		MeshRenderer box = Shown("Box", Standard(1f)), glass = Shown("Glass", Standard(0.5f)), helper = Shown("Helper", Standard(1f));
		helper.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		Host.RunSeconds(0.6f);

		glasses.SendMessage("OnWear", 1f);
		Assert.False(lens.enabled);
		Assert.Same(xray, box.material.shader);
		Assert.Equal(0.3f, box.material.color.a);
		Assert.Equal("Standard", glass.material.shader.name);
		Assert.Equal("Standard", helper.material.shader.name);
		glasses.SendMessage("OnWear", 1f);
		Assert.True(glasses.isOn);

		Host.RunSeconds(0.6f);
		glasses.SendMessage("OnWear", 1f);
		Assert.True(lens.enabled);
		Assert.Equal("Standard", box.material.shader.name);
		Assert.Equal(1f, box.material.color.a);
	}

	// Job 7: a launch from a launcher held in a tracked controller pulses that controller.
	[Fact]
	public void LaunchPulsesTheControllerHoldingTheLauncher() {
		SteamVR_TrackedObject controller = new GameObject("Controller (right)").AddComponent<SteamVR_TrackedObject>();
		controller.index = SteamVR_TrackedObject.EIndex.Device7;
		GameObject gun = new GameObject("Launcher");
		gun.transform.SetParent(controller.transform, false);
		gun.AddComponent<SteamVRHapticFeedback>();
		ProjectileLauncher launcher = gun.AddComponent<ProjectileLauncher>();
		launcher.projectilePrefab = new GameObject("Round");
		launcher.projectilePrefab.SetActive(false);
		launcher.launchListeners = new GameObject[] { gun };
		Host.RunFrames(1);

		gun.SendMessage("OnLinkedTouch", true);
		SteamVR_Controller.Device device = SteamVR_Controller.Input(7);
		Assert.Equal(4000, device.lastPulseDuration);
		Assert.Equal(Valve.VR.EVRButtonId.k_EButton_Axis0, device.lastPulseButton);
	}

	static ReflectionProbe Probe(string name, GameObject room) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(room.transform, false);
		return go.AddComponent<ReflectionProbe>();
	}

	// Job 7: the probe scaler scales its probes from the authored scale 10 and, turned round, swaps to the reverse probe.
	[Fact]
	public void ProbeScalerScalesItsProbesAndTurnedRoundUsesTheReverseOne() {
		GameObject room = new GameObject("Room");
		room.transform.localScale = 5f * Vector3.one;
		room.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
		ReflectionProbe normal = Probe("Probe", room), reverse = Probe("ProbeReverse", room);
		reverse.center = new Vector3(0f, 2f, 0f);
		reverse.gameObject.SetActive(false);
		SteamVRReflectionProbeScaler scaler = room.AddComponent<SteamVRReflectionProbeScaler>();
		scaler.normalReflectionProbe = normal.gameObject;
		scaler.reverseReflectionProbe = reverse.gameObject;
		Host.RunFrames(1);

		Assert.Equal(new Vector3(5f, 5f, 5f), normal.size);
		Assert.Equal(new Vector3(0f, 1f, 0f), reverse.center);
		Assert.False(normal.gameObject.activeSelf);
		Assert.True(reverse.gameObject.activeSelf);
	}

	// Job 7: a tooltip turns to look along the line from the camera through it.
	[Fact]
	public void TooltipTurnsToLookAwayFromTheCamera() {
		MainCamera();
		GameObject tip = new GameObject("Tooltip");
		tip.transform.position = new Vector3(0f, 3f, 4f);
		tip.AddComponent<SteamVRTooltipTracker>();
		Host.RunFrames(1);
		Assert.Equal(0.6f, tip.transform.forward.y, 4);
		Assert.Equal(0.8f, tip.transform.forward.z, 4);
	}

	// Job 7: a grip answers from its part's drag: dragging while the part is still on, at the hand's point, its offset from the grab.
	[Fact]
	public void GripAnswersFromItsPartsDrag() {
		Disassemble handle = Part("Handle", 8);
		handle.gameObject.AddComponent<TouchAnim>();
		handle.constrainDirection = Vector3.up;
		handle.constrainDistance = 1f;
		SteamVRGrip grip = handle.gameObject.AddComponent<SteamVRGrip>();
		Host.RunFrames(1);
		Assert.False(grip.IsDragging());

		handle.SendMessage("OnSelected");
		Vector3 grab = new Vector3(0.2f, 0.5f, 0f);
		Assert.True(handle.StartDrag(grab));
		handle.DoDrag(grab);
		handle.DoDrag(grab + new Vector3(0f, 0.3f, 0f));
		Assert.True(grip.IsDragging());
		Assert.Equal(grab + new Vector3(0f, 0.3f, 0f), grip.GetSupportGripPosition());
		Assert.Equal(0f, (grip.GetSupportGripOffset() - new Vector3(0f, 0.3f, 0f)).magnitude, 4);
		Assert.Equal(0f, (grip.GetProgressTouchPosition() - grab).magnitude, 4);

		handle.OnDisassemble();
		Assert.False(grip.IsDragging());
	}

	// Job 9: a VR screen hides and shows its canvas with its collider.
	[Fact]
	public void VRScreenHidesAndShowsItsCanvasAndCollider() {
		GameObject screen = new GameObject("ToolMenu");
		Canvas canvas = screen.AddComponent<Canvas>();
		BoxCollider collider = screen.AddComponent<BoxCollider>();
		SteamVRUI ui = screen.AddComponent<SteamVRUI>();
		Host.RunFrames(1);

		ui.ShowHideUI();
		Assert.False(canvas.enabled || collider.enabled);
		ui.ShowUI();
		Assert.True(canvas.enabled && collider.enabled);
	}

	/// <summary>A button on the controller pressed for the given frames, then let go.</summary>
	static void Press(KeyCode button, int frames) {
		Host.SetKey(button, true);
		Host.RunFrames(frames);
		Host.SetKey(button, false);
		Host.RunFrames(1);
	}

	static T Widget<T>(string name, Transform parent, bool active = true) where T : Component {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go.AddComponent<T>();
	}

	/// <summary>A level's camera for the VR view (viewing mode 4): MouseOrbit, and VRMouseOrbit with its reticle and the VR input module off until VREnable.</summary>
	static MouseOrbit VRCamera() {
		GameManager.GetInstance().SetViewingMode3D(4);
		GameObject events = new GameObject("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<VRInputModule>().enabled = false;
		Camera cam = MainCamera();
		new GameObject("Foam").transform.SetParent(cam.transform, false);
		VRMouseOrbit vr = cam.gameObject.AddComponent<VRMouseOrbit>();
		vr.reticle = new GameObject("Reticle").AddComponent<GvrReticle>();
		vr.reticle.gameObject.SetActive(false);
		vr.enabled = false;
		return cam.gameObject.AddComponent<MouseOrbit>();
	}

	/// <summary>A level with one part far off, its screen, and a bomb that sets off into slow motion.</summary>
	static LevelUI VRLevel() {
		using (Host.Suspend()) {
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			Part("Radio", 8).transform.position = new Vector3(50f, 0f, 0f);
			LevelUI level = new GameObject("LevelUI").AddComponent<LevelUI>();
			level.level = 1;
			level.mouseOrbit = VRCamera();
			Transform ui = level.transform;
			level.scoreText = Widget<Text>("Score", ui);
			level.timeText = Widget<Text>("Time", ui);
			level.partsText = Widget<Text>("Parts", ui);
			level.bonusText = Widget<Text>("Bonus", ui);
			level.cameraLook = Widget<Image>("CameraLook", ui).gameObject;
			level.bottomBar = Widget<HorizontalLayoutGroup>("BottomBar", ui).gameObject;
			level.timeSlider = Widget<Scrollbar>("TimeSlider", ui, false);
			level.timeSlider.onValueChanged.AddListener(value => level.OnTimeSlider());
			level.bombLockButton = Widget<Image>("BombLock", ui).gameObject;
			level.bombUnlockButton = Widget<Image>("BombUnlock", ui).gameObject;
			level.bombExplodeButton = Widget<Image>("BombExplode", ui).gameObject;
			foreach (string panel in new string[] { "completePanel", "exitPanel", "screenShotPanel", "buyBombPanel", "hintPanel", "hintButton" })
				typeof(LevelUI).GetField(panel).SetValue(level, Widget<Image>(panel, ui, false).gameObject);
			GameObject bomb = new GameObject("Bomb");
			bomb.SetActive(false);
			bomb.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			GameObject blast = new GameObject("Explosion");
			blast.SetActive(false);
			bomb.AddComponent<Bomb>().bombExplosions = new BombExplosion[] { new BombExplosion { explosion = blast } };
			level.bombPrefab = bomb;
			return level;
		}
	}

	// Job 8, the level screen: in the VR view the top trigger places the bomb, then sets it off into
	// slow motion; while the time slider shows, the trigger speeds time up until let go and the
	// right arrow raises the scale time rests at.
	[Fact]
	public void VRTopTriggerSetsOffTheBombAndTheButtonsWorkTheTimeSlider() {
		PlayerPrefsX.SetBoolArray("LevelsCompleted", new bool[] { false, true });
		FreshGameManager();
		LevelUI level = VRLevel();
		Host.RunFrames(1);
		level.On3D();
		Assert.True(level.mouseOrbit.GetComponent<VRMouseOrbit>().reticle.gameObject.activeSelf);
		Assert.True(EventSystem.current.GetComponent<VRInputModule>().enabled);

		Press(KeyCode.Space, 1);
		Assert.NotNull(level.activeBomb);
		Press(KeyCode.Space, 1);
		Assert.True(level.timeSlider.gameObject.activeSelf);
		Assert.Equal(0.05f, Time.timeScale, 4);

		// 20 frames of 1/60 s held add 0.25; the frame it is let go eases back 0.025.
		Press(KeyCode.Space, 20);
		Assert.Equal(0.275f, Time.timeScale, 3);
		Host.RunFrames(12);
		Assert.Equal(0.05f, Time.timeScale, 4);

		Press(KeyCode.RightArrow, 20);
		Host.RunFrames(5);
		Assert.Equal(0.3f, Time.timeScale, 3);
		Assert.Equal(Mathf.Sqrt(0.3f), level.timeSlider.value, 3);
		// Near full speed, where the player's slider snaps to 1, the left arrow and the trigger's release still ease time down.
		Press(KeyCode.RightArrow, 60);
		Press(KeyCode.LeftArrow, 20);
		Assert.Equal(0.75f, Time.timeScale, 3);
		Press(KeyCode.Space, 20);
		Host.RunFrames(20);
		Assert.Equal(0.75f, Time.timeScale, 3);
	}

	static SteamVRTool ToolPrefab(string name, GameObject listener) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<SteamVRMouseOrbit>().listeners = new GameObject[] { listener };
		SteamVRTool tool = go.AddComponent<SteamVRTool>();
		tool.showFireButton = true;
		return tool;
	}

	/// <summary>The tool bar: three slots on a bar stretched across the screen, three tools, and the fire button.</summary>
	static WeaponUI VRToolBar(GameObject listener) {
		using (Host.Suspend()) {
			GameObject go = new GameObject("WeaponUI");
			RectTransform root = go.AddComponent<RectTransform>();
			root.sizeDelta = Vector2.zero;
			Host.SetAnchors(root, Vector2.zero, Vector2.one);
			go.AddComponent<Canvas>();
			go.AddComponent<AudioSource>();
			WeaponUI bar = go.AddComponent<WeaponUI>();
			bar.loadingScreen = new GameObject("LoadingScreen");
			bar.loadingScreen.AddComponent<LoadingUI>();
			bar.loadingScreen.SetActive(false);
			bar.buttonBar = Widget<GridLayoutGroup>("ButtonBar", go.transform).gameObject;
			Host.SetAnchors(bar.buttonBar.GetComponent<RectTransform>(), Vector2.zero, new Vector2(1f, 0f));
			bar.weaponButtons = new WeaponButton[3];
			for (int i = 0; i < 3; i++) {
				WeaponButton b = Widget<WeaponButton>("Slot" + i, bar.buttonBar.transform);
				b.buttonGraphic = Widget<Image>("Graphic", b.transform);
				b.highlightGraphic = Widget<Image>("Highlight", b.transform);
				b.buttonIcon = Widget<Image>("Icon", b.transform);
				b.buttonLock = Widget<Image>("Lock", b.transform);
				b.WeaponIndex = i;
				bar.weaponButtons[i] = b;
			}
			bar.weaponList = new SteamVRTool[] { ToolPrefab("Laser", listener), ToolPrefab("Cursor", listener), ToolPrefab("Hammer", listener) };
			ControlUI fire = Widget<ControlUI>("FireButton", go.transform);
			fire.buttonName = "Fire";
			fire.listeners = new GameObject[] { go };
			bar.fireButton = fire.gameObject;
			bar.crossHair = Widget<Image>("CrossHair", go.transform).gameObject;
			bar.timeSlider = Widget<Scrollbar>("TimeSlider", go.transform);
			bar.timeSlider.onValueChanged.AddListener(value => bar.OnTimeSlider());
			bar.adPanel = Widget<LayoutElement>("AdPanel", go.transform).gameObject;
			return bar;
		}
	}

	static string HeldTool() {
		foreach (SteamVRTool tool in Camera.main.GetComponentsInChildren<SteamVRTool>())
			return tool.name;
		return null;
	}

	// Job 8, the tool bar: in the VR view the up arrow picks the next slot, the right arrow cycles the
	// slot's tool, the top trigger fires the held tool, and with the bar expanded the left arrow
	// slows time while held; collapsing the bar lets go of the held arrow.
	[Fact]
	public void VRButtonsPickCycleAndFireToolsAndWorkTheTimeOnTheExpandedBar() {
		PlayerPrefsX.SetBoolArray("LevelsCompleted", new bool[] { true });
		FreshGameManager();
		MouseOrbit orbit;
		using (Host.Suspend())
			orbit = VRCamera();
		TriggerListener listener = new GameObject("Listener").AddComponent<TriggerListener>();
		WeaponUI bar = VRToolBar(listener.gameObject);
		Host.RunFrames(5);
		Assert.Equal("Laser(Clone)", HeldTool());
		orbit.TurnOn3D(true);

		Press(KeyCode.UpArrow, 1);
		Assert.Equal("Cursor(Clone)", HeldTool());
		Press(KeyCode.RightArrow, 1);
		Assert.Equal("Hammer(Clone)", HeldTool());
		Assert.Equal(new int[] { 0, 2, 2 }, GameManager.GetInstance().GetWeaponButtons());
		Press(KeyCode.Space, 1);
		Assert.Equal(new List<float> { 1f, 0f }, listener.pinches);
		Assert.Equal(1, listener.touches);

		bar.OnWeaponExpander();
		Host.SetKey(KeyCode.LeftArrow, true);
		Host.RunFrames(20);
		Assert.Equal("Cursor(Clone)", HeldTool());
		Assert.Equal(0.75f, Time.timeScale, 3);
		Assert.Equal(Mathf.Sqrt(0.75f), bar.timeSlider.value, 3);
		bar.OnWeaponExpander();
		Host.RunFrames(1);
		bar.OnWeaponExpander();
		Host.RunFrames(10);
		Assert.Equal(0.75f, Time.timeScale, 3);
	}

	// Job 8, the fire button: in the VR view, with the gaze on the tool bar's fire button, the main trigger
	// presses it through the VR input module, so the held tool fires while it is held, and neither selects
	// nor walks.
	[Fact]
	public void VRMainTriggerPressesTheFireButtonUnderTheGaze() {
		MouseOrbit orbit;
		using (Host.Suspend())
			orbit = VRCamera();
		TriggerListener listener = new GameObject("Listener").AddComponent<TriggerListener>();
		WeaponUI bar = VRToolBar(listener.gameObject);
		Host.RunFrames(5);
		orbit.TurnOn3D(true);
		Vector3 start = orbit.transform.position;

		Host.pointerOverUI = bar.fireButton;
		Host.SetKey(KeyCode.Return, true);
		Host.RunFrames(10);
		Assert.Equal(1f, listener.pinches[listener.pinches.Count - 1]);
		Host.SetKey(KeyCode.Return, false);
		Host.RunFrames(1);
		Assert.Equal(0f, listener.pinches[listener.pinches.Count - 1]);
		Assert.Equal(start, orbit.transform.position);
	}
}
