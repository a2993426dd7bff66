/*
 * Tests the vehicle, launcher and bomb components by building each one in code from GameObjects,
 * parts and inactive shell templates. Each test then drives it with the same messages the controls
 * send and steps the Host clock by frames or seconds. The helpers at the top supply silent clips,
 * Listener objects that record what a vehicle forwards to its linked objects, and shell templates
 * whose active clones Flying counts. Each Fact checks physics, sound, state and printed
 * achievement text at fixed points on its timeline, so the order of sends and waits in a test is
 * part of what it verifies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Issue 8, jobs 6 to 13.</summary>
public class VehicleTests : GameTest {
	// Hears what a vehicle or launcher sends to the objects linked to it.
	sealed class Listener : MonoBehaviour {
		/// <summary>
		/// Launch notifications in the order they arrived; tests compare the whole sequence, so one
		/// extra or missing call fails them.
		/// </summary>
		public readonly List<string> heard = new List<string>();
		/// <summary>
		/// Only the latest angle survives, because each OnLinkedRotation overwrites it; tests read
		/// it right after a send or after frames have run.
		/// </summary>
		public float rotation;

		void OnLinkedRotation(float angle) { rotation = angle; }
		/// <summary>
		/// Each handler appends a fixed word, so a burst reads back as a list like Launch, Begin,
		/// Launch, Launch, Complete.
		/// </summary>
		void OnLaunchBegin() { heard.Add("Begin"); }
		void OnLaunch() { heard.Add("Launch"); }
		void OnLaunchComplete() { heard.Add("Complete"); }
		void OnLaunchEmpty() { heard.Add("Empty"); }
	}

	/// <summary>
	/// Mono at 1000 samples per second, so the sample count equals seconds × 1000 and the clip
	/// lasts the given seconds: Clip("Engine", 30f) gives 30000 samples, or 30 s. The int cast
	/// drops any fraction of a millisecond.
	/// </summary>
	static AudioClip Clip(string name, float seconds = 1f) {
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	// A control's message by name with the seconds held, as ControlUI sends it.
	static void Send(Component target, string message, float value) {
		// The cast to object binds the object-taking SendMessage overload, so the receiver gets
		// the float as its argument.
		target.SendMessage(message, (object)value);
	}

	static Listener Linked(string name) {
		// Each call makes a new named GameObject, so every linked object a vehicle writes to has
		// its own Listener.
		return new GameObject(name).AddComponent<Listener>();
	}

	static int Count(string text, string part) {
		// Splitting on the part gives one more piece than there are matches, so "aXbXc" split on
		// "X" gives 3 pieces and a count of 2. Text without the part, including an empty string,
		// counts 0.
		return text.Split(part).Length - 1;
	}

	// An inactive template, as a scene holds one for cloning.
	static GameObject Shell(string name, Vector3 position) {
		// Clones are counted through their Projectile component, so the template needs one; its
		// own copy stays out of the count because the object is inactive.
		GameObject shell = new GameObject(name);
		shell.AddComponent<Rigidbody>().useGravity = false;
		shell.AddComponent<BoxCollider>();
		shell.AddComponent<Projectile>().velocity = new Vector3(0f, 0f, 20f);
		shell.transform.position = position;
		// Deactivated after all components are set, so the template never runs and
		// FindObjectsOfType skips it.
		shell.SetActive(false);
		return shell;
	}

	static Projectile[] Flying() {
		// FindObjectsOfType returns only active objects by default, so the count covers launched
		// shells but not the inactive templates.
		return UnityEngine.Object.FindObjectsOfType<Projectile>();
	}

	// Tank (job 6)

	static Tank BuildTank() {
		// Everything is built inside the using block; returning from inside it still disposes the
		// Host.Suspend scope before the caller runs any frames.
		using (Host.Suspend()) {
			GameObject root = new GameObject("Tank");
			Disassemble body = Part("TankBody", 8);
			// Only the body gets a Rigidbody, with gravity off, so the speeds the tests read come
			// from the tank's own drive and recoil.
			body.gameObject.AddComponent<Rigidbody>().useGravity = false;
			body.gameObject.AddComponent<CollisionSound>();
			Disassemble turret = Part("Turret", 8);
			GameObject gun = new GameObject("Barrel");
			// The barrel's Animator is the one the fire test inspects for the GunBarrelFire state
			// and resets to Idle.
			gun.AddComponent<Animator>();
			gun.transform.SetParent(turret.transform);
			GameObject blast = new GameObject("Blast");
			blast.AddComponent<ParticleSystem>();
			blast.SetActive(false);
			Tank tank = root.AddComponent<Tank>();
			tank.tankBody = body.gameObject;
			// Two drive wheels of radius 0.5 are marked left and right, followed by two track
			// entries; tests read the tracks at indexes 2 and 3, so the order matters.
			tank.wheels = new Tank.TankWheel[] {
				new Tank.TankWheel { wheel = Part("WheelL", 8), rotateDirection = Vector3.right, radius = 0.5f, isDriveWheel = true, leftOrRight = Vector3.left },
				new Tank.TankWheel { wheel = Part("WheelR", 8), rotateDirection = Vector3.right, radius = 0.5f, isDriveWheel = true, leftOrRight = Vector3.right },
				new Tank.TankWheel { wheel = Part("TrackL", 8), isTrack = true },
				new Tank.TankWheel { wheel = Part("TrackR", 8), isTrack = true, leftOrRight = Vector3.right }
			};
			// Every wheel gets a Listener, so the tests can read the last angle the tank sent to
			// each track.
			foreach (Tank.TankWheel wheel in tank.wheels)
				wheel.wheel.gameObject.AddComponent<Listener>();
			tank.forwardDirection = Vector3.forward;
			tank.carUpAxis = Vector3.up;
			tank.accelerationMultiplier = 10f;
			tank.prerequisites = new Disassemble[0];
			// The breech is the only gun prerequisite; the flipped-tank test takes it apart to
			// check that the gun stops firing.
			tank.gunPrerequisites = new Disassemble[] { Part("Breech", 4) };
			tank.steering = Linked("Steering").gameObject;
			tank.gunAnimator = gun;
			tank.gunExplosion = blast;
			tank.gunSound = Clip("Bang");
			tank.loadingSound = root.AddComponent<AudioSource>();
			tank.loadingSound.clip = Clip("Load");
			// The shell template starts at (0, 1, 3) and moves along +z at 20, which points it at
			// the shack placed at z = 20.
			tank.projectilePrefab = Shell("TankShell", new Vector3(0f, 1f, 3f));
			tank.turret = turret;
			return tank;
		}
	}

	[Fact]
	public void TankDrivesSteersAimsFiresWithRecoilAndRearms() {
		Tank tank = BuildTank();
		Rigidbody body = tank.tankBody.GetComponent<Rigidbody>();
		GameObject shack = new GameObject("Shack");
		shack.AddComponent<BoxCollider>();
		shack.transform.position = new Vector3(0f, 1f, 20f);
		// A 4-unit cube centred on (0, 1, 20) in the shell's path, registered as the tank's
		// shackCollider.
		shack.transform.localScale = new Vector3(4f, 4f, 4f);
		tank.shackCollider = shack.GetComponent<Collider>();
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		camera.gameObject.tag = "MainCamera";
		// The main camera sits at the shack's centre; the test expects the shot to print the
		// SUICIDE achievement with the camera there.
		camera.transform.position = shack.transform.position;
		// One frame runs before any input, so messages arrive after the components have started.
		Host.RunFrames(1);

		Send(tank, "OnForwardArrow", 0.5f);
		Host.RunSeconds(1f);
		// Holding forward at 0.5 for one second with accelerationMultiplier 10 is expected to give
		// a forward speed between 9 and 11.
		Assert.InRange(body.velocity.z, 9f, 11f);
		Listener outer = tank.wheels[2].wheel.GetComponent<Listener>(), inner = tank.wheels[3].wheel.GetComponent<Listener>();
		// Track angles are taken after the forward run, so the turn below can be judged by which
		// track keeps rising and which falls back.
		float outerRun = outer.rotation, innerRun = inner.rotation;
		Assert.True(outerRun > 1f);
		Send(tank, "OnForwardArrow", 0f);
		Send(tank, "OnRightArrow", 0.5f);
		Host.RunFrames(3);
		// A right arrow held at 0.5 is expected to send exactly 1 to the steering object within
		// three frames.
		Assert.Equal(1f, tank.steering.GetComponent<Listener>().rotation);
		Assert.True(body.angularVelocity.y > 0f);
		// The right turn gives a positive yaw rate, with the left track's angle still rising while
		// the right track's drops below its earlier value.
		Assert.True(outer.rotation > outerRun && inner.rotation < innerRun);

		Send(tank, "OnRightArrow", 0f);
		// The body is stopped so the speed after firing is the recoil alone, expected to be
		// exactly 5.
		body.velocity = Vector3.zero;
		Send(tank, "OnJoystickRotation", 60f);
		// A joystick rotation of 60 is expected to turn the turret to a yaw of about 1 degree at
		// once, with no frames run.
		Assert.InRange(tank.turret.transform.eulerAngles.y, 0.9f, 1.1f);

		// Printed returns whatever was printed while the lambda ran, so the achievement text of
		// the shot is captured.
		string printed = Printed(() => {
			Send(tank, "OnFire", 0.5f);
			Host.RunFrames(2);
		});
		Assert.Single(Flying());
		Assert.Equal(5f, body.velocity.magnitude, 3);
		Assert.True(tank.loadingSound.isPlaying);
		Assert.Contains("Achievement unlocked: SUICIDE", printed);
		Animator gun = tank.gunAnimator.GetComponent<Animator>();
		Host.RunFrames(3);
		// Three more frames with the barrel animation still running leave a single shell, so the
		// gun has not refired.
		Assert.Single(Flying());
		gun.Play("Idle");
		// After the barrel is forced back to Idle, two frames are enough for a second shell and
		// for the animator to be back in GunBarrelFire.
		Host.RunFrames(2);
		Assert.Equal(2, Flying().Length);
		Assert.True(gun.enabled && gun.GetCurrentAnimatorStateInfo(0).IsName("GunBarrelFire"));
	}

	[Fact]
	public void FlippedTankUnlocksTurtleOnceAndItsBodyClangs() {
		Tank tank = BuildTank();
		AudioSource clang = tank.tankBody.AddComponent<AudioSource>();
		clang.clip = Clip("Clang");
		Collider body = tank.tankBody.GetComponent<Collider>(), ground = new GameObject("Ground").AddComponent<BoxCollider>();
		// Reads the list behind the AudioSource's non-public oneShots field by reflection, so the
		// test can see which clips were played as one-shots.
		List<AudioClip> played = (List<AudioClip>)typeof(AudioSource).GetField("oneShots", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(clang);
		Host.RunFrames(2);
		Host.Collide(body, ground, new Vector3(0f, -5f, 0f), Vector3.zero);
		// While the tank is upright, a collision with the ground adds nothing to the list.
		Assert.Empty(played);
		tank.tankBody.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
		// Five frames upside down must print the achievement exactly once, not once per frame.
		string printed = Printed(() => Host.RunFrames(5));
		Assert.Equal(1, Count(printed, "TURTLETANK"));
		Host.Collide(body, ground, new Vector3(0f, -5f, 0f), Vector3.zero);
		// Once flipped, the same collision plays the body's clang clip exactly once.
		Assert.Equal(new[] { clang.clip }, played);

		tank.gunPrerequisites[0].OnDisassemble();
		tank.gunPrerequisites[0].OnDisassemble();
		// After the breech has received OnDisassemble twice, a fire order is expected to launch no
		// shell.
		Send(tank, "OnFire", 0.5f);
		Host.RunFrames(2);
		Assert.Empty(Flying());
	}

	// Boat (job 7)

	static Boat BuildBoat(out Disassemble hull) {
		using (Host.Suspend()) {
			GameObject go = new GameObject("Boat");
			go.AddComponent<PrepRigidbody>();
			// The 30 s engine clip outlasts every wait in the boat tests, so isPlaying reflects
			// the boat's own start and stop.
			go.AddComponent<AudioSource>().clip = Clip("Engine", 30f);
			Boat boat = go.AddComponent<Boat>();
			Boat.Propeller[] propellers = new Boat.Propeller[3];
			for (int i = 0; i < 3; i++) {
				Disassemble propeller = Part("Propeller" + i, 4);
				propeller.transform.SetParent(go.transform);
				// Propellers sit at x = −1, 0 and 1, two units behind the centre, parented to the
				// boat.
				propeller.transform.localPosition = new Vector3(i - 1f, 0f, -2f);
				propellers[i] = new Boat.Propeller { propeller = propeller, rotateDirection = Vector3.forward };
			}
			boat.leftPropeller = propellers[0];
			boat.centerPropeller = propellers[1];
			boat.rightPropeller = propellers[2];
			boat.rudder = Part("Rudder", 4);
			boat.rudder.transform.SetParent(go.transform);
			boat.rudder.transform.localPosition = new Vector3(0f, 0f, -2.5f);
			boat.forwardDirection = Vector3.forward;
			boat.boatUpAxis = Vector3.up;
			hull = Part("Hull", 4);
			// The hull is the boat's only prerequisite; it is handed back through the out
			// parameter so tests can take it apart.
			boat.prerequisites = new Disassemble[] { hull };
			boat.steering = Linked("Wheel").gameObject;
			boat.leftThrottleObj = Linked("LeftThrottle").gameObject;
			boat.rightThrottleObj = Linked("RightThrottle").gameObject;
			return boat;
		}
	}

	[Fact]
	public void BoatThrottlesPushAndTurnItUntilItStopsForGood() {
		// The hull comes back through BuildBoat's out parameter so the test can disassemble it
		// later.
		Disassemble hull;
		Boat boat = BuildBoat(out hull);
		Host.RunFrames(1);
		Send(boat, "OnForwardArrow", 1f);
		// Forward held for 1 is expected to set the left throttle object to 5 at once, with no
		// frames run.
		Assert.Equal(5f, boat.leftThrottleObj.GetComponent<Listener>().rotation);
		Host.RunSeconds(1f);
		// The Rigidbody is looked up only after frames have run; BuildBoat added a PrepRigidbody,
		// not a Rigidbody.
		Rigidbody body = boat.GetComponent<Rigidbody>();
		Assert.True(body.velocity.z > 0f);
		Assert.True(boat.GetComponent<AudioSource>().isPlaying);
		// While the boat runs, the left propeller's collider is expected to be off.
		Assert.False(boat.leftPropeller.propeller.GetComponent<Collider>().enabled);

		Send(boat, "OnLeftThrottleRotation", 60f);
		Send(boat, "OnRightThrottleRotation", 20f);
		// Left throttle at 60 against right at 20 is expected to yaw the boat to a positive
		// angular velocity within a second.
		Host.RunSeconds(1f);
		Assert.True(body.angularVelocity.y > 0f);

		hull.OnDisassemble();
		hull.OnDisassemble();
		Host.RunFrames(2);
		// With the hull taken apart, the boat turns off, loses its Rigidbody and stops its engine
		// sound.
		Assert.False(boat.canOn);
		Assert.Null(boat.GetComponent<Rigidbody>());
		Assert.False(boat.GetComponent<AudioSource>().isPlaying);
		Send(boat, "OnLeftThrottleRotation", 100f);
		Host.RunFrames(5);
		// A throttle change after the boat stops must not bring the Rigidbody back.
		Assert.Null(boat.GetComponent<Rigidbody>());
	}

	[Fact]
	public void BoatRunsOnOnePropellerAndStopsWhenTheLastComesOff() {
		Disassemble hull;
		Boat boat = BuildBoat(out hull);
		Host.RunFrames(1);
		// Throttle is set before the propellers come off, so the boat is running when only the
		// right propeller remains.
		Send(boat, "OnLeftThrottleRotation", 50f);
		foreach (Disassemble propeller in new[] { boat.leftPropeller.propeller, boat.centerPropeller.propeller }) {
			propeller.OnDisassemble();
			propeller.OnDisassemble();
		}
		Host.RunFrames(3);
		Assert.True(boat.canOn);
		Assert.NotNull(boat.GetComponent<Rigidbody>());
		// One OnDisassemble on the last propeller is enough here for the boat to turn off and drop
		// its Rigidbody within two frames.
		boat.rightPropeller.propeller.OnDisassemble();
		Host.RunFrames(2);
		Assert.False(boat.canOn);
		Assert.Null(boat.GetComponent<Rigidbody>());
	}

	// Submarine (job 8)

	static Submarine BuildSubmarine(params GameObject[] tubes) {
		using (Host.Suspend()) {
			GameObject go = new GameObject("Submarine");
			// Drag 5 on the PrepRigidbody is what the throttle and dive tests run with.
			PrepRigidbody prep = go.AddComponent<PrepRigidbody>();
			prep.drag = 5f;
			go.AddComponent<AudioSource>().clip = Clip("Engine", 30f);
			go.AddComponent<Buoyancy>();
			Submarine sub = go.AddComponent<Submarine>();
			sub.leftPropeller = new Submarine.Propeller { propeller = Part("PropellerL", 4) };
			sub.rightPropeller = new Submarine.Propeller { propeller = Part("PropellerR", 4) };
			sub.rudder = Part("Rudder", 4);
			sub.forwardDirection = Vector3.forward;
			sub.boatUpAxis = Vector3.up;
			sub.prerequisites = new Disassemble[0];
			Disassemble plane = Part("DivingPlane", 4);
			plane.gameObject.AddComponent<Listener>();
			sub.divingPlanes = new GameObject[] { plane.gameObject };
			sub.torpedoTubes = tubes;
			// One door per tube, made in the same order, so door i belongs to tube i.
			sub.torpedoDoors = new GameObject[tubes.Length];
			for (int i = 0; i < tubes.Length; i++)
				sub.torpedoDoors[i] = Part("Door" + i, 4).gameObject;
			sub.torpedoDoorSound = Clip("Door");
			sub.bubbles = new GameObject[0];
			sub.cameraMovers = new GameObject[0];
			sub.minDepth = -1f;
			// minDepth −1 and maxDepth −5; the dive test expects the sub to end between −8 and −5.
			sub.maxDepth = -5f;
			sub.SetWaterFogCamera(new GameObject("Camera").AddComponent<WaterFog>());
			return sub;
		}
	}

	[Fact]
	public void SubmarineOpensItsTubeFiresThroughTheLauncherClosesAndSinksWhenTakenApart() {
		Disassemble tube = Part("Tube", 4);
		ProjectileLauncher launcher = tube.gameObject.AddComponent<ProjectileLauncher>();
		launcher.projectilePrefab = Shell("Torpedo", Vector3.zero);
		launcher.launchBlast = new ParticleSystem[0];
		Submarine sub = BuildSubmarine(tube.gameObject);
		GameObject bubbles = new GameObject("Bubbles");
		bubbles.SetActive(false);
		sub.bubbles = new GameObject[] { bubbles };
		sub.metalGroanSound = Clip("Groan");
		sub.GetComponent<PrepRigidbody>().useGravity = true;
		Collider door = sub.torpedoDoors[0].GetComponent<Collider>();
		Host.RunFrames(1);

		sub.SendMessage("OnFireTorpedo");
		// The door's collider goes off as soon as the fire message arrives.
		Assert.False(door.enabled);
		Host.RunSeconds(0.9f);
		Assert.Empty(Flying());
		Host.RunSeconds(0.2f);
		// No torpedo by 0.9 s but one by 1.1 s, so the launch falls inside that window while the
		// door stays open.
		Assert.Single(Flying());
		Assert.False(door.enabled);
		Host.RunSeconds(1f);
		// About a second after the launch, the door's collider is on again.
		Assert.True(door.enabled);

		Disassemble hull = Part("Hull", 4);
		// The sub listens to this separate hull part, so taking the part off reaches the sub.
		hull.listeners = new GameObject[] { sub.gameObject };
		hull.OnDisassemble();
		hull.OnDisassemble();
		Host.RunSeconds(1f);
		Assert.False(sub.canOn);
		Assert.False(sub.GetComponent<Buoyancy>().enabled);
		Assert.True(bubbles.activeSelf);
		Assert.True(sub.transform.position.y < -0.5f);
		// Once sinking, the sub turns off, disables Buoyancy, shows its bubbles and drops below
		// −0.5 in a second. It also leaves no sub colliders in the water fog.
		Assert.Empty(sub.waterFog.subColliders);
	}

	[Fact]
	public void SubmarineIgnoresFireWhileItsDoorClosesBehindATubeThatCameOff() {
		Disassemble tube = Part("Tube", 4);
		Submarine sub = BuildSubmarine(tube.gameObject);
		Collider door = sub.torpedoDoors[0].GetComponent<Collider>();
		Host.RunFrames(1);
		sub.SendMessage("OnFireTorpedo");
		Host.RunSeconds(1.2f);
		// The tube comes off 1.2 s after the first order, after the launch but before the door has
		// closed.
		TakeOff(tube);
		sub.SendMessage("OnFireTorpedo");
		Host.RunSeconds(1f);
		// The second fire order is ignored, so the door still closes within a second.
		Assert.True(door.enabled);
	}

	[Fact]
	public void SubmarineThrottlesPushAlikeAndItsDiveStopsAtMaxDepth() {
		Submarine sub = BuildSubmarine();
		Host.RunFrames(1);
		Send(sub, "OnLeftThrottleRotation", 60f);
		Host.RunSeconds(1f);
		Rigidbody body = sub.GetComponent<Rigidbody>();
		float leftOnly = body.velocity.z;
		Send(sub, "OnLeftThrottleRotation", 0f);
		Send(sub, "OnRightThrottleRotation", 60f);
		body.velocity = Vector3.zero;
		Host.RunSeconds(1f);
		// Left throttle alone and right throttle alone must give the same forward speed to three
		// decimals, each measured from rest over one second.
		Assert.Equal(leftOnly, body.velocity.z, 3);
		Send(sub, "OnSteeringRotation", 30f);
		body.velocity = Vector3.zero;
		Host.RunSeconds(1f);
		// A steering rotation of 30 must not push the sub backwards.
		Assert.True(body.velocity.z >= 0f);

		Send(sub, "OnSteeringRotation", 0f);
		Send(sub, "OnDivingRotation", 10f);
		// A diving rotation of 10 is expected to set the plane object to 330 at once.
		Assert.Equal(330f, sub.divingPlanes[0].GetComponent<Listener>().rotation);
		Host.RunSeconds(4f);
		// Four seconds of diving leave the sub between −8 and −5, near maxDepth.
		Assert.InRange(sub.transform.position.y, -8f, -5f);
	}

	// Sinking liner (job 9)

	[Fact]
	public void LinerStopsTiltsBreaksAndSinksInStagesOnce() {
		Titanic liner;
		Disassemble hull, keel, funnel;
		ParticleSystem steam;
		using (Host.Suspend()) {
			GameObject go = new GameObject("Titanic");
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<AudioSource>().clip = Clip("Creak", 100f);
			Boat boat = go.AddComponent<Boat>();
			// One Propeller instance fills all three slots.
			boat.leftPropeller = boat.centerPropeller = boat.rightPropeller = new Boat.Propeller { propeller = Part("Propeller", 4) };
			boat.prerequisites = new Disassemble[0];
			hull = Part("Hull", 4);
			// Both hull and keel report to the liner's object, which holds the Boat and the
			// Titanic components.
			hull.listeners = new GameObject[] { go };
			keel = Part("Keel", 4);
			keel.listeners = new GameObject[] { go };
			funnel = Part("Funnel", 4);
			steam = new GameObject("Steam").AddComponent<ParticleSystem>();
			steam.gameObject.SetActive(false);
			liner = go.AddComponent<Titanic>();
			liner.titanicController = boat;
			liner.rotationSinkRate = new Vector3(0f, 0f, 2f);
			liner.limitBeforeFloat = new Vector3(0f, 0f, 5f);
			liner.rotationSinkRateStern = new Vector3(0f, 0f, 4f);
			liner.translationFloatRate = new Vector3(0f, 0.1f, 0f);
			liner.limitBeforeSink = new Vector3(0f, 0f, 10f);
			liner.breakSounds = new AudioClip[] { Clip("Crack") };
			liner.breakEmitters = new ParticleSystem[] { steam };
			liner.breakDisassembles = new GameObject[] { funnel.gameObject };
			liner.translationSinkRate = new Vector3(0f, -1f, 0f);
			liner.inverseRotationSinkRate = new Vector3(0f, 0f, -1f);
			liner.translationSinkLimit = new Vector3(0f, -3f, 0f);
		}
		Host.RunFrames(1);
		hull.OnDisassemble();
		hull.OnDisassemble();
		// Every step is 0.1 s. The hull goes first, then the keel after 10 s.
		Host.RunSeconds(10f, 0.1f);
		keel.OnDisassemble();
		keel.OnDisassemble();
		Host.RunSeconds(4.5f, 0.1f);
		// 4.5 s after the keel, the liner is still at stage 0 and keeps its Rigidbody.
		Assert.Equal(0, liner.sinkingStage);
		Assert.NotNull(liner.GetComponent<Rigidbody>());

		Host.RunSeconds(1f, 0.1f);
		Assert.Equal(1, liner.sinkingStage);
		Assert.False(liner.titanicController.canOn);
		Assert.Null(liner.GetComponent<Rigidbody>());
		Assert.True(liner.GetComponent<AudioSource>().isPlaying);
		// By 5.5 s it is at stage 1: the boat is off, the Rigidbody is gone, the creak plays and
		// the liner has tilted to a positive z angle.
		Assert.True(liner.transform.localEulerAngles.z > 0f);

		Host.RunSeconds(4f, 0.1f);
		Assert.Equal(2, liner.sinkingStage);
		// At stage 2 the break takes apart the funnel listed in breakDisassembles and starts the
		// steam emitter.
		Assert.True(funnel.GetDisassembled());
		Assert.True(steam.isPlaying);
		Host.RunSeconds(4f, 0.1f);
		Assert.Equal(3, liner.sinkingStage);
		// At stage 3 the liner is below −3, the level of translationSinkLimit, and its sound has
		// stopped.
		Assert.True(liner.transform.position.y < -3f);
		Assert.False(liner.GetComponent<AudioSource>().isPlaying);
		Host.RunSeconds(3f, 0.1f);
		// Three seconds later no object named "Break sound" remains.
		Assert.Null(GameObject.Find("Break sound"));
	}

	// Hoverboard and train (job 10)

	static LED Lamp(string name) {
		GameObject go = new GameObject(name);
		go.AddComponent<Light>();
		LED led = go.AddComponent<LED>();
		// Lamps start on, so the board turning them off and back on shows up in the checks.
		led.on = true;
		return led;
	}

	static Train BuildTrain() {
		GameObject engine = new GameObject("Train");
		engine.AddComponent<AudioSource>().clip = Clip("Chug", 30f);
		Train train = engine.AddComponent<Train>();
		train.wheels = new Train.CarWheel[] { new Train.CarWheel { wheel = Part("TrainWheel", 4), rotateDirection = Vector3.right, radius = 0.05f, isDriveWheel = true } };
		train.topSpeed = 5f;
		train.forwardDirection = Vector3.forward;
		train.prerequisites = new Disassemble[0];
		train.carUpAxis = Vector3.up;
		// Same wheel and throttle setup as the other vehicles. The train's top speed is 5 and its
		// only drive wheel has radius 0.05.
		train.accelerationMultiplier = 0.05f;
		train.frontThrottleObj = Linked("FrontThrottle").gameObject;
		train.rearThrottleObj = Linked("RearThrottle").gameObject;
		return train;
	}

	[Fact]
	public void HoverboardAndTrainSwitchDriveOnTheirWheelsAndTheTrainFlips() {
		Hoverboard board;
		Train train;
		using (Host.Suspend()) {
			GameObject deck = new GameObject("Deck");
			GameObject go = new GameObject("Hoverboard");
			go.AddComponent<AudioSource>().clip = Clip("Motor", 30f);
			board = go.AddComponent<Hoverboard>();
			board.tankBody = deck;
			board.leftLight = Lamp("LeftLight");
			board.rightLight = Lamp("RightLight");
			Disassemble wheel = Part("BoardWheel", 4);
			wheel.transform.SetParent(deck.transform);
			board.wheels = new Hoverboard.HoverboardWheel[] {
				new Hoverboard.HoverboardWheel { wheel = wheel, rotateDirection = Vector3.right, radius = 0.1f, isDriveWheel = true }
			};
			board.topSpeed = 5f;
			board.forwardDirection = Vector3.forward;
			board.prerequisites = new Disassemble[0];
			board.rotationPoint = deck.transform;
			board.carUpAxis = Vector3.up;
			board.motorStartSound = Clip("Start");
			board.onSound = Clip("On");

			train = BuildTrain();
		}
		Host.RunFrames(1);

		board.SendMessage("OnLinkedTouch", (object)false);
		// Touch released: the lights go off, and held forward does not move the deck.
		Assert.False(board.leftLight.GetComponent<Light>().enabled);
		Send(board, "OnForwardArrow", 0.5f);
		Host.RunSeconds(0.5f);
		Assert.Equal(Vector3.zero, board.tankBody.transform.position);
		board.SendMessage("OnLinkedTouch", (object)true);
		// Touch pressed again turns both lights on, and the same forward input then moves the deck
		// more than a unit and turns its wheel.
		Assert.True(board.leftLight.on && board.rightLight.on);
		Send(board, "OnForwardArrow", 0.5f);
		Host.RunSeconds(0.5f);
		Assert.True(board.tankBody.transform.position.z > 1f);
		Assert.NotEqual(Quaternion.identity, board.wheels[0].wheel.transform.localRotation);
		Assert.True(board.GetComponent<AudioSource>().isPlaying);

		Send(train, "OnForwardArrow", 2f);
		// Forward held for 2 sets the rear throttle object to −10, and the train then moves
		// forward under its chug sound.
		Assert.Equal(-10f, train.rearThrottleObj.GetComponent<Listener>().rotation);
		Host.RunSeconds(1f);
		Assert.True(train.transform.position.z > 1f);
		Assert.True(train.GetComponent<AudioSource>().isPlaying);
		train.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
		string printed = Printed(() => Host.RunFrames(5));
		// Five frames upside down must print TURTLETRAIN exactly once.
		Assert.Equal(1, Count(printed, "TURTLETRAIN"));
	}

	[Fact]
	public void TrainRearThrottleSetAsTheArrowsLeaveItKeepsTheTrainGoingForward() {
		Train train = BuildTrain();
		Host.RunFrames(1);
		// The rear throttle alone, set to −10, moves the train forward.
		Send(train, "OnRearThrottleRotation", -10f);
		Host.RunSeconds(1f);
		Assert.True(train.transform.position.z > 1f);
		Send(train, "OnForwardArrow", 0.2f);
		// The expected values fit a rate of −5 per second of forward held, starting from the rear
		// throttle's −10: −10 − 0.2 × 5 = −11.
		Assert.Equal(-11f, train.rearThrottleObj.GetComponent<Listener>().rotation, 3);
	}

	// Mannequin (job 11)

	[Fact]
	public void MannequinFloatsInItsWaterUnlessTheCameraIsInASubAndACrashBreaksIt() {
		MannequinCrashTest dummy;
		Buoyancy own, arm;
		Disassemble armPart, seat;
		Collider water;
		WaterFog fog;
		using (Host.Suspend()) {
			GameObject car = new GameObject("Car");
			GameObject go = new GameObject("Mannequin");
			go.transform.SetParent(car.transform);
			go.AddComponent<BoxCollider>();
			own = go.AddComponent<Buoyancy>();
			armPart = Part("MannequinArm", 4);
			armPart.transform.SetParent(go.transform);
			armPart.gameObject.AddComponent<PrepRigidbody>();
			arm = armPart.gameObject.AddComponent<Buoyancy>();
			seat = Part("Seat", 4);
			seat.transform.SetParent(car.transform);
			dummy = go.AddComponent<MannequinCrashTest>();
			water = new GameObject("MannequinWater").AddComponent<BoxCollider>();
			water.isTrigger = true;
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.gameObject.tag = "MainCamera";
			fog = camera.gameObject.AddComponent<WaterFog>();
			fog.waterColliders = new Collider[0];
			GameObject hull = new GameObject("SubHull");
			hull.AddComponent<BoxCollider>().transform.localScale = new Vector3(10f, 10f, 10f);
			fog.subColliders = new Collider[] { hull.GetComponent<Collider>() };
		}
		Host.RunFrames(1);
		// The camera starts at the origin, inside the 10-unit SubHull box, so the fog reports it
		// as in a sub.
		Assert.True(fog.GetInSub());
		Host.Trigger(water, dummy.GetComponent<Collider>(), "Enter");
		Assert.False(own.enabled || arm.enabled);
		// Entering the water while in the sub leaves both Buoyancy components off, yet the arm
		// records the water's GameObject.
		Assert.Equal(new GameObject[] { water.gameObject }, arm.waterColliders);

		fog.transform.position = new Vector3(100f, 0f, 0f);
		Host.RunFrames(1);
		Host.Trigger(water, dummy.GetComponent<Collider>(), "Stay");
		// With the camera moved out of the hull, staying in the water turns both Buoyancy
		// components on.
		Assert.True(own.enabled && arm.enabled);

		dummy.SendMessage("OnLinkedCrash", (object)seat.gameObject);
		Assert.True(armPart.GetDisassembled());
		// A crash linked to the seat takes the arm off but leaves the seat whole.
		Assert.False(seat.GetDisassembled());
	}

	// Projectiles (job 12)

	[Fact]
	public void LauncherFiresItsBurstAndTheShellArmsHomesAndBreaksThePartItHits() {
		ProjectileLauncher launcher;
		Listener listener;
		GameObject dummy, target;
		Disassemble wall;
		using (Host.Suspend()) {
			GameObject go = new GameObject("Launcher");
			go.AddComponent<AudioSource>();
			GameObject shell = Shell("Rocket", new Vector3(0f, 0f, 1f));
			Projectile projectile = shell.GetComponent<Projectile>();
			projectile.armTime = 0.2f;
			projectile.thrust = new Vector3(0f, 0f, 5f);
			projectile.spin = new Vector3(0f, 0f, 1f);
			projectile.slewRate = 90f;
			target = new GameObject("Target");
			target.transform.position = new Vector3(50f, 0f, 1f);
			projectile.homingTarget = target;
			Bomb warhead = shell.AddComponent<Bomb>();
			warhead.radius = 0.5f;
			warhead.bombExplosions = new BombExplosion[] { new BombExplosion { explosion = new GameObject("Flash") } };
			warhead.bombExplosions[0].explosion.SetActive(false);
			dummy = new GameObject("LoadedRocket");
			listener = Linked("Listener");
			launcher = go.AddComponent<ProjectileLauncher>();
			launcher.projectilePrefab = shell;
			launcher.projectileDummy = dummy;
			launcher.launchListeners = new GameObject[] { listener.gameObject };
			launcher.launchBlast = new ParticleSystem[0];
			launcher.launchSound = Clip("Whoosh");
			launcher.repeatCount = 2;
			launcher.repeatDelay = 0.1f;
			wall = Part("Wall", 4);
			wall.gameObject.AddComponent<PrepRigidbody>();
		}
		Host.RunFrames(1);
		// The first shell launches on touch with no frames run, so it can be picked up at once.
		launcher.SendMessage("OnLinkedTouch", (object)true);
		Projectile first = Flying()[0];
		Assert.True(first.GetComponent<Collider>().isTrigger);
		// Before arming the shell's collider is a trigger, and its ConstantForce carries the
		// thrust.
		Assert.Equal(new Vector3(0f, 0f, 5f), first.GetComponent<ConstantForce>().relativeForce);
		Host.RunSeconds(0.5f);
		// repeatCount 2 gives one shot plus two repeats, 0.1 s apart, so three shells exist after
		// half a second.
		Assert.Equal(3, Flying().Length);
		Assert.Equal(new[] { "Launch", "Begin", "Launch", "Launch", "Complete" }, listener.heard);
		// The loaded dummy is gone. UnityEngine.Object converts to false once destroyed.
		Assert.False(dummy);
		Assert.False(first.GetComponent<Collider>().isTrigger);
		// Past its 0.2 s arm time the shell is solid and points within a degree of the target.
		Assert.True(Vector3.Angle(first.transform.forward, target.transform.position - first.transform.position) < 1f);

		wall.transform.position = first.transform.position;
		// The wall is moved onto the shell before the collision, so the warhead's 0.5 radius
		// covers it. The wall comes apart and the shell is destroyed.
		Host.Collide(first.GetComponent<Collider>(), wall.GetComponent<Collider>(), new Vector3(0f, 0f, 20f), wall.transform.position);
		Host.RunFrames(1);
		Assert.True(wall.GetDisassembled());
		Assert.False(first);
	}

	/// <summary>A rifle firing bursts of repeatCount shots 0.1 s apart, telling the listener.</summary>
	static ProjectileLauncher Rifle(int repeatCount, out Listener listener) {
		using (Host.Suspend()) {
			listener = Linked("Listener");
			ProjectileLauncher launcher = new GameObject("Rifle").AddComponent<ProjectileLauncher>();
			launcher.projectilePrefab = Shell("Bullet", Vector3.zero);
			launcher.launchListeners = new GameObject[] { listener.gameObject };
			launcher.launchBlast = new ParticleSystem[0];
			launcher.repeatCount = repeatCount;
			launcher.repeatDelay = 0.1f;
			return launcher;
		}
	}

	[Fact]
	public void CeasingFireMidBurstLeavesTheNextBurstWhole() {
		Listener listener;
		ProjectileLauncher launcher = Rifle(2, out listener);
		Host.RunFrames(1);
		launcher.SendMessage("OnLinkedTouch", (object)true);
		Host.RunSeconds(0.15f);
		launcher.SendMessage("OnLinkedTouch", (object)false);
		// The release comes 0.15 s in, after two shots of the first burst. The next burst fires
		// its full three shots, giving 2 + 3 = 5 shells and two Begin calls.
		launcher.SendMessage("OnLinkedTouch", (object)true);
		Host.RunSeconds(0.5f);
		Assert.Equal(5, Flying().Length);
		Assert.Equal(2, listener.heard.FindAll(h => h == "Begin").Count);
	}

	[Fact]
	public void WithTheMagazineOutOnlyTheChamberedRoundFiresUntilReloaded() {
		Listener listener;
		ProjectileLauncher launcher = Rifle(3, out listener);
		Host.RunFrames(1);
		launcher.SendMessage("OnMagazineUnloaded");
		launcher.OnBomb();
		launcher.OnBomb();
		Host.RunSeconds(0.5f);
		// With the magazine out, two fire orders yield one shell, the last notification is Empty,
		// and the repeats do not fire.
		Assert.Single(Flying());
		Assert.Equal("Empty", listener.heard[listener.heard.Count - 1]);
		launcher.SendMessage("OnMagazineLoaded");
		launcher.SendMessage("OnChamberedRound");
		launcher.OnBomb();
		Host.RunSeconds(0.5f);
		// After reloading and chambering, one order fires a full burst of 1 + 3 shells, for 5 in
		// all.
		Assert.Equal(5, Flying().Length);
	}

	// Bomb (job 13)

	static Bomb BuildBomb(string name, Vector3 position) {
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		go.transform.position = position;
		GameObject blast = new GameObject(name + "Blast");
		blast.AddComponent<ParticleSystem>();
		blast.SetActive(false);
		Bomb bomb = go.AddComponent<Bomb>();
		bomb.bombExplosions = new BombExplosion[] { new BombExplosion { explosion = blast } };
		return bomb;
	}

	[Fact]
	public void BombWaitsSlowsTimeExplodesAndBreaksThePartsInItsRadius() {
		// Slow motion is set to 0.25 before the bomb exists; the test then checks Time.timeScale
		// at 1 and 0.25 around the blast.
		GameManager.GetInstance().SetSlowMotion(0.25f);
		Bomb bomb = BuildBomb("Bomb", Vector3.zero);
		bomb.bombDelay = 1f;
		bomb.bombSoundClip = Clip("Boom", 3f);
		bomb.bombAchievementStat = true;
		bomb.emitterDestroyDelay = 1f;
		// Near sits 2 units from the bomb and Far 20 units away.
		Disassemble near = Part("Near", 4), far = Part("Far", 4);
		near.gameObject.AddComponent<PrepRigidbody>();
		near.transform.position = new Vector3(2f, 0f, 0f);
		far.transform.position = new Vector3(20f, 0f, 0f);
		Host.RunFrames(1);

		bomb.SendMessage("OnBomb");
		Host.RunSeconds(0.8f);
		Assert.Equal(1f, Time.timeScale);
		// At 0.8 s of the 1 s delay, time still runs at scale 1 and nothing is broken.
		Assert.False(near.GetDisassembled());
		Host.RunSeconds(0.5f);
		Assert.Equal(0.25f, Time.timeScale);
		Assert.True(near.GetDisassembled() && near.isExploded);
		Assert.False(far.GetDisassembled());
		Assert.True(GameObject.Find("BombBlast(Clone)").activeSelf);
		// After the blast, time runs at 0.25, Near is disassembled and exploded, and Far is left
		// whole. The cloned emitter is active and a "Bomb sound" object plays.
		Assert.True(GameObject.Find("Bomb sound").GetComponent<AudioSource>().isPlaying);
		Assert.False(bomb);
		Host.RunSeconds(2f);
		// With emitterDestroyDelay 1, the cloned blast is gone two seconds later.
		Assert.Null(GameObject.Find("BombBlast(Clone)"));
	}

	[Fact]
	public void BombCaughtInABlastGoesOffAtOnceAndManualBombWaitsForTheMiddleButton() {
		Bomb first = BuildBomb("First", Vector3.zero);
		Bomb second = BuildBomb("Second", new Vector3(3f, 0f, 0f));
		second.bombDelay = 10f;
		second.gameObject.AddComponent<LinkedExplode>();
		Host.RunFrames(1);
		first.SendMessage("OnBomb");
		Host.RunFrames(1);
		Assert.False(first);
		// The second bomb, 3 units away with LinkedExplode, goes off within one frame despite its
		// 10 s delay.
		Assert.False(second);

		Bomb manual = BuildBomb("Manual", Vector3.zero);
		manual.bombTrigger = true;
		manual.gameObject.AddComponent<LinkedExplode>();
		BuildBomb("Third", new Vector3(3f, 0f, 0f)).SendMessage("OnBomb");
		Host.RunFrames(3);
		// A nearby blast does not set off a bomb with bombTrigger. It waits until mouse button 2,
		// the middle button, is down.
		Assert.True(manual);
		Host.SetMouseButton(2, true);
		Host.RunFrames(2);
		Assert.False(manual);
	}
}
