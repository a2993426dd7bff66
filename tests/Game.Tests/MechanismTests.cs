/*
 * Builds small linked-mechanism scenes entirely in code and checks how their components react to
 * messages, frames, collisions and triggers. Each test creates bare GameObjects through Node and
 * Make, wires parts together by putting GameObjects into listener arrays, and runs a first frame
 * through Host. It then drives the scene with SendMessage, Host frames and seconds, Host.Collide
 * and Host.Trigger, and asserts on transforms, lights, materials, audio, physics and timers. Every
 * test inherits GameTest's fresh world, so no state carries over, and any error logged while a
 * scene runs fails the test on disposal.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 7: linked mechanisms, each run from its start as a scene would hold it.</summary>
public class MechanismTests : GameTest {
	/// <summary>
	/// Creates an empty GameObject named "Node" and returns its transform. When a parent is given,
	/// it is attached with worldPositionStays false, so the node sits at identity local position,
	/// rotation and scale under that parent. The check uses Unity's bool conversion, so both null
	/// and a destroyed component leave the node at the scene root.
	/// </summary>
	static Transform Node(Component parent = null) {
		Transform t = new GameObject("Node").transform;
		if (parent)
			t.SetParent(parent.transform, false);
		return t;
	}

	/// <summary>
	/// Puts a new component of type T on its own fresh node, so Make&lt;Light&gt;(led) yields a
	/// light on a child of the LED's object rather than on the LED's object itself.
	/// </summary>
	static T Make<T>(Component parent = null) where T : Component {
		return Node(parent).gameObject.AddComponent<T>();
	}

	static Vector3 V(float x, float y, float z) {
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Names the material after the requested shader so later asserts can recognise it by name.
	/// Renderer.material and materials return per-renderer instances whose names only start with
	/// the original, which is why those checks use StartsWith.
	/// </summary>
	static Material Mat(string name) {
		return new Material(Shader.Find(name)) { name = name };
	}

	/// <summary>
	/// Adds a MeshRenderer to the component's object and sets its shared material. Asserts then
	/// read renderer.material, so they see the instance the component under test changed.
	/// </summary>
	static Renderer Painted(Component c, string material) {
		Renderer r = c.gameObject.AddComponent<MeshRenderer>();
		r.sharedMaterial = Mat(material);
		return r;
	}

	/// <summary>Sends the message once per value, as a linked part sends each new value.</summary>
	static void Send(Component to, string message, params object[] values) {
		// Values are sent in the given order, one message each. Tests rely on this order, for
		// example for the hysteresis sequence 0.5, 0.9, 0.5 on the slide switch.
		foreach (object value in values)
			to.SendMessage(message, value);
	}

	/// <summary>
	/// Turns components into their GameObjects, the form that listener and collision arrays take.
	/// </summary>
	static GameObject[] Objects(params Component[] components) {
		return components.Select(c => c.gameObject).ToArray();
	}

	/// <summary>
	/// Counts the AudioSources in the scene that are playing at this moment. FindObjectsOfType
	/// skips inactive objects, so sources on disabled objects are not counted.
	/// </summary>
	static int Playing() {
		return Object.FindObjectsOfType<AudioSource>().Count(s => s.isPlaying);
	}

	// Job 1: switches.
	[Fact]
	public void SwitchesTellListenersTurnOffByTimerAndStopWhenTheCaseComesOff() {
		// The linked switch and the button each get one sound clip. The slide switch turns the LED
		// on above 0.8 and off below 0.2, and the case lists all three switches as listeners.
		ButtonSwitchLinked linked = Make<ButtonSwitchLinked>();
		linked.onTranslate = V(0, 0, -0.1f);
		linked.offTranslate = V(0, 0, 0.1f);
		linked.onSoundClip = linked.offSoundClip = Clip(0.1f);
		ButtonSwitch button = Make<ButtonSwitch>();
		button.onRotate = V(0, 0, 30);
		button.offRotate = V(0, 0, -30);
		button.offTimer = 1f;
		button.onSoundClip = Clip(0.1f);
		button.touchListeners = Objects(linked);
		LED led = Make<LED>();
		Light light = Make<Light>(led);
		light.enabled = false;
		ButtonSlideSwitch slide = Make<ButtonSlideSwitch>();
		slide.onDistance = 0.8f;
		slide.offDistance = 0.2f;
		// The null first entry is expected to be skipped: any error it caused would fail the test
		// on disposal.
		slide.touchListeners = new GameObject[] { null, led.gameObject };
		Disassemble housing = Part("Case", 8);
		housing.listeners = Objects(button, linked, slide);
		// One frame runs before any message arrives, as the parts would have been running in a
		// loaded level.
		Host.RunFrames(1);

		// One touch turns on both the button and its linked switch. A right vector with y = 0.5
		// means the button turned 30° about z (sin 30° = 0.5). Two sources play: the button's
		// sound and the linked switch's sound.
		button.SendMessage("OnTouch");
		Assert.True(button.isOn && linked.isOn);
		Assert.Equal(0.5f, button.transform.right.y, 4);
		Assert.Equal(2, Playing());
		// 1.05 s passes the button's 1 s offTimer, so both switches are expected off and the
		// button turned back by its -30° offRotate, giving right.y = 0.
		Host.RunSeconds(1.05f);
		Assert.False(button.isOn || linked.isOn);
		Assert.Equal(0f, button.transform.right.y, 4);

		// 0.9 crosses onDistance and turns the light on. The following 0.5 lies between the two
		// thresholds, so the light stays on; only 0.1, below offDistance 0.2, turns it off.
		Send(slide, "OnLinkedMovement", 0.5f, 0.9f, 0.5f);
		Assert.True(light.enabled);
		Send(slide, "OnLinkedMovement", 0.1f);
		Assert.False(light.enabled);

		// The light goes on at 0.9 and the linked switch is toggled on before the case comes off.
		// After removal the light is off, a touch leaves the button off, and the second toggle
		// must not change the linked switch, which therefore stays on.
		Send(slide, "OnLinkedMovement", 0.9f);
		linked.OnLinkedToggle();
		TakeOff(housing);
		Assert.False(light.enabled);
		button.SendMessage("OnTouch");
		linked.OnLinkedToggle();
		Assert.False(button.isOn);
		Assert.True(linked.isOn);
	}

	// Job 2: indicators; LED adjustScale and LEDMaterial's child renderers are named faults.
	[Fact]
	public void IndicatorsFollowTheSwitchAndGoDarkOnceTheirPartComesOff() {
		LED led = Make<LED>();
		// With adjustScale and a local scale of 2, the child light's range is expected to be 20
		// when on and 10 once the bulb is off.
		led.adjustScale = true;
		led.transform.localScale = V(2, 2, 2);
		Light light = Make<Light>(led);
		light.enabled = false;
		LED negated = Make<LED>();
		// The negated LED starts on and inverts both rules: its light goes dark when touched on
		// and lights once the bulb is removed.
		negated.negateLogic = negated.negateDisassembly = negated.on = true;
		Light spare = Make<Light>(negated);
		LEDColor color = Make<LEDColor>();
		color.onMain = color.onEmissive = Color.red;
		Renderer colorRenderer = Painted(color, "Standard");
		LEDMaterial material = Make<LEDMaterial>();
		material.onMaterial = Mat("Lit");
		material.offMaterial = Mat("Unlit");
		Renderer bulbRenderer = Painted(Node(material), "Unlit");
		LEDTexture texture = Make<LEDTexture>();
		texture.onTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
		Renderer textureRenderer = Painted(texture, "Standard");
		ParticleLinked sparks = Make<ParticleLinked>();
		sparks.emitterOnDelay = 0.5f;
		ParticleSystem system = Make<ParticleSystem>(sparks);
		LinkedSound hum = Make<LinkedSound>();
		AudioSource source = Make<AudioSource>(hum);
		source.clip = Clip(10f);
		// The same seven components listen both to the button and to the bulb's removal, so one
		// touch and one takeoff each reach every indicator.
		Component[] all = { led, negated, color, material, texture, sparks, hum };
		ButtonSwitch button = Make<ButtonSwitch>();
		button.touchListeners = Objects(all);
		Disassemble bulb = Part("Bulb", 4);
		bulb.listeners = Objects(all);
		Host.RunFrames(1);

		// One touch sets every indicator's on state at once: the light with doubled range, red
		// emission, the child renderer switched to the "Lit" material and the on-texture applied.
		// Only the sparks and hum wait, 0.55 s covering the 0.5 s emitterOnDelay.
		button.SendMessage("OnTouch");
		Assert.True(light.enabled && !spare.enabled);
		Assert.Equal(20f, light.range);
		Assert.Equal(Color.red, colorRenderer.material.GetColor("_EmissionColor"));
		Assert.StartsWith("Lit", bulbRenderer.materials[0].name);
		Assert.Same(texture.onTexture, textureRenderer.material.mainTexture);
		Host.RunSeconds(0.55f);
		Assert.True(system.isPlaying && source.isPlaying);

		// After the bulb comes off, every indicator shows its off state, and two further touches
		// change nothing: the main light stays dark and the negated one stays lit.
		TakeOff(bulb);
		Host.RunFrames(1);
		Assert.False(light.enabled || system.isPlaying || source.isPlaying);
		Assert.Equal(10f, light.range);
		Assert.True(spare.enabled);
		Assert.StartsWith("Unlit", bulbRenderer.materials[0].name);
		Assert.Null(textureRenderer.material.mainTexture);
		button.SendMessage("OnTouch");
		button.SendMessage("OnTouch");
		Assert.False(light.enabled || !spare.enabled);
	}

	[Fact]
	public void SoundAndSparksTouchedOffWithinTheirOnDelayStayOff() {
		ParticleLinked sparks = Make<ParticleLinked>();
		ParticleSystem system = Make<ParticleSystem>(sparks);
		LinkedSound hum = Make<LinkedSound>();
		AudioSource source = Make<AudioSource>(hum);
		source.clip = Clip(10f);
		// Both emitters need 1 s to turn on and 0.2 s to turn off. The on and off messages arrive
		// together, and after 1.5 s nothing may be on or playing, so the pending start must not
		// fire late.
		sparks.emitterOnDelay = hum.emitterOnDelay = 1f;
		sparks.emitterOffDelay = hum.emitterOffDelay = 0.2f;
		Host.RunFrames(1, 0.1f);

		Send(sparks, "OnLinkedTouch", true, false);
		Send(hum, "OnLinkedTouch", true, false);
		Host.RunSeconds(1.5f, 0.1f);
		Assert.False(sparks.on || hum.on || system.isPlaying || source.isPlaying);
	}

	// Job 3: motors.
	[Fact]
	public void MotorSpinsUpDrivesGearAndShaftCoastsDownHeadParks() {
		Motor motor;
		// All motor fields are set within the suspended scope, as a scene would hold them before
		// the motor first runs. The loop source is then looked up on the motor or its children,
		// where the motor is expected to have created it.
		using (Host.Suspend()) {
			motor = Make<Motor>();
			motor.motorSoundClip = Clip(1f);
			motor.linkedRotationDirection = Vector3.up;
			motor.speed = 180f;
			motor.ramping = 2f;
			motor.damping = 1f;
		}
		MotorLinked gear = Make<MotorLinked>();
		gear.linkedRotationDirection = Vector3.forward;
		MotorLinearShaft shaft = Make<MotorLinearShaft>();
		shaft.linkedTranslationDirection = Vector3.right;
		motor.motorListeners = Objects(gear);
		gear.motorListeners = Objects(shaft);
		AudioSource loop = motor.GetComponentInChildren<AudioSource>();
		Disassemble head = Part("Head", 4);
		head.gameObject.AddComponent<HardDiskPark>().linkedRotationDirection = Vector3.forward;
		head.gameObject.AddComponent<HardDiskPlatterHead>();
		Host.RunFrames(1, 0.05f);

		motor.SendMessage("OnLinkedTouch", true);
		// Half a second of on time must bring the motor to its full 180°/s speed.
		Host.RunSeconds(0.5f, 0.05f);
		Assert.Equal(180f, motor.GetVelocity());
		Assert.True(loop.isPlaying);
		float start = motor.transform.localEulerAngles.y;
		// Five frames at 0.05 s each are 0.25 s; at 180°/s that is 45°. The gear must turn by the
		// same angle about z, and the shaft sits at sin(angle) along x.
		Host.RunFrames(5, 0.05f);
		float angle = motor.transform.localEulerAngles.y;
		Assert.Equal(45f, angle - start, 2);
		Assert.Equal(angle, gear.transform.localEulerAngles.z, 1);
		Assert.Equal(Mathf.Sin(angle * Mathf.Deg2Rad), shaft.transform.localPosition.x, 3);

		// After 0.5 s off the loop sound has stopped, and by 1.1 s in total the speed has coasted
		// to 0.
		motor.SendMessage("OnLinkedTouch", false);
		Host.RunSeconds(0.5f, 0.05f);
		Assert.False(loop.isPlaying);
		Host.RunSeconds(0.6f, 0.05f);
		Assert.Equal(0f, motor.GetVelocity());

		// The head turns to 345° (-15°) and becomes removable after rotations of 30 and 40. At 10
		// it is parked at 0° and can no longer be removed.
		Send(head, "OnLinkedRotation", 30f, 40f);
		Assert.Equal(345f, head.transform.localEulerAngles.z, 3);
		Assert.True(head.canDisassemble);
		Send(head, "OnLinkedRotation", 10f);
		Assert.Equal(0f, head.transform.localEulerAngles.z, 3);
		Assert.False(head.canDisassemble);
	}

	// Job 4: linked motion; the rope's texture is a named fault.
	[Fact]
	public void RodHandsItsTotalToCurveScaleTexturesVariableAndPropeller() {
		Transform root = Node();
		LinkedMovement rod = Make<LinkedMovement>(root);
		rod.linkedMovementMode = LinkedMovementMode.Translation;
		// The rod moves 0.5 along x per unit of input, so input 2 puts it at x = 1. The listeners'
		// numbers fit a passed total of 1: the dimmer's 1 of maxSource 2 maps to half of 4, giving
		// intensity 2, and the spring's y scale is 1 + 0.5 × 1 = 1.5.
		rod.linkedTranslationDirection = V(0.5f, 0, 0);
		rod.gameObject.AddComponent<Disassemble>();
		LinkedMovementCurve lift = Make<LinkedMovementCurve>();
		lift.linkedMovementMode = LinkedMovementMode.Translation;
		lift.linkedTranslationDirection = Vector3.up;
		lift.scaleX = 2f;
		lift.scaleY = 3f;
		LinkedScale spring = Make<LinkedScale>();
		spring.linkedScaleDirection = V(0, 0.5f, 0);
		LinkedTexture belt = Make<LinkedTexture>(), hose = Make<LinkedTexture>();
		belt.linkedMovementMode = hose.linkedMovementMode = LinkedMovementMode.Translation;
		belt.linkedTranslationDirection = hose.linkedTranslationDirection = new Vector2(0.1f, 0);
		Renderer beltRenderer = Painted(belt, "Standard");
		PrinoDex.Utilities.RopeRenderer rope = hose.gameObject.AddComponent<PrinoDex.Utilities.RopeRenderer>();
		rope.Material = Mat("Rope");
		LinkedVariable dimmer = Make<LinkedVariable>();
		dimmer.linkedCondition = LinkedCondition.Movement;
		Light lamp = Make<Light>();
		dimmer.targetObj = lamp.gameObject;
		dimmer.componentName = "Light";
		dimmer.variableName = "intensity";
		dimmer.maxSource = 2f;
		dimmer.variableMax = 4f;
		Disassemble lid = Part("Lid", 4);
		// The lid and the jigsaw both use 1.5 as threshold. A total of 1 leaves them untouched;
		// input 4 moves the rod further and crosses it.
		lid.gameObject.AddComponent<LinkedDisassemble>().thresholdDistance = 1.5f;
		JigsawRod jigsaw = Make<JigsawRod>();
		jigsaw.threshold = 1.5f;
		jigsaw.attachedObjects = Objects(Node());
		rod.listeners = Objects(lift, spring, belt, hose, dimmer, lid, jigsaw);
		PropellerAngle blade = Make<PropellerAngle>();
		blade.controlRod = rod.transform;
		blade.controlParent = root;
		blade.rotationRadius = 2f;
		// With rotationRadius 2 and the rod 1 along the control axis, the blade tilts asin(1/2) =
		// 30° about x, so its up vector has z = sin 30° = 0.5. This is checked only after one more
		// frame.
		blade.rotationAxis = blade.controlAxis = Vector3.right;
		Host.RunFrames(1);

		Send(rod, "OnLinkedMovement", 0f, 2f);
		Assert.Equal(1f, rod.transform.localPosition.x, 4);
		Assert.Equal(1.5f, lift.transform.localPosition.y, 4);
		Assert.Equal(1.5f, spring.transform.localScale.y, 4);
		Assert.Equal(2f, lamp.intensity, 4);
		Assert.False(lid.GetDisassembled() || jigsaw.attachedObjects[0].transform.parent);
		Host.RunFrames(1);
		Assert.Equal(0.5f, blade.transform.up.z, 3);

		// Input 4 must move both textures and crosses the 1.5 thresholds: the lid comes off and
		// the jigsaw's attached node is reparented under it.
		Send(rod, "OnLinkedMovement", 4f);
		Assert.Equal(0.1f, beltRenderer.material.mainTextureOffset.x, 4);
		Assert.Equal(0.1f, rope.Material.mainTextureOffset.x, 4);
		Assert.True(lid.GetDisassembled());
		Assert.Same(jigsaw.transform, jigsaw.attachedObjects[0].transform.parent);
	}

	[Fact]
	public void LeverTurnsPartsEasesDialMoverRunsAndBrakeStopsWheel() {
		// The arm turns 30° about z, so its right vector has y = sin 30° = 0.5. The dial eases
		// toward its target at up to 90°/s, so after 0.5 s it must lie between 30° and 60°, not at
		// the full 45° or 90°.
		LinkedMovement arm = Make<LinkedMovement>();
		arm.linkedRotationDirection = Vector3.forward;
		LinkedMovement dial = Make<LinkedMovement>();
		dial.linkedMovementMode = LinkedMovementMode.AbsoluteRotation;
		dial.linkedRotationDirection = Vector3.up;
		dial.absoluteRotateRate = 90f;
		Momentum wheel = Make<Momentum>();
		Brake brake = Make<Brake>();
		brake.wheel = wheel;
		LinkedMovementCurve door = Make<LinkedMovementCurve>();
		door.linkedRotationDirection = Vector3.up;
		door.scaleY = 90f;
		LinkedMover mover = Make<LinkedMover>();
		mover.duration = 1f;
		mover.listeners = Objects(door);
		MessageFilter filter = Make<MessageFilter>();
		filter.allowMessages = new string[] { "OnLinkedAnimate" };
		filter.translateMessages = new string[] { "OnLinkedMovement" };
		LinkedScale bellows = Make<LinkedScale>();
		bellows.linkedScaleDirection = Vector3.forward;
		filter.listeners = Objects(bellows);
		LinkedAnimator animator = Make<LinkedAnimator>();
		animator.listeners = Objects(filter);
		Host.RunFrames(1, 0.1f);

		Send(arm, "OnLinkedRotation", 0f, 30f);
		Assert.Equal(0.5f, arm.transform.right.y, 3);
		Send(dial, "OnLinkedRotation", 90f);
		Host.RunSeconds(0.5f, 0.1f);
		Assert.InRange(dial.transform.localEulerAngles.y, 30f, 60f);

		// The wheel is turned 30° by hand and given a frame before the brake acts. A -90 brake
		// rotation must set its drag to 1000.
		wheel.transform.Rotate(V(0, 0, 30));
		Host.RunFrames(1, 0.1f);
		Send(brake, "OnLinkedRotation", -90f);
		Assert.Equal(1000f, wheel.drag);
		// The mover runs for 1 s, and 1.2 s later it has finished. The door's 90 scale takes it to
		// 90° at the curve's end, while the dial and wheel have also settled at 90°.
		mover.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(1.2f, 0.1f);
		Assert.Equal(90f, wheel.transform.localEulerAngles.z, 2);
		Assert.Equal(90f, dial.transform.localEulerAngles.y, 2);
		Assert.Equal(90f, door.transform.localEulerAngles.y, 2);

		// The filter lets OnLinkedAnimate through and passes it on as OnLinkedMovement, so
		// SetVar1(2) scales the bellows along z to 1 + 2 × 1 = 3.
		animator.SetVar1(2f);
		Assert.Equal(3f, bellows.transform.localScale.z, 4);
	}

	[Fact]
	public void MoverLeavesAnAbsoluteDialAtItsEnds() {
		LinkedMovement dial = Make<LinkedMovement>();
		dial.linkedMovementMode = LinkedMovementMode.AbsoluteRotation;
		// The top end, 90°, is the 60° direction times the 1.5 duration. Turning the mover off
		// must bring the dial back to 0°, not leave it part way.
		dial.linkedRotationDirection = 60f * Vector3.up;
		LinkedMover mover = Make<LinkedMover>();
		mover.duration = 1.5f;
		mover.listeners = Objects(dial);
		Host.RunFrames(1);

		mover.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(2f);
		Assert.Equal(90f, dial.transform.localEulerAngles.y, 2);
		mover.SendMessage("OnLinkedTouch", false);
		Host.RunSeconds(2f);
		Assert.Equal(0f, dial.transform.localEulerAngles.y, 2);
	}

	[Fact]
	public void MoverSwitchedOffMidRunTurnsBackFromWhereItIs() {
		LinkedMovementCurve door = Make<LinkedMovementCurve>();
		door.linkedRotationDirection = Vector3.up;
		door.scaleY = 90f;
		LinkedMover mover = Make<LinkedMover>();
		mover.duration = 1f;
		mover.listeners = Objects(door);
		Host.RunFrames(1, 0.1f);

		// Three 0.1 s frames on bring the mover to 0.3 of its 1 s run. One frame off must step
		// back from there to 0.2, not restart from an end, so the door sits at 90 × curve(0.2).
		mover.SendMessage("OnLinkedTouch", true);
		Host.RunFrames(3, 0.1f);
		mover.SendMessage("OnLinkedTouch", false);
		Host.RunFrames(1, 0.1f);
		Assert.Equal(90f * door.curve.Evaluate(0.2f), door.transform.localEulerAngles.y, 2);
	}

	// Job 5: rules driven by linked events.
	[Fact]
	public void RemovedCoverReleasesAndLoosensWhatItHeld() {
		// Each listener of the cover reacts to its removal differently, and one removal is checked
		// against all of them at once.
		Disassemble cover = Part("Cover", 8);
		LinkedDestroy sticker = Make<LinkedDestroy>();
		Disassemble hose = Part("Hose", 4);
		LinkedJoint clamps = hose.gameObject.AddComponent<LinkedJoint>();
		clamps.joints = new Joint[] { hose.gameObject.AddComponent<FixedJoint>() };
		Transform chassis = Node();
		Disassemble frame = Part("Frame", 4);
		frame.transform.SetParent(chassis, false);
		Reparenter reparenter = frame.gameObject.AddComponent<Reparenter>();
		// In state 1 the reparenter keeps the nodes listed in attachedObjects (the board) under
		// the frame and hands the others (the screw) to the frame's own parent, the chassis.
		reparenter.state = 1;
		Transform board = Node(frame), screw = Node(frame);
		reparenter.attachedObjects = Objects(board);
		Disassemble plate = Part("Plate", 4);
		plate.rotationAngle = 45f;
		JigsawPlate jigsaw = plate.gameObject.AddComponent<JigsawPlate>();
		jigsaw.state = 1;
		jigsaw.roller = new GameObject("Roller");
		Disassemble seat = Part("Seat", 4);
		seat.rotationAngle = 30f;
		seat.rotationMandatory = true;
		seat.gameObject.AddComponent<BackRest>();
		Spring spring = Make<Spring>();
		spring.transform.localScale = V(1, 0.5f, 1);
		LinkedMaterial paint = Make<LinkedMaterial>();
		Renderer paintRenderer = Painted(paint, "Clean");
		paint.setMaterial = Mat("Burnt");
		cover.listeners = Objects(sticker, hose, frame, plate, seat, spring, paint);
		Host.RunFrames(1);

		// Destroy takes effect at the end of a frame, so one frame is run before the sticker is
		// checked. Unity's bool conversion makes a destroyed object read as false.
		TakeOff(cover);
		Host.RunFrames(1);
		Assert.False(sticker);
		Assert.Same(chassis, screw.parent);
		Assert.Same(frame.transform, board.parent);
		Assert.Same(plate.transform, jigsaw.roller.transform.parent);
		Assert.Equal(1f, plate.constrainDistance);
		// Both the plate's 45° and the seat's mandatory 30° rotation must be cleared to zero, and
		// the squashed spring returns to unit scale.
		Assert.Equal(0f, plate.rotationAngle + seat.rotationAngle);
		Assert.Equal(Vector3.one, spring.transform.localScale);
		Assert.StartsWith("Burnt", paintRenderer.materials[0].name);

		// Opening the clamp must not free the hose at once. Only after three frames are its joint
		// gone and the hose disassembled.
		hose.SendMessage("OnClampOpen");
		Assert.False(hose.GetDisassembled());
		Host.RunFrames(3);
		Assert.Null(hose.GetComponent<FixedJoint>());
		Assert.True(hose.GetDisassembled());
	}

	// Job 6: collisions and triggers; the tray's release is a named fault.
	[Fact]
	public void CrashBreaksPartsForcePushesAndTriggerFires() {
		LinkedCrash car = Make<LinkedCrash>();
		Collider carCollider = car.gameObject.AddComponent<BoxCollider>();
		car.gameObject.AddComponent<Rigidbody>();
		BoxCollider wall = Make<BoxCollider>();
		wall.transform.position = V(10, 0, 0);
		Disassemble bumper = Part("Bumper", 4), debris = Part("Debris", 4);
		bumper.gameObject.AddComponent<Rigidbody>();
		debris.gameObject.AddComponent<Rigidbody>();
		debris.gameObject.SetActive(false);
		bumper.gameObject.AddComponent<LinkedExplode>().listeners = Objects(debris);
		GameObject smoke = new GameObject("Smoke");
		smoke.SetActive(false);
		// The dummy sits on a child of a fresh node, and the head is put under the same node, so
		// the head is a sibling of the dummy that the crash must also take off.
		MannequinCrashTest dummy = Make<MannequinCrashTest>(Node());
		Disassemble head = Part("MannequinHead", 4);
		head.transform.SetParent(dummy.transform.parent, false);
		car.crashSound = Clip(1f);
		car.onCollisionWith = Objects(wall);
		car.disassembleThese = Objects(bumper);
		car.enableThese = new GameObject[] { smoke };
		car.listeners = Objects(dummy);
		LinkedForce cart = Make<LinkedForce>();
		Rigidbody cartBody = cart.gameObject.AddComponent<Rigidbody>();
		cartBody.useGravity = false;
		Collider cartCollider = cart.gameObject.AddComponent<BoxCollider>();
		cart.linkedForceDirection = V(0, 0, 50);
		cart.linkedConstantForceDirection = Vector3.forward;
		cart.disableOnCollisionWith = Objects(wall);
		LinkedTrigger gate = Make<LinkedTrigger>();
		Collider gateCollider = gate.gameObject.AddComponent<BoxCollider>();
		gate.onCollisionWith = Objects(cart);
		Collider entered = null;
		gate.triggerEnterAction.AddListener(c => entered = c);
		Host.RunFrames(1, 0.02f);

		// One collision with the listed wall must remove the bumper and, through LinkedExplode,
		// activate and release the debris. It must also take off the head, show the smoke and play
		// exactly one sound, the crash clip.
		Host.Collide(carCollider, wall, V(-10, 0, 0), V(9.5f, 0, 0));
		Assert.True(bumper.GetDisassembled() && head.GetDisassembled() && smoke.activeSelf);
		Assert.True(debris.gameObject.activeSelf && debris.GetDisassembled());
		Assert.Equal(1, Playing());

		// After one 0.02 s frame of movement the cart is moving at 1.04 along z. After the wall
		// trigger it must keep exactly that speed for ten frames, since its forces are switched
		// off and gravity is off.
		Send(cart, "OnLinkedMovement", 2f);
		Host.RunFrames(1, 0.02f);
		Assert.Equal(1.04f, cartBody.velocity.z, 3);
		Host.Trigger(wall, cartCollider, "Enter");
		Host.RunFrames(10, 0.02f);
		Assert.Equal(1.04f, cartBody.velocity.z, 3);
		// The gate lists the cart's GameObject, so the cart's collider entering it must be handed
		// to the triggerEnterAction listener.
		Host.Trigger(gateCollider, cartCollider, "Enter");
		Assert.Same(cartCollider, entered);
	}

	[Fact]
	public void DoorOpensStaysOpenWhileOccupiedClosesAndTellsListener() {
		AutomaticDoor door = Make<AutomaticDoor>(), inner = Make<AutomaticDoor>();
		Collider sensor = door.gameObject.AddComponent<BoxCollider>();
		door.doorAnimationX = inner.doorAnimationX = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		door.doorAnimationY = door.doorAnimationZ = inner.doorAnimationY = inner.doorAnimationZ = new AnimationCurve();
		door.doorCloseTimeout = 2f;
		// The inner door's 100 s timeout never runs out within the test. Its opening and closing
		// therefore have to come through the outer door's listener messages.
		inner.doorCloseTimeout = 100f;
		Transform left = Part("Left", 4).transform, right = Part("Right", 4).transform, innerRight = Part("InnerRight", 4).transform;
		door.doorL = left.gameObject;
		door.doorR = right.gameObject;
		inner.doorR = innerRight.gameObject;
		door.listeners = Objects(inner);
		Collider visitor = Make<BoxCollider>();
		Host.RunFrames(1, 0.1f);

		Host.Trigger(sensor, visitor, "Enter");
		Host.RunSeconds(0.5f, 0.1f);
		Assert.Equal(0f, innerRight.localPosition.x);
		// At 0.5 s the inner right door is still shut; by 2.6 s it stands fully open at x = 1, the
		// end of the 0→1 X curve.
		Host.RunSeconds(2.1f, 0.1f);
		Assert.Equal(1f, innerRight.localPosition.x);
		// A Stay report keeps the outer door open beyond its 2 s timeout. It has closed only once
		// a further 2.6 s pass, and the inner door follows 1.1 s later.
		Host.Trigger(sensor, visitor, "Stay");
		Host.RunSeconds(1.5f, 0.1f);
		Assert.Equal(1f, right.localPosition.x);
		Host.RunSeconds(2.6f, 0.1f);
		Assert.Equal(0f, right.localPosition.x);
		Host.RunSeconds(1.1f, 0.1f);
		Assert.Equal(0f, innerRight.localPosition.x);
	}

	[Fact]
	public void TiltedTrayDropsEveryPartItCarries() {
		ObjectParenter tray = Make<ObjectParenter>();
		Collider inside = tray.gameObject.AddComponent<BoxCollider>();
		Disassemble[] parts = { Part("A", 4), Part("B", 4), Part("C", 4) };
		Host.RunFrames(1);
		foreach (Disassemble part in parts)
			Host.Trigger(inside, part.GetComponent<Collider>(), "Enter");
		Assert.All(parts, p => Assert.Same(tray.transform, p.transform.parent));

		// Turning the tray upside down (180° about x) must unparent every part on it within one
		// frame.
		tray.transform.rotation = Quaternion.Euler(V(180, 0, 0));
		Host.RunFrames(1);
		Assert.All(parts, p => Assert.Null(p.transform.parent));
	}

	[Fact]
	public void TrayLetsGoOfAPartWhoseColliderIsOnAChild() {
		ObjectParenter tray = Make<ObjectParenter>();
		Collider inside = tray.gameObject.AddComponent<BoxCollider>();
		Disassemble cup = Part("Cup", 4);
		// The cup's trigger contact comes through a collider on its child handle, and the cup is
		// already taken off when the handle touches the tray.
		Collider handle = Make<BoxCollider>(cup);
		cup.gameObject.AddComponent<Rigidbody>();
		Host.RunFrames(1);
		TakeOff(cup);
		Host.Trigger(inside, handle, "Stay");
		Assert.Same(tray.transform, cup.transform.parent);

		// Exit by the child collider must release the cup itself, not only the handle.
		Host.Trigger(inside, handle, "Exit");
		Assert.Null(cup.transform.parent);
	}

	// Job 7: timers and clocks; the hundredths are a named fault.
	static Clock Countdown(string keys) {
		// Keypad keys are sent one character at a time, as separate OnKeypadCombination messages,
		// and the clock displays minutes, seconds and hundredths.
		Clock clock = Make<Clock>();
		clock.format = "mm:ss.ff";
		clock.clockMode = Clock.ClockMode.Countdown;
		clock.textMesh = Make<TextMesh>(clock);
		foreach (char key in keys)
			clock.SendMessage("OnKeypadCombination", key.ToString());
		return clock;
	}

	[Fact]
	public void KeypadCountdownRunsPausesAndStartsTimerAtZero() {
		Clock wall = Make<Clock>();
		wall.format = "yyyy";
		wall.textMesh = Make<TextMesh>(wall);
		LinkedTimer fuse = Make<LinkedTimer>();
		fuse.autoStart = fuse.repeat = false;
		fuse.timerDuration = 0.5f;
		int fired = 0;
		fuse.timerAction.AddListener(() => fired++);
		// "7000250" must leave 2.50 s on the clock. When the countdown completes, the clock sends
		// StartTimer to the fuse, a one-shot 0.5 s timer that does not start itself.
		Clock clock = Countdown("7000250");
		clock.countdownCompleteMessage = "StartTimer";
		clock.listeners = Objects(fuse);
		Host.RunFrames(1, 0.1f);
		// The wall clock in "yyyy" format must show the current year on its first frame.
		Assert.Equal(System.DateTime.Now.ToString("yyyy"), wall.textMesh.text);
		Assert.Equal("00:02.50", clock.textMesh.text);

		// The detonator starts the countdown: ten 0.1 s frames take it from 2.50 to 1.50. A touch
		// off pauses it, and ten more frames leave 1.50 unchanged.
		clock.SendMessage("OnRemoteDetonator", true);
		Host.RunFrames(10, 0.1f);
		Assert.Equal("00:01.50", clock.textMesh.text);
		clock.SendMessage("OnLinkedTouch", false);
		Host.RunFrames(10, 0.1f);
		Assert.Equal("00:01.50", clock.textMesh.text);
		clock.SendMessage("OnLinkedTouch", true);
		// Resuming for 1.6 s, more than the 1.5 s left, must stop the display at zero rather than
		// going negative.
		Host.RunFrames(16, 0.1f);
		Assert.Equal("00:00.00", clock.textMesh.text);
		Assert.Equal(0, fired);
		// The fuse fires exactly once in the following 2.5 s, since repeat is off.
		Host.RunSeconds(2.5f, 0.1f);
		Assert.Equal(1, fired);
	}

	[Fact]
	public void CountdownNeverShowsAHundredHundredths() {
		// Ten seconds less 0.004 s is 9.996 s. The hundredths must read 99 and not roll to 100,
		// giving "00:09.99".
		Clock clock = Countdown("001000");
		clock.SendMessage("OnLinkedTouch", true);
		Host.RunFrames(1, 0.004f);
		Assert.Equal("00:09.99", clock.textMesh.text);
	}

	[Fact]
	public void TimersRepeatDemoRestartsAndRunOutThingsGo() {
		// The metronome fires first at 1 s and then every 0.5 s: one tick by 1.3 s, two by 1.8 s,
		// and none more after StopTimer.
		LinkedTimer metronome = Make<LinkedTimer>();
		metronome.timerDuration = 1f;
		metronome.repeatDuration = 0.5f;
		int ticks = 0;
		metronome.timerAction.AddListener(() => ticks++);
		ExplosionDemoReactivator demo = Make<ExplosionDemoReactivator>();
		demo.TimeDelayToReactivate = 2f;
		ParticleLinked blast = Make<ParticleLinked>(demo);
		ParticleSystem blastSystem = Make<ParticleSystem>(blast);
		blast.emitterOnDelay = 2.5f;
		AudioSource bang = Make<AudioSource>(blast);
		bang.clip = Clip(1f);
		Disassemble shard = Part("Shard", 4);
		// The shard is removed 1.5 s after it comes off, so it exists at 1.3 s and is gone by 1.8
		// s.
		shard.gameObject.AddComponent<SelfDestruct>().selfDestructTime = 1.5f;
		ParticleSystem puff = Make<ParticleSystem>();
		puff.gameObject.AddComponent<AutoDestructParticleSystem>();
		// The single non-looping 1 s burst of the puff must outlive 1.8 s but be destroyed by 2.8
		// s.
		puff.startLifetime = 1f;
		ParticleSystem.MainModule main = puff.main;
		main.duration = 1f;
		main.loop = false;
		Host.RunFrames(1, 0.1f);
		Part("Case", 8);
		GameManager.GetInstance().OnLoadLevel(1);
		Send(blast, "OnLinkedTouch", true);
		puff.Play();
		TakeOff(shard);

		Host.RunSeconds(1.3f, 0.1f);
		Assert.Equal(1, ticks);
		Assert.True(shard);
		Assert.False(bang.isPlaying);
		Host.RunSeconds(0.5f, 0.1f);
		Assert.Equal(2, ticks);
		Assert.False(shard);
		Assert.True(puff);
		// By 2.8 s the blast is still on and its bang plays, yet its particle system is not
		// playing, though 2.5 s have passed since the touch.
		metronome.StopTimer();
		Host.RunSeconds(1f, 0.1f);
		Assert.Equal(2, ticks);
		Assert.True(blast.on);
		Assert.False(blastSystem.isPlaying || puff);
		Assert.True(bang.isPlaying);
	}

	// Job 8: followers and movers.
	[Fact]
	public void MoversAndFollowersPlaceObjectsGravityRestored() {
		ObjectMover lift = Make<ObjectMover>();
		lift.gameObject.AddComponent<BoxCollider>().size = V(4, 2, 4);
		Transform crate = Node();
		crate.position = V(1, 0.5f, 0);
		lift.gameObjects = Objects(crate);
		ObjectFollower hand = Make<ObjectFollower>();
		hand.transform.SetPositionAndRotation(V(0, 2, 0), Quaternion.Euler(V(0, 90, 0)));
		Transform held = Node();
		hand.gameObject = held.gameObject;
		ObjectTeleporter pad = Make<ObjectTeleporter>();
		pad.transform.position = V(3, 0, 3);
		Transform player = Node();
		pad.targetObject = player.gameObject;
		SinMovement buoy = Make<SinMovement>();
		buoy.transform.position = Vector3.forward;
		buoy.speed = 5f * Mathf.PI;
		buoy.magnitude = 2f;
		Transform car = Node();
		car.position = V(2, 0, 3);
		Shadow shadow = Make<Shadow>(car);
		Transform eye = Node();
		LensFlareMover sun = Make<LensFlareMover>();
		sun.transform.position = V(0, 10, 10);
		sun.moveCamera = eye.gameObject;
		Vector3 earth = Physics.gravity;
		Gravity moon = Make<Gravity>();
		moon.gravity = V(0, -1.6f, 0);
		// After the first frame the teleporter has moved the player onto the pad, and the moon's
		// gravity has replaced Physics.gravity.
		Host.RunFrames(1, 0.02f);
		Assert.Equal(V(3, 0, 3), player.position);
		Assert.Equal(moon.gravity, Physics.gravity);

		// Raising the lift by 1 must carry the crate inside its 4×2×4 box from y 0.5 to 1.5, while
		// the held node stays at the hand's position.
		lift.transform.position = Vector3.up;
		eye.position = Vector3.one;
		Host.RunFrames(4, 0.02f);
		Assert.Equal(V(1, 1.5f, 0), crate.position);
		Assert.Equal(V(0, 2, 0), held.position);
		// Five 0.02 s frames since clocks started at zero are 0.1 s; 5π × 0.1 = π/2 and sin(π/2) =
		// 1, so the buoy sits at 1 + 2 × 1 = 3 along z.
		Assert.Equal(3f, buoy.transform.position.z, 2);
		Assert.Equal(V(2, 8.246965f, 3), shadow.transform.position);
		// The flare keeps its offset from the camera node, so moving the eye by (1,1,1) takes it
		// from (0,10,10) to (1,11,11).
		Assert.Equal(V(1, 11, 11), sun.transform.position);
		// Destroying the gravity component must restore the gravity that held before it was added.
		Object.Destroy(moon);
		Host.RunFrames(1, 0.02f);
		Assert.Equal(earth, Physics.gravity);
	}

	[Fact]
	public void TurnedLiftHoldsItsCrateWhereItStands() {
		ObjectMover lift = Make<ObjectMover>();
		lift.gameObject.AddComponent<BoxCollider>().size = V(4, 2, 4);
		// The lift is turned 90° about y and cannot move. Its crate must stay where it stood
		// within 1e-4 and not swing with the lift's rotation.
		lift.transform.rotation = Quaternion.Euler(V(0, 90, 0));
		lift.allowMovement = false;
		Transform crate = Node();
		crate.position = V(1, 0.5f, 0);
		lift.gameObjects = Objects(crate);
		Host.RunFrames(2);
		Assert.Equal(0f, Vector3.Distance(V(1, 0.5f, 0), crate.position), 4);
	}

	// Job 9: underwater.
	[Fact]
	public void UnderwaterFogAndSoundButNotInsideTheSub() {
		Color dryAmbient = RenderSettings.ambientLight, dryFog = RenderSettings.fogColor;
		WaterFog diver = Make<WaterFog>();
		diver.fogColor = diver.ambientLight = Color.blue;
		AudioSource gurgle = diver.gameObject.AddComponent<AudioSource>();
		gurgle.clip = Clip(1f);
		gurgle.loop = true;
		BoxCollider pool = Make<BoxCollider>(), sub = Make<BoxCollider>();
		pool.size = sub.size = V(4, 4, 4);
		pool.transform.position = V(20, 5, 0);
		sub.transform.position = V(0, -10, 0);
		GameObject surface = new GameObject("Surface");
		diver.waterColliders = new Collider[] { pool };
		diver.subColliders = new Collider[] { sub };
		diver.waters = new GameObject[] { surface };
		Transform eye = diver.transform;
		// At (0,-2,0) the eye is outside both the pool's and the sub's bounds, yet fog and sound
		// must be on there.
		eye.position = V(0, 5, 0);
		Host.RunFrames(1);
		eye.position = V(0, -2, 0);
		Host.RunFrames(1);
		Assert.True(RenderSettings.fog && gurgle.isPlaying);
		Assert.Equal(Color.blue, RenderSettings.fogColor);
		// Inside the sub the surface object is hidden, the gurgle stops and the dry ambient light
		// returns, although the diver is still below.
		eye.position = V(0, -10, 0);
		Host.RunFrames(1);
		Assert.True(diver.GetInSub());
		Assert.False(surface.activeSelf || gurgle.isPlaying);
		Assert.Equal(dryAmbient, RenderSettings.ambientLight);
		// Inside the pool's collider the underwater state returns with the surface shown. Back at
		// (0,5,0) both the fog colour and the ambient light must return to their dry values.
		eye.position = V(20, 5, 0);
		Host.RunFrames(1);
		Assert.True(surface.activeSelf && gurgle.isPlaying);
		Assert.Equal(Color.blue, RenderSettings.fogColor);
		eye.position = V(0, 5, 0);
		Host.RunFrames(1);
		Assert.Equal(dryFog, RenderSettings.fogColor);
		Assert.Equal(dryAmbient, RenderSettings.ambientLight);
	}

	[Fact]
	public void ZoneWithoutTheCameraLeavesTheFilterOfTheZoneWithIt() {
		// Both zones point at the same camera node, but only the zone at the origin contains it.
		// After three frames the camera carries an 800 Hz low-pass filter.
		AudioZone inside = Make<AudioZone>(), outside = Make<AudioZone>();
		Transform eye = Node();
		foreach (AudioZone zone in new[] { inside, outside }) {
			zone.gameObject.AddComponent<BoxCollider>();
			zone.gameObject.AddComponent<AudioLowPassFilter>().cutoffFrequency = 800f;
			zone.cameraObj = eye.gameObject;
		}
		outside.transform.position = V(10, 0, 0);
		Host.RunFrames(3);
		AudioLowPassFilter lpf = eye.GetComponent<AudioLowPassFilter>();
		Assert.Equal(800f, lpf.cutoffFrequency);
		// Removing the zone that does not hold the camera must leave the camera's filter in place,
		// as the same instance.
		Object.Destroy(outside.gameObject);
		Host.RunFrames(2);
		Assert.Same(lpf, eye.GetComponent<AudioLowPassFilter>());
	}

	[Fact]
	public void ZoneMufflesCausticsPulseBubblesLiveWhileRising() {
		Disassemble hull = Part("Hull", 8);
		// The cabin zone lies under the hull part, so taking off the hull must remove the camera's
		// filter, even with the camera still inside.
		AudioZone cabin = Make<AudioZone>(hull);
		cabin.gameObject.AddComponent<BoxCollider>().size = V(4, 4, 4);
		cabin.gameObject.AddComponent<AudioLowPassFilter>().cutoffFrequency = 800f;
		Transform eye = Node();
		cabin.cameraObj = eye.gameObject;
		Projector projector = Make<Projector>();
		projector.material = Mat("Caustics");
		CausticsAnimator caustics = projector.gameObject.AddComponent<CausticsAnimator>();
		caustics.scaleSpeed = new Vector2(0.5f, 1f);
		caustics.minXScale = 1f;
		caustics.maxXScale = 2f;
		caustics.minYScale = 3f;
		caustics.maxYScale = 4f;
		ParticleSystem bubbles = Make<ParticleSystem>();
		bubbles.gameObject.AddComponent<Bubbles>();
		bubbles.transform.position = V(0, -4.905f, 0);
		bubbles.Play();
		Host.RunFrames(1, 0.1f);
		Assert.Equal(800f, eye.GetComponent<AudioLowPassFilter>().cutoffFrequency);
		// The caustics scale must stay within its bounds: x between 1 and 2, y between 3 and 4.
		// The asserted values sit at those ends.
		Assert.Equal(new Vector2(2, 4), projector.material.mainTextureScale);
		Assert.Equal(1f, bubbles.startLifetime, 3);

		// Leaving the cabin drops the filter and returning adds one again. Bubbles raised to y = 1
		// must get a start lifetime of 0.
		eye.position = V(10, 0, 0);
		bubbles.transform.position = Vector3.up;
		Host.RunSeconds(0.5f, 0.1f);
		Assert.Null(eye.GetComponent<AudioLowPassFilter>());
		Assert.Equal(new Vector2(1, 4), projector.material.mainTextureScale);
		Assert.Equal(0f, bubbles.startLifetime);
		eye.position = Vector3.zero;
		Host.RunSeconds(0.5f, 0.1f);
		Assert.NotNull(eye.GetComponent<AudioLowPassFilter>());
		Assert.Equal(new Vector2(2, 3), projector.material.mainTextureScale);
		TakeOff(hull);
		Host.RunFrames(1, 0.1f);
		Assert.Null(eye.GetComponent<AudioLowPassFilter>());
	}
}
