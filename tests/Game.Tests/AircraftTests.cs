/*
 * Builds a fighter jet, a helicopter, a drone and a crash zone in the stubbed engine and checks
 * how they fly, land and come apart. Each builder sets its objects up inside a Host.Suspend block,
 * and each test then moves game time on with Host.RunFrames or Host.RunSeconds and holds keys with
 * Host.SetKey. Controls reach a vehicle the way the game sends them: ControlUI buttons bound to
 * keys, and MessageFilters that pass a part's message to the vehicle under another name. The
 * assertions read positions, the angles of LinkedMovement surfaces, sound state, animator triggers
 * (read by reflection) and each part's DisassembleState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8, jobs 1 to 5: the fighter jet (flight, gear, ejection, missiles), the helicopter, the drone,
/// and crashes. Inputs arrive as the game sends them: ControlUI buttons held through keys, and parts'
/// messages renamed by a MessageFilter.
/// </summary>
public class AircraftTests : GameTest {
	/// <summary>
	/// Gives a looping one-second clip (44100 samples at 44100 Hz) with playOnAwake off, so
	/// isPlaying only reflects Play calls made after the object is built.
	/// </summary>
	static AudioSource Sound(GameObject go) {
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
		source.clip = AudioClip.Create("loop", 44100, 1, 44100, false);
		return source;
	}

	/// <summary>
	/// SetParent with worldPositionStays false keeps the child at zero local position and rotation
	/// under its parent.
	/// </summary>
	static Transform Child(string name, Transform parent) {
		Transform t = new GameObject(name).transform;
		t.SetParent(parent, false);
		return t;
	}

	/// <summary>A control surface or lever: turns about its X axis to the angle it is sent, from rest at 0.</summary>
	static Transform Surface(string name, Transform parent) {
		LinkedMovement movement = Child(name, parent).gameObject.AddComponent<LinkedMovement>();
		movement.linkedMovementMode = LinkedMovementMode.AbsoluteRotation;
		movement.linkedRotationDirection = Vector3.right;
		// Sends 0 once so the surface starts at its rest angle before any control moves it.
		movement.OnLinkedRotation(0f);
		return movement.transform;
	}

	/// <summary>
	/// localEulerAngles.x comes back in 0..360; DeltaAngle from 0 maps it into -180..180, so a
	/// surface sent -15 reads -15 and not 345.
	/// </summary>
	static float Angle(Transform t) {
		return Mathf.DeltaAngle(0f, t.localEulerAngles.x);
	}

	static ControlUI Button(string name, KeyCode key, GameObject listener) {
		ControlUI button = new GameObject(name + " button").AddComponent<ControlUI>();
		button.buttonName = name;
		button.buttonKeyCode = key;
		button.listeners = new[] { listener };
		return button;
	}

	/// <summary>A part's message passed on to the listener under another name.</summary>
	static MessageFilter Handle(string name, string message, string renamed, GameObject listener) {
		MessageFilter filter = new GameObject(name).AddComponent<MessageFilter>();
		filter.allowMessages = new[] { message };
		filter.translateMessages = new[] { renamed };
		filter.listeners = new[] { listener };
		return filter;
	}

	/// <summary>
	/// A breakable part: a collider, a PrepRigidbody and a Disassemble. The tests read a Rigidbody
	/// from a part only after it has come apart.
	/// </summary>
	static Disassemble Part(string name, Transform parent) {
		Transform t = Child(name, parent);
		t.gameObject.AddComponent<BoxCollider>();
		t.gameObject.AddComponent<PrepRigidbody>();
		return t.gameObject.AddComponent<Disassemble>();
	}

	static DisassembleState State(Component c) {
		return c.GetComponent<Disassemble>().GetDisassembleState();
	}

	/// <summary>
	/// Reads the stub Animator's private list of trigger names by reflection. The assertions
	/// compare it as the ordered list of triggers that were set.
	/// </summary>
	static List<string> Triggers(Animator animator) {
		return (List<string>)typeof(Animator).GetField("triggers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(animator);
	}

	/// <summary>
	/// A jet on its runway at height 0 facing +z: v2Point 20 ahead, takeoff at 20, top speed 22,
	/// flyBounds 10 high; its wing is a prerequisite; throttle and gear lever are parts renamed by
	/// MessageFilters; the stick's back arrow and the right pedal are ControlUI buttons (down key, E).
	/// </summary>
	static FighterJet Jet() {
		FighterJet jet;
		using (Host.Suspend()) {
			// Centre (0,5,200) with size (100,10,400) covers x -50..50, y 0..10 and z 0..400. Its
			// top at y 10 is the height the climb asserts.
			BoxCollider bounds = new GameObject("FlyBounds").AddComponent<BoxCollider>();
			bounds.center = new Vector3(0, 5, 200);
			bounds.size = new Vector3(100, 10, 400);
			GameObject go = new GameObject("Jet");
			go.AddComponent<PrepRigidbody>();
			go.AddComponent<Disassemble>();
			jet = go.AddComponent<FighterJet>();
			jet.forwardDirection = Vector3.forward;
			jet.v2Point = new Vector3(0, 0, 20);
			jet.takeOffVelocity = 20;
			jet.topSpeed = 22;
			jet.flyBounds = bounds;
			jet.prerequisites = new[] { Part("Wing", go.transform) };
			jet.engineSound = Sound(go);
			jet.afterburnerSound = Sound(go);
			jet.gearRetractSound = Sound(go);
			jet.leftRearElevators = new[] { Surface("Elevator", go.transform).gameObject };
			jet.leftFlaps = new[] { Surface("Flap", go.transform).gameObject };
			jet.spoilers = new[] { Surface("Spoiler", go.transform).gameObject };
			jet.throttles = new[] { Surface("ThrottleLever", go.transform).gameObject };
			jet.gearLever = Surface("GearLever", go.transform).gameObject;
			jet.rudders = new[] { Surface("Rudder", go.transform).gameObject };
			jet.leftPedals = new[] { Surface("LeftPedal", go.transform).gameObject };
			jet.rightPedals = new[] { Surface("RightPedal", go.transform).gameObject };
			jet.afterburners = new[] { Child("Afterburner", go.transform).gameObject };
			jet.engineExhausts = new[] { Child("Exhaust", go.transform).gameObject };
			// The exhaust and afterburner start inactive, so the later checks that they are active
			// show that the jet switched them on.
			jet.afterburners[0].SetActive(false);
			jet.engineExhausts[0].SetActive(false);
			// The wheel turns about x with radius 0.5; the first test only checks that its local
			// rotation has changed once the jet rolls.
			jet.wheels = new[] { new Train.CarWheel { wheel = Child("Wheel", go.transform).gameObject.AddComponent<Disassemble>(), rotateDirection = Vector3.right, radius = 0.5f } };
			jet.landingGearAnimator = Child("MainGear", go.transform).gameObject.AddComponent<Animator>();
			jet.noseGearAnimator = Child("NoseGear", go.transform).gameObject.AddComponent<Animator>();
			// Throttle and gear lever messages reach the jet only through these filters, renamed
			// OnThrottle and OnGearLever; Throttle() and the gear tests send to the filter objects
			// by name.
			Handle("ThrottleHandle", "OnLinkedMovement", "OnThrottle", go);
			Handle("GearHandle", "OnLinkedRotation", "OnGearLever", go);
			Button("BackArrow", KeyCode.DownArrow, go);
			Button("RightPedal", KeyCode.E, go);
		}
		// One frame runs after the Suspend block, so every jet test starts with the jet's first
		// frame already done.
		Host.RunFrames(1);
		return jet;
	}

	/// <summary>
	/// GameObject.Find gives one object with that name, so this only works in tests that build a
	/// single jet.
	/// </summary>
	static void Throttle(float throttle) {
		GameObject.Find("ThrottleHandle").SendMessage("OnLinkedMovement", throttle);
	}

	/// <summary>
	/// Transform.Find with a plain name searches direct children only; every jet part is built
	/// directly under the jet.
	/// </summary>
	static Transform Find(FighterJet jet, string name) {
		return jet.transform.Find(name);
	}

	/// <summary>Full throttle down the runway, the stick pulled back for half a second past v2Point: the jet flies at the top of flyBounds.</summary>
	static void TakeOff() {
		Throttle(1f);
		// A full throttle for 1.5 s carries the jet past v2Point at z 20, as the first test checks
		// after 1 s plus 0.5 s.
		Host.RunSeconds(1.5f);
		Host.SetKey(KeyCode.DownArrow, true);
		Host.RunSeconds(0.5f);
		Host.SetKey(KeyCode.DownArrow, false);
		Host.RunSeconds(1f);
	}

	/// <summary>
	/// Holding the throttle for 1 s leaves the jet on the ground between z 5 and 20, still short of
	/// v2Point at 20.
	/// </summary>
	[Fact]
	public void JetRollsPastV2PointClimbsInsideFlyBoundsAndCrashesWhenTooSlow() {
		FighterJet jet = Jet();
		Transform t = jet.transform;
		Throttle(1f);
		Host.RunSeconds(1f);
		Assert.InRange(t.position.z, 5f, 20f);
		Assert.Equal(0f, t.position.y);
		// Full throttle puts the lever at 45 degrees, and during the roll the flap sits at 15.
		Assert.Equal(45f, Angle(Find(jet, "ThrottleLever")), 2);
		Assert.Equal(15f, Angle(Find(jet, "Flap")), 2);
		Assert.NotEqual(Quaternion.identity, Find(jet, "Wheel").localRotation);
		Assert.True(Find(jet, "Exhaust").gameObject.activeSelf);
		Assert.True(Find(jet, "Afterburner").gameObject.activeSelf);
		Assert.True(jet.afterburnerSound.isPlaying);
		Assert.Equal(1f, jet.afterburnerSound.volume, 3);
		Assert.True(jet.engineSound.isPlaying);
		Assert.InRange(jet.engineSound.pitch, 2f, 2.5f);

		Host.RunSeconds(0.5f);
		Assert.True(t.position.z > 20f);
		Host.SetKey(KeyCode.DownArrow, true);
		Host.RunSeconds(0.5f);
		// The back arrow tilts the elevator to -15. A pitch of -60..-30 on the body is nose up,
		// because a negative turn about x lifts +z toward +y.
		Assert.Equal(-15f, Angle(Find(jet, "Elevator")), 2);
		Host.SetKey(KeyCode.DownArrow, false);
		Host.RunSeconds(1f);
		Assert.InRange(Angle(t), -60f, -30f);
		// The climb stops at y 10, the top of flyBounds.
		Assert.Equal(10f, t.position.y, 3);
		float heading = t.eulerAngles.y;
		// E drives the RightPedal button: rudder at -15 and pedal at 15 while held. Two frames
		// after release the pedal is back at 0, and the heading has moved by more than a degree.
		Host.SetKey(KeyCode.E, true);
		Host.RunSeconds(0.3f);
		Assert.Equal(-15f, Angle(Find(jet, "Rudder")), 2);
		Assert.Equal(15f, Angle(Find(jet, "RightPedal")), 2);
		Host.SetKey(KeyCode.E, false);
		Host.RunFrames(2);
		Assert.Equal(0f, Angle(Find(jet, "RightPedal")), 2);
		Assert.True(Mathf.DeltaAngle(heading, t.eulerAngles.y) > 1f);

		// At a throttle of 0.2 the afterburner and its sound go off and the spoiler reads 12. The
		// jet is still whole after 0.5 s but in pieces 1 s later, which is the too-slow crash.
		Throttle(0.2f);
		Host.RunSeconds(0.5f);
		Assert.False(Find(jet, "Afterburner").gameObject.activeSelf);
		Assert.False(jet.afterburnerSound.isPlaying);
		Assert.Equal(12f, Angle(Find(jet, "Spoiler")), 2);
		Assert.Equal(DisassembleState.Assembled, State(jet));
		Host.RunSeconds(1f);
		Assert.Equal(DisassembleState.Disassembled, State(jet));
		Assert.NotNull(jet.GetComponent<Rigidbody>());
		Assert.False(Find(jet, "Exhaust").gameObject.activeSelf);
	}

	/// <summary>
	/// Raising the gear lever to 45 during the roll sets RetractGear on the nose gear, and the jet
	/// stays whole until SetGearUp arrives.
	/// </summary>
	[Fact]
	public void JetWithItsGearUpOnTheRunwayCrashes() {
		FighterJet jet = Jet();
		Throttle(0.5f);
		Host.RunSeconds(0.5f);
		GameObject.Find("GearHandle").SendMessage("OnLinkedRotation", 45f);
		Assert.Equal(new[] { "RetractGear" }, Triggers(jet.noseGearAnimator));
		Host.RunSeconds(0.5f);
		Assert.Equal(DisassembleState.Assembled, State(jet));

		// Printed collects what is written while the body runs, so the achievement line can be
		// checked.
		string printed = Printed(() => {
			jet.SendMessage("SetGearUp");
			Host.RunSeconds(0.1f);
		});
		Assert.Equal(DisassembleState.Disassembled, State(jet));
		Assert.Contains("Achievement unlocked: GEARUP", printed);
		Assert.False(Find(jet, "Exhaust").gameObject.activeSelf);
	}

	[Fact]
	public void JetLosingAPrerequisiteInTheAirComesApartAndHearsNoMoreThrottle() {
		FighterJet jet = Jet();
		TakeOff();
		Assert.Equal(10f, jet.transform.position.y, 3);
		Disassemble wing = Find(jet, "Wing").GetComponent<Disassemble>();
		wing.OnDisassemble();
		wing.OnDisassemble();
		Host.RunSeconds(0.1f);
		Assert.Equal(DisassembleState.Disassembled, State(jet));
		Assert.False(Find(jet, "Afterburner").gameObject.activeSelf);
		// Once the jet has come apart, a full-throttle message no longer lights the afterburner.
		Throttle(1f);
		Assert.False(Find(jet, "Afterburner").gameObject.activeSelf);
	}

	/// <summary>
	/// The round is inactive, so only its clone shows up as fired. The dummy stands for the missile
	/// still on the rail, and the test expects it to be destroyed once that missile fires.
	/// </summary>
	static ProjectileLauncher Launcher(string name) {
		GameObject round = new GameObject(name + " round");
		round.SetActive(false);
		ProjectileLauncher launcher = new GameObject(name).AddComponent<ProjectileLauncher>();
		launcher.projectilePrefab = round;
		launcher.projectileDummy = new GameObject(name + " dummy");
		return launcher;
	}

	[Fact]
	public void JetGearCyclesInFlightSeatsEjectAfterTheCanopyAndMissilesFireInTurn() {
		FighterJet jet = Jet();
		Disassemble canopy, seat;
		ProjectileLauncher left, right;
		using (Host.Suspend()) {
			canopy = Part("Canopy", jet.transform);
			seat = Part("Seat", jet.transform);
			// The canopy and seat sit inside the jet, one above the other, before they are
			// jettisoned.
			canopy.transform.localPosition = new Vector3(0, 1, 2);
			seat.transform.localPosition = new Vector3(0, 0.5f, 2);
			jet.canopyJettison = new[] { canopy.gameObject };
			jet.ejectionSeats = new[] { seat.gameObject };
			left = Launcher("LeftMissile");
			right = Launcher("RightMissile");
			jet.missiles = new[] { left, right };
			Handle("MissileButton", "OnTouch", "OnMissileButton", jet.gameObject);
			Handle("EjectHandle", "OnLinkedDisassemble", "OnEject", jet.gameObject);
		}
		TakeOff();

		MessageFilter gear = GameObject.Find("GearHandle").GetComponent<MessageFilter>();
		// The lever is sent 45 and then 90, yet each animator gets only one RetractGear, and the
		// lever reads 90.
		gear.SendMessage("OnLinkedRotation", 45f);
		gear.SendMessage("OnLinkedRotation", 90f);
		Assert.Equal(new[] { "RetractGear" }, Triggers(jet.landingGearAnimator));
		Assert.Equal(new[] { "RetractGear" }, Triggers(jet.noseGearAnimator));
		Assert.Equal(90f, Angle(jet.gearLever.transform), 2);
		Assert.True(jet.gearRetractSound.isPlaying);
		// SetGearUp while flying does not crash the jet; it only did so on the runway.
		jet.SendMessage("SetGearUp");
		Host.RunSeconds(0.5f);
		Assert.Equal(DisassembleState.Assembled, State(jet));
		// Moving the lever back to 10 adds ExtendGear after RetractGear, and the lever returns to
		// 0.
		gear.SendMessage("OnLinkedRotation", 10f);
		Assert.Equal(new[] { "RetractGear", "ExtendGear" }, Triggers(jet.noseGearAnimator));
		Assert.Equal(0f, Angle(jet.gearLever.transform), 2);

		// The first touch fires the left missile only: its dummy is gone and the right one
		// remains. The second touch fires the right missile.
		GameObject.Find("MissileButton").SendMessage("OnTouch");
		Host.RunFrames(1);
		// The tests use == null rather than Assert.Null because a destroyed engine object only
		// equals null through the engine's overloaded ==; the reference itself is not null.
		Assert.True(left.projectileDummy == null);
		Assert.False(right.projectileDummy == null);
		Assert.NotNull(GameObject.Find("LeftMissile round(Clone)"));
		GameObject.Find("MissileButton").SendMessage("OnTouch");
		Host.RunFrames(1);
		Assert.True(right.projectileDummy == null);

		// Ejecting releases the canopy at once, moving 12 along the jet's up axis with little
		// spin. The seat is still fitted and only leaves within the next 0.6 s: upward above 10,
		// with no spin, printing the GOOSE achievement.
		GameObject.Find("EjectHandle").SendMessage("OnLinkedDisassemble", DisassembleState.Disassembled);
		Assert.Equal(DisassembleState.Disassembled, canopy.GetDisassembleState());
		Rigidbody canopyBody = canopy.GetComponent<Rigidbody>();
		Assert.Equal(12f, Vector3.Dot(canopyBody.velocity, jet.transform.up), 3);
		Assert.InRange(canopyBody.angularVelocity.magnitude, 0f, 1.5f);
		Assert.Equal(DisassembleState.Assembled, seat.GetDisassembleState());
		string printed = Printed(() => Host.RunSeconds(0.6f));
		Assert.Equal(DisassembleState.Disassembled, seat.GetDisassembleState());
		Assert.True(seat.GetComponent<Rigidbody>().velocity.y > 10f);
		Assert.Equal(Vector3.zero, seat.GetComponent<Rigidbody>().angularVelocity);
		Assert.Contains("Achievement unlocked: GOOSE", printed);
	}

	/// <summary>A helicopter parked facing +x, flying from 0 to 4 high; forward arrow, pedal and rotor as a scene holds them.</summary>
	static Helicopter Helicopter(out Motor rotor) {
		Helicopter heli;
		using (Host.Suspend()) {
			GameObject go = new GameObject("Helicopter");
			// A 90-degree turn about y makes local forward +z face world +x, so forward flight
			// shows up as a rising x while z stays 0.
			go.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
			go.AddComponent<PrepRigidbody>();
			go.AddComponent<Disassemble>();
			Sound(go);
			heli = go.AddComponent<Helicopter>();
			heli.forwardDirection = Vector3.forward;
			heli.steerMultiplier = 1;
			heli.cyclicMultiplier = 1;
			heli.cyclicLimit = 15;
			heli.maxHeight = 4;
			heli.topSpeed = 10;
			rotor = Child("Rotor", go.transform).gameObject.AddComponent<Motor>();
			rotor.linkedRotationDirection = Vector3.up;
			heli.propellers = new[] { rotor.gameObject };
			Button("ForwardArrow", KeyCode.UpArrow, go);
			Button("RightPedal", KeyCode.E, go);
		}
		return heli;
	}

	/// <summary>
	/// Two frames with the forward arrow start the rotor while the helicopter is still on the
	/// ground.
	/// </summary>
	[Fact]
	public void HelicopterStartsClimbsFliesAlongItsHeadingThenLandsAndShutsDown() {
		Motor rotor;
		Helicopter heli = Helicopter(out rotor);
		Transform t = heli.transform;
		Host.SetKey(KeyCode.UpArrow, true);
		Host.RunFrames(2);
		Assert.True(rotor.on);
		Assert.Equal(0f, t.position.y);
		Host.RunSeconds(1.5f);
		// After 1.5 s it holds at maxHeight 4, pitched 30..70 degrees forward and moving along +x.
		Assert.Equal(4f, t.position.y, 3);
		Assert.InRange(Angle(t), 30f, 70f);
		Assert.True(t.position.x > 1f);
		Assert.Equal(0f, t.position.z, 1);

		Host.SetKey(KeyCode.UpArrow, false);
		Host.SetKey(KeyCode.E, true);
		Host.RunSeconds(0.5f);
		Host.SetKey(KeyCode.E, false);
		Host.RunFrames(1);
		float heading = t.eulerAngles.y;
		// Half a second of right pedal turns it past 100 degrees from its starting 90. Its path
		// over the ground then stays within 2 degrees of that heading.
		Assert.True(heading > 100f);
		Vector3 before = t.position;
		Host.RunSeconds(0.5f);
		Vector3 flown = Vector3.ProjectOnPlane(t.position - before, Vector3.up);
		Assert.InRange(Mathf.DeltaAngle(heading, Quaternion.LookRotation(flown).eulerAngles.y), -2f, 2f);

		// With no input for 7 s it lands level with its heading kept, and the rotor stops.
		Host.RunSeconds(7f);
		Assert.False(rotor.on);
		Assert.InRange(t.position.y, 0f, 0.2f);
		Assert.Equal(0f, Angle(t), 2);
		Assert.Equal(heading, t.eulerAngles.y, 1);
	}

	// A collective lever held up climbs, held down sinks; it reports its angle every frame.
	[Fact]
	public void HelicopterClimbsOnTheRaisedCollectiveAndSinksOnTheLoweredOne() {
		Motor rotor;
		Helicopter heli = Helicopter(out rotor);
		// Ninety frames at a collective of 30 bring it to height 4; thirty frames at -15 then
		// bring it below 1.
		for (int i = 0; i < 120; i++) {
			heli.SendMessage("OnCollective", i < 90 ? 30f : -15f);
			Host.RunFrames(1);
			if (i == 89)
				Assert.Equal(4f, heli.transform.position.y, 3);
		}
		Assert.True(heli.transform.position.y < 1f);
	}

	/// <summary>A drone on the ground, flying from 0 to 3 high, with its propeller and steering part.</summary>
	static Drone Drone(out Motor propeller) {
		Drone drone;
		using (Host.Suspend()) {
			GameObject go = new GameObject("Drone");
			go.AddComponent<PrepRigidbody>();
			go.AddComponent<Disassemble>();
			drone = go.AddComponent<Drone>();
			drone.forwardDirection = Vector3.forward;
			drone.steerMultiplier = 1;
			drone.maxHeight = 3;
			drone.topSpeed = 10;
			drone.steering = Surface("Steering", go.transform).gameObject;
			propeller = Child("Propeller", go.transform).gameObject.AddComponent<Motor>();
			drone.propellers = new[] { propeller.gameObject };
			Button("ForwardArrow", KeyCode.UpArrow, go);
			Button("RightArrow", KeyCode.RightArrow, go);
		}
		return drone;
	}

	[Fact]
	public void DroneRisesFliesTiltedLandsAndRunsItsPropellersOnlyInTheAirOrWhenSteered() {
		Motor propeller;
		Drone drone = Drone(out propeller);
		Transform t = drone.transform;
		Host.SetKey(KeyCode.UpArrow, true);
		Host.RunSeconds(1f);
		Assert.True(propeller.on);
		Assert.Equal(3f, t.position.y, 2);
		Assert.True(Angle(t) > 20f);
		Assert.True(t.position.z > 0.5f);

		Host.SetKey(KeyCode.UpArrow, false);
		Host.RunSeconds(2f);
		Assert.InRange(t.position.y, 0f, 0.1f);
		Assert.False(propeller.on);

		// On the ground, the right arrow alone restarts the propeller and turns the steering part,
		// but the drone stays on the ground.
		Host.SetKey(KeyCode.RightArrow, true);
		Host.RunSeconds(0.5f);
		Assert.True(propeller.on);
		Assert.True(Angle(drone.steering.transform) > 0.5f);
		Assert.InRange(t.position.y, 0f, 0.1f);
	}

	/// <summary>
	/// Every vehicle and the mannequin is a listener of one LinkedCrash, so a single hit in the
	/// zone must take all of them apart.
	/// </summary>
	[Fact]
	public void LinkedCrashStopsAndTakesApartTheJetHelicopterDroneHoverboardAndMannequin() {
		FighterJet jet = Jet();
		Motor rotor, propeller;
		Helicopter heli = Helicopter(out rotor);
		Drone drone = Drone(out propeller);
		Hoverboard board;
		Disassemble head, seat, skid, cabin, fender;
		GameObject rock, zone;
		using (Host.Suspend()) {
			board = new GameObject("Hoverboard").AddComponent<Hoverboard>();
			board.tankBody = board.gameObject;
			board.carUpAxis = Vector3.up;
			board.leftLight = Child("LeftLight", board.transform).gameObject.AddComponent<LED>();
			board.rightLight = Child("RightLight", board.transform).gameObject.AddComponent<LED>();
			board.leftLight.on = board.rightLight.on = true;
			board.wheels = new[] { new Hoverboard.HoverboardWheel { wheel = Part("BoardWheel", board.transform), isDriveWheel = true } };
			Transform car = new GameObject("Crash car").transform;
			MannequinCrashTest mannequin = Child("Mannequin", car).gameObject.AddComponent<MannequinCrashTest>();
			head = Part("MannequinHead", mannequin.transform);
			seat = Part("Seat", car);
			skid = Part("Skid", heli.transform);
			// Only the skid gets threshold 5; the cabin keeps its default, and the two hits at
			// speed 10 at the end tell them apart.
			skid.collisionThreshold = 5;
			cabin = Part("Cabin", heli.transform);
			zone = new GameObject("Crash zone");
			// The zone stands at x 1000, away from the rock at the origin and the vehicles, so the
			// crash fires only once the rock is moved there.
			zone.transform.position = new Vector3(1000, 0, 0);
			zone.AddComponent<BoxCollider>();
			rock = new GameObject("Rock");
			rock.AddComponent<BoxCollider>();
			fender = Part("Fender", zone.transform);
			LinkedCrash crash = zone.AddComponent<LinkedCrash>();
			crash.onCollisionWith = new[] { rock };
			crash.disassembleThese = new[] { fender.gameObject };
			crash.listeners = new[] { jet.gameObject, heli.gameObject, drone.gameObject, board.gameObject, mannequin.gameObject };
		}
		// The drone is lifted to 2 so that it is in the air before the crash.
		drone.transform.position = new Vector3(0, 2, 0);
		Throttle(1f);
		heli.SendMessage("OnForwardArrow", 0.1f);
		drone.SendMessage("OnForwardArrow", 0.1f);
		Host.RunSeconds(0.3f);
		// Before the crash all of these are running: rotor, propeller and hoverboard.
		Assert.True(rotor.on && propeller.on && board.isOn);
		Assert.True(drone.transform.position.y > 0.1f);

		rock.transform.position = zone.transform.position;
		Host.RunSeconds(0.1f);
		Assert.Equal(DisassembleState.Disassembled, fender.GetDisassembleState());
		Assert.Equal(DisassembleState.Disassembled, State(jet));
		Assert.False(Find(jet, "Exhaust").gameObject.activeSelf);
		Assert.Equal(DisassembleState.Disassembled, State(heli));
		Assert.False(rotor.on);
		Assert.Equal(DisassembleState.Disassembled, State(drone));
		Assert.False(propeller.on);
		Assert.False(board.isOn || board.leftLight.on || board.rightLight.on);
		// A touch after the crash does not switch the board back on.
		board.OnLinkedTouch(true);
		Assert.False(board.isOn);
		Assert.Equal(DisassembleState.Disassembled, head.GetDisassembleState());
		// Only the mannequin listens to the crash, so its head comes apart while the car seat, on
		// no list, stays whole.
		Assert.Equal(DisassembleState.Assembled, seat.GetDisassembleState());

		// The wreck lands: the helicopter's body hears the hits and passes the skid's on; it can break, the cabin cannot.
		Collider ground = new GameObject("Ground").AddComponent<BoxCollider>();
		// A 10-unit downward hit breaks the skid, which has threshold 5, but not the cabin.
		Host.Collide(skid.GetComponent<Collider>(), ground, new Vector3(0, -10, 0), skid.transform.position);
		Host.Collide(cabin.GetComponent<Collider>(), ground, new Vector3(0, -10, 0), cabin.transform.position);
		Assert.Equal(DisassembleState.Disassembled, skid.GetDisassembleState());
		Assert.Equal(DisassembleState.Assembled, cabin.GetDisassembleState());
	}
}
