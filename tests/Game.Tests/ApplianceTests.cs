/*
 * Builds each appliance out of bare GameObjects and checks its behaviour by sending the same named
 * messages that its parts, buttons and MessageFilters send. Each test sets up its scene inside a
 * Host.Suspend scope and then advances time with Host.RunFrames or Host.RunSeconds. It then checks
 * text, transforms, particle systems, audio sources and materials. The static helpers build the
 * shared setups: a microwave, bread, espresso buttons, a sink, a toilet and a turning part. Drag
 * and Sounding are the probes for input and sound. Printed collects console output, and the tests
 * check it for achievement lines.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The appliances (issue 9): each built as a scene holds it, driven by the messages its parts,
/// buttons and MessageFilters send by name.
/// </summary>
public class ApplianceTests : GameTest {
	/// <summary>
	/// Every helper names its GameObject, because Sounding and GameObject.Find look objects up by
	/// name.
	/// </summary>
	static T Make<T>(string name) where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	static T Child<T>(Component parent, string name) where T : Component {
		T c = Make<T>(name);
		// Parenting through the transform lets GetComponentInChildren and child lookups on the
		// parent find this component.
		c.transform.parent = parent.transform;
		return c;
	}

	/// <summary>A renderer with a shared material, as the scene gives a part.</summary>
	static Renderer Paint(Component c) {
		// The material is set as sharedMaterial, and the tests later read renderer.material to
		// check the tint and the _Blend value.
		Renderer r = c.gameObject.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Standard"));
		return r;
	}

	static Texture Face(Component button) {
		// The tests compare this texture by reference with the button's onButtons or offButtons
		// field to tell which face it shows.
		return button.GetComponent<Renderer>().materials[0].mainTexture;
	}

	/// <summary>A drag from a point beside the pivot, as MouseOrbit drives a selected part.</summary>
	static void Drag(Disassemble part, Vector3 by) {
		// The drag runs in the order the part expects: selection first, then start, two moves and
		// stop.
		part.SendMessage("OnSelected");
		// The grab point sits 0.1 from the pivot on each axis. The first DoDrag at that same point
		// moves nothing, and the second moves the part by the given offset.
		Vector3 grab = part.transform.position + new Vector3(0.1f, 0.1f, 0.1f);
		part.StartDrag(grab);
		part.DoDrag(grab);
		part.DoDrag(grab + by);
		part.StopDrag();
	}

	static bool Sounding(string name) {
		// Matches by GameObject name across every AudioSource in the scene. Names such as "Pump
		// sound" or "Tap sound" come from the components, not from these tests.
		return Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.name == name && a.isPlaying);
	}

	/// <summary>A microwave as the scene holds it: its beeper, LCD, turntable motor and lamp.</summary>
	static Microwave BuildMicrowave(out Motor turntable, out Light lamp) {
		Microwave microwave = Make<Microwave>("Microwave");
		AudioSource beeper = microwave.gameObject.AddComponent<AudioSource>();
		// The beeper must not play on start, or the beep counter would count an extra rising edge.
		beeper.playOnAwake = false;
		beeper.clip = Clip(0.2f);
		microwave.beepShort = Clip(0.1f);
		microwave.lcdDisplay = Make<TextMesh>("LCD");
		turntable = Make<Motor>("Turntable");
		LED light = Make<LED>("Light");
		// The lamp is a disabled child of the LED, so the test can see the microwave's start and
		// end messages switch it.
		lamp = Child<Light>(light, "Lamp");
		lamp.enabled = false;
		// The turntable and the LED both receive the microwave's running messages, which is how
		// the tests see its on and off state.
		microwave.microwaveListeners = new GameObject[] { turntable.gameObject, light.gameObject };
		return microwave;
	}

	/// <summary>Bread in a slot: browns while its toaster or microwave has it on.</summary>
	static ToasterBread BuildBread(out Renderer crust, out ParticleSystem smoke) {
		Collider slot = Make<BoxCollider>("Slot");
		ToasterBread bread = Make<ToasterBread>("Bread");
		bread.gameObject.AddComponent<BoxCollider>();
		crust = Paint(bread);
		// The slot collider is the bread's toaster, which the test places in nothing else. The
		// microwave test hands the bread over through OnFoodEnter instead.
		bread.toasterCollider = slot.gameObject;
		// With the multiplier at 1, _Blend rises at about 1 per second while heating: 0.5 s of
		// microwave gives 0.4 to 0.6, and 0.6 s of toasting gives 0.5 to 0.7.
		bread.blendMultiplier = bread.blackDivisor = 1f;
		bread.onTint = Color.black;
		bread.breadSmoke = Make<ParticleLinked>("Smoke");
		smoke = Child<ParticleSystem>(bread.breadSmoke, "Puff");
		return bread;
	}

	[Fact]
	public void MicrowaveKeypadSetsTimeStartNeedsTheDoorShutAndTheEndBeepsFiveTimes() {
		Motor turntable; Light lamp; Microwave microwave;
		using (Host.Suspend()) {
			microwave = BuildMicrowave(out turntable, out lamp);
		}
		// The clock's colon blinks off for half of each second; the timer never shows a space.
		Host.RunSeconds(2.7f);
		// Unlike the timer display, the clock format has a space between the digit pairs.
		Assert.Matches(@"^\d\d \d\d$", microwave.lcdDisplay.text);
		// One minute plus ten seconds reads 01:10.
		microwave.SendMessage("On1MinButton");
		microwave.SendMessage("On10SecButton");
		Assert.Equal("01:10", microwave.lcdDisplay.text);

		// With the door open at 80 degrees, start is refused and the turntable stays off.
		microwave.SendMessage("OnMicrowaveDoor", 80f);
		microwave.SendMessage("OnStartButton");
		Assert.False(turntable.on);
		// Casting the zero to object binds the call to the SendMessage overload that passes a
		// value, so the handler receives 0 as its argument.
		microwave.SendMessage("OnMicrowaveDoor", (object)0f);
		microwave.SendMessage("OnStartButton");
		Assert.True(turntable.on);
		Assert.True(lamp.enabled);

		AudioSource beeper = microwave.GetComponent<AudioSource>();
		int beeps = 0;
		bool was = false;
		// Counts only the frames where the beeper goes from silent to playing, so a beep held over
		// several frames counts once.
		for (int i = 0; i < 75 * 60; i++) {
			Host.RunFrames(1);
			if (beeper.isPlaying && !was)
				beeps++;
			was = beeper.isPlaying;
		}
		// The end of the 70-second run gives five rising edges, then the turntable and lamp stop
		// and the display rests at 00:00.
		Assert.Equal(5, beeps);
		Assert.False(turntable.on);
		Assert.False(lamp.enabled);
		Assert.Equal("00:00", microwave.lcdDisplay.text);
		// The clock button switches the display back to the clock format within one frame.
		microwave.SendMessage("OnClockButton");
		Host.RunFrames(1);
		Assert.Matches(@"^\d\d \d\d$", microwave.lcdDisplay.text);
	}

	[Fact]
	public void MicrowaveHeatsFoodDoorAndStopPauseStopAgainClearsAndTakingItApartBlanksIt() {
		Motor turntable; Light lamp; Microwave microwave; ToasterBread food; Renderer crust; ParticleSystem smoke;
		using (Host.Suspend()) {
			microwave = BuildMicrowave(out turntable, out lamp);
			food = BuildBread(out crust, out smoke);
		}
		Host.RunFrames(1);
		microwave.SendMessage("On1MinButton");
		// The food is handed over as its collider, the same argument a trigger event gives.
		microwave.SendMessage("OnFoodEnter", food.GetComponent<Collider>());
		microwave.SendMessage("OnStartButton");
		Host.RunSeconds(0.5f);
		float heat = crust.material.GetFloat("_Blend");
		Assert.InRange(heat, 0.4f, 0.6f);

		// Opening the door mid-run stops the turntable and freezes both the heat and the
		// countdown.
		microwave.SendMessage("OnMicrowaveDoor", 90f);
		Assert.False(turntable.on);
		Host.RunSeconds(2.5f);
		Assert.Equal(heat, crust.material.GetFloat("_Blend"));
		// Only 0.5 s of heating has run, so the display shows 00:59 even after 2.5 s with the door
		// open.
		Assert.Equal("00:59", microwave.lcdDisplay.text);

		microwave.SendMessage("OnMicrowaveDoor", (object)0f);
		microwave.SendMessage("OnStartButton");
		Assert.True(turntable.on);
		// The first stop pauses and keeps 00:59 over a second. The second stop clears the time to
		// 00:00.
		microwave.SendMessage("OnStopButton");
		Assert.False(turntable.on);
		Host.RunSeconds(1f);
		Assert.Equal("00:59", microwave.lcdDisplay.text);
		microwave.SendMessage("OnStopButton");
		Host.RunFrames(1);
		Assert.Equal("00:00", microwave.lcdDisplay.text);

		// Once the microwave is disassembled, the keypad and start do nothing, and the display
		// stays blank.
		microwave.SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled);
		microwave.SendMessage("On10MinButton");
		microwave.SendMessage("OnStartButton");
		Host.RunSeconds(1f);
		Assert.Equal("", microwave.lcdDisplay.text);
		Assert.False(turntable.on);
	}

	[Fact]
	public void ToasterLeverToastsForTheDialTimeThenPopsBack() {
		Toaster toaster; ButtonSlideSwitch logic; ToasterElement element; Light glow; ToasterBread bread; Renderer crust; ParticleSystem smoke;
		using (Host.Suspend()) {
			toaster = Make<Toaster>("Toaster");
			element = Make<ToasterElement>("Element");
			// The 2-second offTimer and the 0.5-second transition come into the timing checks
			// below. The element reaches full glow within the transition.
			toaster.offTimer = 2f;
			toaster.transitionTime = element.transitionTime = 0.5f;
			toaster.slideSwitch = Make<Disassemble>("Lever");
			// The lever rests at y = 1. The drag moves it to 0.5, and the pop-back must return it
			// to 1.
			toaster.slideSwitch.transform.localPosition = new Vector3(0f, 1f, 0f);
			toaster.slideSpring = Make<Disassemble>("Spring");
			toaster.slideRod = Make<Disassemble>("Rod");
			logic = Make<ButtonSlideSwitch>("Lever logic");
			// The lever logic turns on at a linked movement of 0.8 or more and off at 0.2. A
			// movement of 1 turns it on.
			logic.onDistance = 0.8f;
			logic.offDistance = 0.2f;
			toaster.buttonLogic = logic.gameObject;
			Paint(element);
			element.onTint = Color.red;
			element.lightIntensity = 2f;
			glow = Child<Light>(element, "Glow");
			bread = BuildBread(out crust, out smoke);
			// The lever logic forwards its touch messages to the toaster, the element and the
			// bread, so all three start together.
			logic.touchListeners = new GameObject[] { toaster.gameObject, element.gameObject, bread.gameObject };
		}
		Host.RunFrames(1);
		// The dial angle of 150 sets the toasting time. With it, the lever is still down at 3.6 s
		// and up by 4.6 s.
		toaster.SendMessage("OnLinkedRotation", 150f);
		toaster.SendMessage("OnDragStart");
		toaster.slideSwitch.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		logic.SendMessage("OnLinkedMovement", 1f);
		toaster.SendMessage("OnDragStop");

		Host.RunSeconds(0.6f);
		// After 0.6 s the 0.5-second transition is over, so the glow is at its full 2.
		Assert.InRange(glow.intensity, 1.9f, 2f);
		Assert.InRange(crust.material.GetFloat("_Blend"), 0.5f, 0.7f);
		Assert.False(smoke.isPlaying);
		// Between 0.6 s and 1.6 s the bread starts to smoke, darkens from white, and the TOAST
		// achievement is printed.
		string printed = Printed(() => Host.RunSeconds(1f));
		Assert.Contains("Achievement unlocked: TOAST", printed);
		Assert.True(smoke.isPlaying);
		Assert.NotEqual(Color.white, crust.material.color);

		Host.RunSeconds(2f);
		Assert.True(logic.isOn);
		Host.RunSeconds(1f);
		Assert.False(logic.isOn);
		// After popping back, the lever is again at y = 1, the glow has faded to about 0 and the
		// smoke has stopped.
		Assert.Equal(1f, toaster.slideSwitch.transform.localPosition.y, 4);
		Assert.InRange(glow.intensity, 0f, 0.1f);
		Assert.False(smoke.isPlaying);
	}

	[Fact]
	public void BlenderKnobPastThirtyDegreesSpinsAtTheAngleSpeedAndCoastsDownWhenTurnedBack() {
		Blender blender;
		using (Host.Suspend()) {
			blender = Make<Blender>("Blender");
			// The blender spins about the up axis, so its yaw is the angle checked below.
			blender.linkedRotationDirection = Vector3.up;
			blender.onSoundClip = Clip(0.1f);
			blender.motorSoundClip = Clip(1f);
			blender.gameObject.AddComponent<Disassemble>();
		}
		Host.RunFrames(1);
		// The motor sound source is created by the blender itself by its first frame and is found
		// by its name.
		AudioSource motor = GameObject.Find("Blender sound").GetComponent<AudioSource>();
		blender.SendMessage("OnLinkedRotation", 25f);
		// 25 degrees is below the 30-degree threshold, so six frames leave the blender unturned.
		Host.RunFrames(6);
		Assert.Equal(0f, blender.transform.eulerAngles.y);

		blender.SendMessage("OnLinkedRotation", 60f);
		Host.RunFrames(6);
		// At 60 degrees, six frames turn it to 42.5 degrees of yaw, and within 0.2 s the motor
		// sound plays.
		Assert.Equal(42.5f, blender.transform.eulerAngles.y, 2);
		Host.RunSeconds(0.2f);
		Assert.True(motor.isPlaying);

		// Turned back to 10, the blender keeps coasting through the next 2 s. By 4.1 s it has
		// stopped and stays still, and its sound has ended.
		blender.SendMessage("OnLinkedRotation", 10f);
		float y = blender.transform.eulerAngles.y;
		Host.RunSeconds(2f);
		Assert.NotEqual(y, blender.transform.eulerAngles.y);
		Host.RunSeconds(2.1f);
		y = blender.transform.eulerAngles.y;
		Host.RunFrames(6);
		Assert.Equal(y, blender.transform.eulerAngles.y);
		Assert.False(motor.isPlaying);
	}

	/// <summary>An espresso machine button: its renderer and textures, sounds and the portafilter it pours on.</summary>
	static T BuildButton<T>(string name, Disassemble portafilter) where T : MonoBehaviour {
		T button = Make<T>(name);
		Paint(button);
		// EspressoShot and WaterShot share these field names, so one reflective builder serves
		// both.
		foreach (string field in new[] { "onSoundClip", "pumpSoundClip", "offSoundClip" })
			typeof(T).GetField(field).SetValue(button, Clip(0.1f));
		foreach (string field in new[] { "onButtons", "offButtons" })
			typeof(T).GetField(field).SetValue(button, new Texture2D(4, 4, TextureFormat.RGB24, false));
		typeof(T).GetField("portafilterTargets").SetValue(button, new Disassemble[] { portafilter });
		// With a 3-second extraction, the pour runs past 3.0 s and has stopped by 3.4 s.
		typeof(T).GetField("extractionTime").SetValue(button, 3f);
		return button;
	}

	[Fact]
	public void EspressoButtonPumpsForItsExtractionTimeBlinkingAndLocksTheOtherButtons() {
		EspressoShot shot; WaterShot water; ParticleSystem coffee;
		using (Host.Suspend()) {
			Disassemble portafilter = Make<Disassemble>("Portafilter");
			coffee = Child<ParticleSystem>(portafilter, "Coffee");
			shot = BuildButton<EspressoShot>("Espresso button", portafilter);
			water = BuildButton<WaterShot>("Water button", portafilter);
			// Each button lists the other, so a running shot locks the other button and shows it
			// with its off face.
			shot.otherButtons = new GameObject[] { water.gameObject };
			water.otherButtons = new GameObject[] { shot.gameObject };
		}
		Host.RunFrames(1);
		shot.SendMessage("OnTouch");
		// Touching starts the pour into the portafilter's child particle system at once.
		Assert.True(coffee.isPlaying);
		Assert.Same(water.offButtons, Face(water));
		water.SendMessage("OnTouch");
		// A touch on the locked water button is ignored and leaves its off face showing.
		Assert.Same(water.offButtons, Face(water));

		// While pumping, the shot's own face blinks: off at 0.3 s, on again at 0.8 s.
		Host.RunSeconds(0.3f);
		Assert.Same(shot.offButtons, Face(shot));
		Host.RunSeconds(0.5f);
		Assert.Same(shot.onButtons, Face(shot));
		Assert.True(Sounding("Pump sound"));
		Host.RunSeconds(2.2f);
		Assert.True(coffee.isPlaying);
		Host.RunSeconds(0.4f);
		Assert.False(coffee.isPlaying);
		Assert.False(Sounding("Pump sound"));
		// When the shot ends, the water button is unlocked. Touching it then locks the espresso
		// button in turn.
		Assert.Same(water.onButtons, Face(water));
		water.SendMessage("OnTouch");
		Assert.Same(shot.offButtons, Face(shot));
	}

	[Fact]
	public void EspressoAndWaterPumpsStopWithTheShotWhenNoOffSoundIsSet() {
		EspressoShot shot; WaterShot water;
		using (Host.Suspend()) {
			Disassemble portafilter = Make<Disassemble>("Portafilter");
			shot = BuildButton<EspressoShot>("Espresso button", portafilter);
			water = BuildButton<WaterShot>("Water button", portafilter);
			// Without off clips and without otherButtons, both buttons run at once. The pump sound
			// must still stop when the 3-second shots end, by 4 s.
			shot.offSoundClip = water.offSoundClip = null;
		}
		Host.RunFrames(1);
		shot.SendMessage("OnTouch");
		water.SendMessage("OnTouch");
		Host.RunSeconds(1f);
		Assert.True(Sounding("Pump sound"));
		Host.RunSeconds(3f);
		Assert.False(Sounding("Pump sound"));
	}

	[Fact]
	public void HotWaterTapFlowsWhileThePumpRunsAndItsKnobIsOpenUntilTheMachineIsTakenApart() {
		WaterShot water; ParticleSystem stream; Disassemble boiler;
		using (Host.Suspend()) {
			Disassemble outlet = Make<Disassemble>("Hot water outlet");
			stream = Child<ParticleSystem>(outlet, "Water");
			water = BuildButton<WaterShot>("Water button", outlet);
			boiler = Make<Disassemble>("Boiler");
			// The boiler notifies the water button when taken off, and is listed as a part the
			// water button needs.
			boiler.listeners = new GameObject[] { water.gameObject };
			water.prereqEspressos = new Disassemble[] { boiler };
		}
		Host.RunFrames(1);
		// Opening the knob before the pump runs gives no flow. The stream needs both the touch and
		// an open knob.
		water.SendMessage("OnLinkedRotation", 30f);
		Assert.False(stream.isPlaying);
		water.SendMessage("OnTouch");
		water.SendMessage("OnLinkedRotation", 30f);
		Assert.True(stream.isPlaying);
		// A knob at 2 degrees counts as closed and stops the stream.
		water.SendMessage("OnLinkedRotation", 2f);
		Assert.False(stream.isPlaying);
		water.SendMessage("OnLinkedRotation", 30f);
		Host.RunSeconds(0.5f);
		Assert.True(Sounding("Pump sound"));

		// Taking off the boiler stops the stream, greys the button and makes later touches and
		// knob turns do nothing.
		TakeOff(boiler);
		Assert.False(stream.isPlaying);
		Assert.Same(water.offButtons, Face(water));
		water.SendMessage("OnTouch");
		water.SendMessage("OnLinkedRotation", 40f);
		Host.RunSeconds(1f);
		Assert.False(stream.isPlaying);
	}

	[Fact]
	public void HotWaterFlowsAsThePumpStartsWithItsKnobAlreadyOpen() {
		WaterShot water; ParticleSystem stream;
		using (Host.Suspend()) {
			Disassemble outlet = Make<Disassemble>("Hot water outlet");
			stream = Child<ParticleSystem>(outlet, "Water");
			water = BuildButton<WaterShot>("Water button", outlet);
		}
		Host.RunFrames(1);
		// The knob is already open when the touch starts the pump, so water flows at once. It ends
		// with the 3-second pump and flows again on the next touch.
		water.SendMessage("OnLinkedRotation", 30f);
		water.SendMessage("OnTouch");
		Assert.True(stream.isPlaying);
		Host.RunSeconds(3.5f);
		Assert.False(stream.isPlaying);
		water.SendMessage("OnTouch");
		Assert.True(stream.isPlaying);
	}

	/// <summary>A part that must be turned 60 degrees to come off, with its script T.</summary>
	static Disassemble Turning<T>(string name) where T : Component {
		Disassemble part = Make<Disassemble>(name);
		part.gameObject.AddComponent<T>();
		part.gameObject.AddComponent<TouchAnim>();
		part.rotationDirection = Vector3.up;
		// The part must be turned before it can come off, with 60 degrees as its rotation angle.
		part.rotationAngle = 60f;
		part.rotationMandatory = true;
		return part;
	}

	[Fact]
	public void PortafilterTurnedAndSteamWandLinkedSlideOffDownwards() {
		Disassemble portafilter, wand, panel;
		using (Host.Suspend()) {
			portafilter = Turning<PortaFilter>("Portafilter");
			wand = Turning<SteamWand>("Steam wand");
			panel = Make<Disassemble>("Panel");
			// The panel notifies the wand, and the wand only slides off after the panel is gone.
			panel.listeners = new GameObject[] { wand.gameObject };
		}
		Host.RunFrames(1);
		// At 30 degrees the downward drag leaves the portafilter on. At 50 the same drag takes it
		// off.
		portafilter.SendMessage("OnLinkedRotation", 30f);
		Drag(portafilter, 0.4f * Vector3.down);
		Assert.False(portafilter.GetDisassembled());
		portafilter.SendMessage("OnLinkedRotation", 50f);
		Drag(portafilter, 0.4f * Vector3.down);
		Assert.True(portafilter.GetDisassembled());

		Drag(wand, 0.4f * Vector3.down);
		Assert.False(wand.GetDisassembled());
		TakeOff(panel);
		Drag(wand, 0.4f * Vector3.down);
		Assert.True(wand.GetDisassembled());
	}

	/// <summary>A sink with its tap: pipe 0 is the spout, pipe 1 the drain pipe under the sink.</summary>
	static Tap BuildSink(out Sink sink, out ParticleSystem spout, out ParticleSystem drain) {
		sink = Make<Sink>("Sink");
		// With maxVolume 1, five seconds of the open tap fill the sink to about 0.5.
		sink.maxVolume = 1f;
		Disassemble spoutPipe = Make<Disassemble>("Spout"), drainPipe = Make<Disassemble>("Drain pipe");
		spout = Child<ParticleSystem>(spoutPipe, "Stream");
		drain = Child<ParticleSystem>(drainPipe, "Stream");
		Tap tap = Make<Tap>("Tap");
		// The order matters: pipe 0's stream shows the tap flowing and pipe 1's shows the drain.
		tap.pipeTargets = new Disassemble[] { spoutPipe, drainPipe };
		tap.sink = sink;
		tap.tapSoundClip = tap.drainSoundClip = Clip(1f);
		return tap;
	}

	[Fact]
	public void SinkTapFillsTheSinkTheLiftedStopperDrainsItAndARemovedHoseLocksTheTap() {
		Sink sink; ParticleSystem spout, drain; Tap tap; Disassemble hose;
		using (Host.Suspend()) {
			tap = BuildSink(out sink, out spout, out drain);
			hose = Make<Disassemble>("Hose");
			hose.listeners = new GameObject[] { tap.gameObject };
			// The hose both notifies the tap and is listed as a part the tap needs, so removing it
			// locks the tap.
			tap.prereqHose = new Disassemble[] { hose };
		}
		Host.RunFrames(1);
		tap.SendMessage("OnLinkedRotation", 30f);
		Assert.True(spout.isPlaying);
		Host.RunSeconds(5f);
		Assert.InRange(sink.volume, 0.45f, 0.55f);
		Assert.True(Sounding("Tap sound"));

		// Lifting the stopper by 0.05 is sent to both the tap and the sink, and the drain stream
		// starts.
		foreach (Component listener in new Component[] { tap, sink })
			listener.SendMessage("OnLinkedMovement", 0.05f);
		Assert.True(drain.isPlaying);
		// Closing the tap to 3 degrees stops the spout. Its sound fades out within 0.6 s while the
		// drain sound plays.
		tap.SendMessage("OnLinkedRotation", 3f);
		Assert.False(spout.isPlaying);
		Host.RunSeconds(0.6f);
		Assert.False(Sounding("Tap sound"));
		Assert.True(Sounding("Drain sound"));
		Host.RunSeconds(1.5f);
		// The 0.5 of water is gone within 2.1 s of lifting. The drain sound stops 0.6 s after the
		// drain stream.
		Assert.Equal(0f, sink.volume);
		Assert.False(drain.isPlaying);
		Host.RunSeconds(0.6f);
		Assert.False(Sounding("Drain sound"));

		tap.SendMessage("OnLinkedRotation", 30f);
		TakeOff(hose);
		// Removing the hose stops the flow. Reopening the tap afterwards leaves it off and the
		// sink empty.
		Assert.False(spout.isPlaying);
		tap.SendMessage("OnLinkedRotation", 3f);
		tap.SendMessage("OnLinkedRotation", 30f);
		Host.RunSeconds(1f);
		Assert.False(tap.IsOn());
		Assert.Equal(0f, sink.volume);
	}

	/// <summary>A toilet with a full cistern of 10, its inlet tap worked by the float, and its flush water.</summary>
	static Toilet BuildToilet(out Tap inlet, out ParticleSystem bowlFlush, out ParticleSystem cisternFlush) {
		Toilet toilet = Make<Toilet>("Toilet");
		toilet.cistern = Make<Sink>("Cistern");
		// The cistern starts full at its maximum of 10 and is Breakable.
		toilet.cistern.maxVolume = toilet.cistern.volume = 10f;
		toilet.cistern.gameObject.AddComponent<Breakable>();
		toilet.tap = inlet = Make<Tap>("Inlet");
		inlet.sink = toilet.cistern;
		// The inlet tap counts as on above 0.1. The float sets it from the cistern level, so a
		// full cistern keeps the inlet off.
		inlet.onAngle = 0.1f;
		toilet.floatArm = new GameObject("Float arm");
		toilet.floatBall = Make<Disassemble>("Float ball").gameObject;
		toilet.inletValve = new GameObject("Inlet valve");
		Child<ParticleSystem>(toilet.inletValve.transform, "Spray");
		toilet.overflowValve = new GameObject("Overflow valve");
		Child<ParticleSystem>(toilet.overflowValve.transform, "Spill");
		toilet.drainSoundClip = toilet.emptyFlushSound = Clip(1f);
		toilet.flushSound = Clip(2f);
		toilet.toiletBowlWater = Make<Animator>("Bowl water").gameObject;
		toilet.toiletBowlRipple = Make<ParticleSystem>("Ripple").gameObject;
		toilet.toiletBowlFlush = (bowlFlush = Make<ParticleSystem>("Bowl flush")).gameObject;
		toilet.cisternFlush = (cisternFlush = Make<ParticleSystem>("Cistern flush")).gameObject;
		toilet.toiletBowlTrigger = Make<BoxCollider>("Bowl");
		toilet.toiletBowlTrigger.isTrigger = true;
		toilet.toiletPaper = new GameObject("Toilet paper");
		// The toilet paper starts away from the origin. Only the flushing test moves it to the
		// origin before the first frame.
		toilet.toiletPaper.transform.position = new Vector3(5f, 0f, 0f);
		return toilet;
	}

	[Fact]
	public void ToiletHandleFlushesAFullCisternAndTheFloatRefillsIt() {
		Toilet toilet; Tap inlet; ParticleSystem bowlFlush, cisternFlush;
		using (Host.Suspend()) {
			toilet = BuildToilet(out inlet, out bowlFlush, out cisternFlush);
		}
		toilet.toiletPaper.transform.position = Vector3.zero;
		Host.RunFrames(2);
		Assert.False(inlet.IsOn());
		// A handle turn of 50 flushes the full cistern, starts the bowl flush and prints the
		// TOILET achievement.
		string printed = Printed(() => toilet.SendMessage("OnHandleTurn", 50f));
		Assert.Contains("Achievement unlocked: TOILET", printed);
		Assert.True(bowlFlush.isPlaying);
		Host.RunSeconds(2f);
		float volume = toilet.cistern.volume;
		// Two seconds later the cistern has dropped to between 4.5 and 6, and the float has opened
		// the inlet.
		Assert.InRange(volume, 4.5f, 6f);
		Assert.True(inlet.IsOn());

		toilet.SendMessage("OnHandleTurn", 10f);
		// The handle goes back to 10 and down to 50 for a second flush mid-refill, which plays the
		// flush sound. The cistern still rises by about 1 over the next second.
		toilet.SendMessage("OnHandleTurn", 50f);
		Assert.True(Sounding("Flush sound"));
		Host.RunSeconds(1f);
		Assert.InRange(toilet.cistern.volume, volume + 0.9f, volume + 1.1f);
		toilet.SendMessage("OnHandleTurn", 10f);
		Host.RunSeconds(6f);
		Assert.False(inlet.IsOn());
		// Six more seconds refill the cistern to just under or at 10, close the inlet and leave
		// the overflow spill off.
		Assert.InRange(toilet.cistern.volume, 9.9f, 10f);
		Assert.False(toilet.overflowValve.GetComponentInChildren<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void ToiletWithoutADrainSoundStillSetsItsInletSpray() {
		Toilet toilet; Tap inlet; ParticleSystem bowlFlush, cisternFlush;
		using (Host.Suspend()) {
			toilet = BuildToilet(out inlet, out bowlFlush, out cisternFlush);
			toilet.drainSoundClip = null;
		}
		Host.RunFrames(2);
		// Without a drain clip, the inlet spray's start lifetime is still set, to 0.3.
		Assert.Equal(0.3f, toilet.inletValve.GetComponentInChildren<ParticleSystem>().startLifetime, 4);
	}

	[Fact]
	public void ToiletOverflowsWithoutItsFloatAndABrokenRimFlushesFromTheCistern() {
		Toilet toilet; Tap inlet; ParticleSystem bowlFlush, cisternFlush; MessageFilter rim;
		using (Host.Suspend()) {
			toilet = BuildToilet(out inlet, out bowlFlush, out cisternFlush);
			toilet.cistern.volume = 5f;
			rim = Make<MessageFilter>("Rim");
			rim.gameObject.AddComponent<Breakable>();
			// The rim passes on only OnBreak and renames it OnToiletRimBreak for the toilet.
			rim.allowMessages = new string[] { "OnBreak" };
			rim.translateMessages = new string[] { "OnToiletRimBreak" };
			rim.listeners = new GameObject[] { toilet.gameObject };
		}
		Host.RunFrames(2);
		Assert.True(inlet.IsOn());
		// Without the float ball the inlet never closes. The cistern caps at 10 and spills through
		// the overflow with the drain sound.
		TakeOff(toilet.floatBall.GetComponent<Disassemble>());
		Host.RunSeconds(5.5f);
		Assert.Equal(10f, toilet.cistern.volume);
		Assert.True(inlet.IsOn());
		Assert.True(toilet.overflowValve.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(Sounding("Drain sound"));

		// The explosion breaks the rim's Breakable, and the resulting OnBreak reaches the toilet.
		rim.SendMessage("OnExplode", Make<Bomb>("Bomb"));
		Host.RunFrames(1);
		// The bowl water object is destroyed within a frame, and Unity's overloaded bool reads a
		// destroyed object as false.
		Assert.False(toilet.toiletBowlWater);
		toilet.SendMessage("OnHandleTurn", 50f);
		// With the rim broken, a flush runs the cistern flush and not the bowl flush, and it ends
		// the overflow.
		Assert.True(cisternFlush.isPlaying);
		Assert.False(bowlFlush.isPlaying);
		Host.RunSeconds(1f);
		Assert.False(toilet.overflowValve.GetComponentInChildren<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void ClawMachineMovesTheTrolleyWithinItsLimitsAndTouchDropsClosesAndGrabs() {
		ClawMachine claw; LinkedMovement bracket, gantry; ConfigurableJoint rope; Disassemble joystick; Rigidbody prize;
		using (Host.Suspend()) {
			claw = Make<ClawMachine>("Claw machine");
			claw.gameObject.AddComponent<AudioSource>();
			// The trolley is confined to -0.5 to 0.5 on both rails.
			claw.leftLimit = claw.backLimit = -0.5f;
			claw.rightLimit = claw.forwardLimit = 0.5f;
			bracket = Make<LinkedMovement>("Trolley bracket");
			gantry = Make<LinkedMovement>("Trolley gantry");
			foreach (LinkedMovement rail in new LinkedMovement[] { bracket, gantry })
				rail.linkedMovementMode = LinkedMovementMode.AbsoluteTranslation;
			bracket.linkedTranslationDirection = Vector3.right;
			gantry.linkedTranslationDirection = Vector3.forward;
			claw.trolleyBracket = bracket.gameObject;
			claw.trolleyGantry = gantry.gameObject;
			claw.stringRope = new GameObject("String");
			rope = Child<ConfigurableJoint>(claw.stringRope.transform, "Rope link");
			claw.clawBody = new GameObject("Claw body");
			claw.clawTriangle = Make<Disassemble>("Claw triangle").gameObject;
			claw.clawTriangle.GetComponent<Disassemble>().constrainDistance = 0.2f;
			claw.grabCollider = Make<BoxCollider>("Grab space");
			joystick = Make<Disassemble>("Joystick");
			joystick.rotationAngle = 20f;
			claw.joystick = joystick.gameObject;
			claw.stringMotorSound = Clip(0.5f);
			prize = Make<Rigidbody>("Prize");
			prize.useGravity = false;
			prize.gameObject.AddComponent<BoxCollider>();
		}
		Host.RunFrames(1);
		claw.SendMessage("OnRightArrow", 1f);
		Host.RunSeconds(2f);
		// Holding the right arrow for 2 s stops the bracket at the right limit of 0.5.
		Assert.Equal(0.5f, bracket.transform.localPosition.x, 4);
		claw.SendMessage("OnRightArrow", (object)0f);

		// The joystick is tilted 15 of its 20 degrees and then released. The gantry ends at 0.2
		// forward.
		joystick.transform.localEulerAngles = new Vector3(15f, 0f, 0f);
		claw.SendMessage("OnLinkedRotationFree", joystick.transform.localRotation);
		Host.RunSeconds(0.4f);
		claw.SendMessage("OnDragStop");
		Host.RunSeconds(0.4f);
		Assert.Equal(0.2f, gantry.transform.localPosition.z, 1);

		// The first touch lowers the claw: after 1 s the rope limit is 0.05 and the triangle sits
		// at -0.01.
		claw.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(1f);
		Assert.Equal(0.05f, rope.linearLimit.limit, 2);
		Assert.Equal(-0.01f, claw.clawTriangle.transform.localPosition.y, 3);
		claw.SendMessage("OnGrabEnter", prize.GetComponent<Collider>());
		// A touch with a prize in the grab space joins the prize to the claw body with a
		// FixedJoint. After 1.1 s the rope is wound back to a limit of 0.
		claw.SendMessage("OnLinkedTouch", true);
		Assert.Same(prize, claw.clawBody.GetComponent<FixedJoint>().connectedBody);
		Host.RunSeconds(1.1f);
		Assert.Equal(0f, rope.linearLimit.limit);
		// A third touch lets go of the prize and removes the joint.
		claw.SendMessage("OnLinkedTouch", true);
		Host.RunFrames(1);
		Assert.Null(claw.clawBody.GetComponent<FixedJoint>());
	}

	[Fact]
	public void ClawMachineWithoutARopeRunsItsTrolleyWithoutErrors() {
		ClawMachine claw; LinkedMovement bracket;
		using (Host.Suspend()) {
			claw = Make<ClawMachine>("Claw machine");
			claw.gameObject.AddComponent<AudioSource>();
			claw.rightLimit = 0.5f;
			bracket = Make<LinkedMovement>("Trolley bracket");
			bracket.linkedMovementMode = LinkedMovementMode.AbsoluteTranslation;
			bracket.linkedTranslationDirection = Vector3.right;
			claw.trolleyBracket = bracket.gameObject;
			claw.clawBody = new GameObject("Claw body");
			claw.clawTriangle = Make<Disassemble>("Claw triangle").gameObject;
		}
		Host.RunFrames(1);
		claw.SendMessage("OnRightArrow", 1f);
		claw.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(2f);
		Assert.Equal(0.5f, bracket.transform.localPosition.x, 4);
		// Without a rope, touching the claw must log no error while the trolley still reaches its
		// limit.
		Assert.Equal(0, Host.errors);
	}

	[Fact]
	public void CupFillsHiddenUpToItsMarkThenVisiblyAndSpillsWithASplashWhenTipped() {
		Liquid cup; Renderer coffee; ParticleSystem splash; ParticleLinked drip;
		using (Host.Suspend()) {
			cup = Make<Liquid>("Cup");
			cup.gameObject.AddComponent<BoxCollider>();
			cup.volume = 0f;
			// The liquid stays hidden until the volume passes minVolume 0.1, and filling stops at
			// maxVolume 0.5.
			cup.minVolume = 0.1f;
			cup.maxVolume = 0.5f;
			cup.fillRate = 0.01f;
			coffee = Child<MeshRenderer>(cup, "Coffee");
			coffee.enabled = false;
			cup.liquid = coffee.gameObject;
			splash = Make<ParticleSystem>("Splash");
			// The splash system is an inactive template. The check below looks for a playing
			// particle system other than it.
			splash.gameObject.SetActive(false);
			cup.liquidSplashSystem = splash;
			cup.splashSoundClip = Clip(0.5f);
			cup.targetCollider = Make<BoxCollider>("Under the spout").gameObject;
			drip = Make<ParticleLinked>("Drip");
			cup.liquidListeners = new GameObject[] { drip.gameObject };
		}
		Host.RunFrames(1);
		cup.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(0.1f);
		// After 0.1 s the volume is 0.03 to 0.07, still under the 0.1 mark, so the liquid is
		// hidden but the drip is already allowed on.
		Assert.InRange(cup.volume, 0.03f, 0.07f);
		Assert.False(coffee.enabled);
		Assert.True(drip.canOn);
		Host.RunSeconds(0.2f);
		Assert.True(coffee.enabled);
		Host.RunSeconds(1f);
		Assert.InRange(cup.volume, 0.5f, 0.52f);
		// Full, the liquid mesh sits at a height equal to the volume.
		Assert.Equal(cup.volume, coffee.transform.localPosition.y, 4);

		// Tipped 120 degrees, the cup empties within two frames, hides and resets its liquid,
		// plays a splash and its sound, and stays empty after.
		cup.transform.rotation = Quaternion.AngleAxis(120f, Vector3.right);
		Host.RunFrames(2);
		Assert.Equal(0f, cup.volume);
		Assert.False(coffee.enabled);
		Assert.Equal(Vector3.zero, coffee.transform.localPosition);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(), p => p != splash && p.isPlaying);
		Assert.True(Sounding("Splash sound"));
		Host.RunSeconds(1f);
		Assert.Equal(0f, cup.volume);
	}

	[Fact]
	public void EmptyingContainerStopsJustBelowItsMinimumAndTellsItsListenersOnce() {
		Liquid glass; Renderer water; int told = 0;
		using (Host.Suspend()) {
			glass = Make<Liquid>("Glass");
			glass.volume = 0.2f;
			glass.minVolume = 0.05f;
			glass.maxVolume = 0.5f;
			// A negative fill rate empties the glass. It stops between 0.035 and 0.05, just under
			// its 0.05 minimum.
			glass.fillRate = -0.01f;
			water = Child<MeshRenderer>(glass, "Water");
			glass.liquid = water.gameObject;
			MessageUnityEventDisassembleFilter states = Make<MessageUnityEventDisassembleFilter>("Gauge");
			// The filter only passes OnLinkedDisassemble. Its disassembled event counts how many
			// times the glass tells its listeners it is empty.
			states.allowMessages = new[] { "OnLinkedDisassemble" };
			states.disassembledConditionAction = new[] { new UnityEngine.Events.UnityEvent() };
			states.disassembledConditionAction[0].AddListener(() => told++);
			glass.liquidListeners = new GameObject[] { states.gameObject };
		}
		Host.RunFrames(1);
		glass.SendMessage("OnLinkedTouch", true);
		Host.RunSeconds(1f);
		Assert.InRange(glass.volume, 0.035f, 0.05f);
		// The liquid moves from its start: its height is the volume less the starting 0.2.
		Assert.Equal(glass.volume - 0.2f, water.transform.localPosition.y, 4);
		Assert.False(water.enabled);
		Assert.Equal(1, told);
	}

	[Fact]
	public void HoseComesFreeOnceEveryClampIsOpenAndLocksAgainWhenOneCloses() {
		Hose hose; HoseClamp first, second;
		using (Host.Suspend()) {
			hose = Make<Disassemble>("Hose").gameObject.AddComponent<Hose>();
			hose.GetComponent<Disassemble>().canDisassemble = false;
			first = Make<HoseClamp>("Clamp 1");
			second = Make<HoseClamp>("Clamp 2");
			foreach (HoseClamp clamp in new HoseClamp[] { first, second }) {
				clamp.hose = hose.GetComponent<Disassemble>();
				clamp.openSoundClip = clamp.closeSoundClip = Clip(0.3f);
			}
		}
		Host.RunFrames(1);
		Disassemble part = hose.GetComponent<Disassemble>();
		// Moving a clamp by 0.2 opens it and plays the clamp sound. 0.1 closes it again.
		first.SendMessage("OnLinkedMovement", 0.2f);
		Assert.True(Sounding("HoseClamp sound"));
		first.SendMessage("OnDragStop");
		// A repeated drag stop on the same clamp does not count as a second open clamp, so the
		// hose stays locked.
		first.SendMessage("OnDragStop");
		Assert.False(part.CanDisassemble());
		second.SendMessage("OnLinkedMovement", 0.2f);
		second.SendMessage("OnDragStop");
		Assert.True(part.CanDisassemble());
		second.SendMessage("OnLinkedMovement", 0.1f);
		second.SendMessage("OnDragStop");
		Assert.False(part.CanDisassemble());

		// With fullDisassemble set, the last clamp opening frees the hose only after a couple of
		// frames, not within the message.
		hose.fullDisassemble = true;
		second.SendMessage("OnLinkedMovement", 0.2f);
		second.SendMessage("OnDragStop");
		Assert.False(part.GetDisassembled());
		Host.RunFrames(2);
		Assert.True(part.GetDisassembled());
	}

	[Fact]
	public void HoseComesFreeWhenBothItsJointsBreak() {
		Hose hose; Rigidbody body;
		using (Host.Suspend()) {
			hose = Make<Disassemble>("Hose").gameObject.AddComponent<Hose>();
			body = hose.gameObject.AddComponent<Rigidbody>();
			body.isKinematic = true;
		}
		Host.RunFrames(1);
		// The first joint break removes the constraints. The second freezes the body, and two
		// frames later the hose is disassembled.
		hose.SendMessage("OnJointBreak", 500f);
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
		hose.SendMessage("OnJointBreak", 500f);
		Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
		Host.RunFrames(2);
		Assert.True(hose.GetComponent<Disassemble>().GetDisassembled());
	}

	[Fact]
	public void HairDryerFirstSwitchRunsTheMotorAndTheSecondDoublesItsSpeedAndSound() {
		HairDryer dryer; Motor fan;
		using (Host.Suspend()) {
			fan = Make<Motor>("Fan");
			fan.motorSoundClip = Clip(1f);
			fan.linkedRotationDirection = Vector3.forward;
			dryer = Make<HairDryer>("Hair dryer");
			dryer.motor = fan;
			// The first speed clip is the motor's own clip, which OnSpeed2 swaps for speed2Clip
			// and back.
			dryer.speed1Clip = fan.motorSoundClip;
			dryer.speed2Clip = Clip(1f);
		}
		Host.RunFrames(1);
		AudioSource hum = fan.GetComponentInChildren<AudioSource>();
		dryer.SendMessage("OnSpeed1", true);
		// Speed 1 sets the fan to 400. Speed 2 changes the clip and brings its velocity to 800
		// within 0.5 s.
		Assert.Equal(400f, fan.speed);
		Host.RunSeconds(0.5f);
		Assert.True(hum.isPlaying);
		dryer.SendMessage("OnSpeed2", true);
		Assert.Same(dryer.speed2Clip, hum.clip);
		Assert.True(hum.isPlaying);
		Host.RunSeconds(0.5f);
		Assert.Equal(800f, fan.GetVelocity());

		// Releasing speed 2 keeps the fan on at 400 with the first clip. Only releasing speed 1
		// stops it.
		dryer.SendMessage("OnSpeed2", false);
		Assert.True(fan.on);
		Assert.Equal(400f, fan.speed);
		Assert.Same(dryer.speed1Clip, hum.clip);
		Host.RunSeconds(0.5f);
		Assert.Equal(400f, fan.GetVelocity());
		dryer.SendMessage("OnSpeed1", false);
		Assert.False(fan.on);
	}

	[Fact]
	public void PhoneKeysTypeTheLastDigitsOnTheScreenAndLeetUnlocksNoob() {
		PhoneKeypad screen;
		PhoneKeypad[] keys = new PhoneKeypad[10];
		using (Host.Suspend()) {
			screen = Make<PhoneKeypad>("Screen");
			screen.screenText = Child<TextMesh>(screen, "Digits");
			// With a limit of 4, typing 9, 1, 3, 3, 7 leaves the last four digits, "1337", which
			// unlocks NOOB.
			screen.digitLimit = 4;
			for (int i = 0; i < keys.Length; i++) {
				keys[i] = Make<PhoneKeypad>("Key " + i);
				keys[i].myNumber = i.ToString();
				keys[i].beepSoundClip = Clip(0.1f);
				keys[i].listeners = new GameObject[] { screen.gameObject };
			}
		}
		Host.RunFrames(1);
		string printed = Printed(() => {
			foreach (int digit in new int[] { 9, 1, 3, 3, 7 })
				keys[digit].SendMessage("OnTouch");
		});
		Assert.Equal("1337", screen.screenText.text);
		Assert.Contains("Achievement unlocked: NOOB", printed);
		Assert.True(Sounding("Beep sound"));

		// A key in mid-disassembly ignores its touch, so the screen keeps 1337.
		keys[5].SendMessage("OnLinkedDisassemble", DisassembleState.InProgress);
		keys[5].SendMessage("OnTouch");
		Assert.Equal("1337", screen.screenText.text);
	}

	[Fact]
	public void SafeDoorHandleComesOffOnceItsLinkedPartIsOff() {
		Disassemble bolt, handle;
		using (Host.Suspend()) {
			handle = Make<Disassemble>("Handle");
			handle.canDisassemble = false;
			handle.gameObject.AddComponent<SafeDoorHandle>();
			bolt = Make<Disassemble>("Bolt");
			bolt.listeners = new GameObject[] { handle.gameObject };
		}
		Host.RunFrames(1);
		// One OnDisassemble on the bolt leaves the handle assembled. It comes off after the second
		// call.
		bolt.OnDisassemble();
		Assert.Equal(DisassembleState.Assembled, handle.GetDisassembleState());
		bolt.OnDisassemble();
		Assert.True(handle.GetDisassembled());
	}
}
