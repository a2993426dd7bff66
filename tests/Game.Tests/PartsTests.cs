/*
 * Exercises part disassembly end to end. Small builders put pieces, a camera, bombs and message
 * recorders into a scene, and each test then drives that scene through the shared Host. Host steps
 * frames and seconds and feeds in mouse buttons, axes, keys, touches, triggers and collisions.
 * Most tests end their setup with Load, which starts level 1 and plays it past its first minute,
 * so part state is checked only after that warm-up. Checks read state through public getters and
 * through the Recorder lists, whose order follows the order the messages were sent.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Taking parts apart: selection, dragging, constraints, reassembly, explosions (issue 6).</summary>
public class PartsTests : GameTest {
	/// <summary>A listener as a level links one: it notes every message a part sends to it.</summary>
	class Recorder : MonoBehaviour {
		/// <summary>
		/// Message names in arrival order; tests compare whole lists, so an extra or reordered
		/// message fails them.
		/// </summary>
		public List<string> heard = new List<string>();
		/// <summary>
		/// Payloads of the messages that carry a float, in the same order as their entries in
		/// heard, so amounts[0] belongs to the first such message.
		/// </summary>
		public List<float> amounts = new List<float>();
		void OnSelected() { heard.Add("OnSelected"); }
		void OnDeselected() { heard.Add("OnDeselected"); }
		void OnTouch() { heard.Add("OnTouch"); }
		void OnDragStart() { heard.Add("OnDragStart"); }
		void OnDragStop() { heard.Add("OnDragStop"); }
		void OnLinkedMovement(float d) { heard.Add("OnLinkedMovement"); amounts.Add(d); }
		void OnLinkedRotation(float a) { heard.Add("OnLinkedRotation"); amounts.Add(a); }
		/// <summary>
		/// The enum value is appended by name, giving entries such as "OnLinkedDisassemble
		/// InProgress".
		/// </summary>
		void OnLinkedDisassemble(DisassembleState s) { heard.Add("OnLinkedDisassemble " + s); }
		void OnRigidbodyCreated() { heard.Add("OnRigidbodyCreated"); }
		void OnJointBreak(float force) { heard.Add("OnJointBreak"); amounts.Add(force); }
		void OnLidMoved(float d) { heard.Add("OnLidMoved"); amounts.Add(d); }
	}

	/// <summary>
	/// Lives on its own object, so it hears only what is routed to it through a listeners array,
	/// not what is sent to a part directly.
	/// </summary>
	static Recorder Listener() => new GameObject("Listener").AddComponent<Recorder>();

	/// <summary>A selectable part on the touch layer: mesh, box, TouchAnim, PrepRigidbody and Disassemble.</summary>
	static Disassemble Piece(string name, Vector3 position) {
		Disassemble dis = Part(name, 8);
		// Pieces sit on the ConcaveRehit layer; the first test moves one back to layer 0 so that
		// only its helper stays on this layer.
		dis.gameObject.layer = LayerMask.NameToLayer("ConcaveRehit");
		dis.transform.position = position;
		dis.gameObject.AddComponent<TouchAnim>();
		dis.gameObject.AddComponent<PrepRigidbody>();
		return dis;
	}

	/// <summary>The camera 10 units before the origin, looking at it along +Z (its first child is the foam), and the event system.</summary>
	static MouseOrbit Camera() {
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		GameObject cam = new GameObject("Main Camera");
		// The tag makes this camera Camera.main, which OnScreen and the viewport assertions read.
		cam.tag = "MainCamera";
		cam.transform.position = V(0, 0, -10);
		cam.AddComponent<Camera>();
		new GameObject("Foam").transform.parent = cam.transform;
		return cam.AddComponent<MouseOrbit>();
	}

	/// <summary>A bomb with a blast to spawn and no slow motion; it goes off at OnBomb.</summary>
	static Bomb Bomb(Vector3 position, float power, float radius) {
		Bomb bomb = new GameObject("Bomb").AddComponent<Bomb>();
		bomb.transform.position = position;
		bomb.power = power;
		bomb.radius = radius;
		bomb.slowMotion = 0f;
		GameObject blast = new GameObject("Blast");
		blast.SetActive(false);
		bomb.bombExplosions = new[] { new BombExplosion { explosion = blast } };
		return bomb;
	}

	static void GoOff(Bomb bomb) {
		// One frame runs first, so an object created just before, such as a bomb built inline in
		// the call, has had a frame before OnBomb arrives. DontRequireReceiver keeps SendMessage
		// from logging an error if no component handles it.
		Host.RunFrames(1);
		bomb.gameObject.SendMessage("OnBomb", null, SendMessageOptions.DontRequireReceiver);
	}

	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

	static void Near(Vector3 expected, Vector3 actual) {
		// Compares by distance with a tolerance of 1e-4 rather than exactly, because drag
		// positions come out of float arithmetic.
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Needs a camera tagged MainCamera; the returned z is depth in front of the camera and is
	/// dropped when the result is used as a Vector2.
	/// </summary>
	static Vector3 OnScreen(Vector3 world) => UnityEngine.Camera.main.WorldToScreenPoint(world);

	static Touch Finger(int id, TouchPhase phase, Vector2 position, float dx = 0f) =>
		new Touch { fingerId = id, phase = phase, position = position, deltaPosition = new Vector2(dx, 0f), deltaTime = 1f / 60f };

	/// <summary>A mouse click: down for one frame, then up.</summary>
	static void Click(Vector3 world) {
		// The cursor is placed before the press, so the press frame already points at the target;
		// releasing in a separate frame gives input code one down frame and one up frame.
		Host.SetMousePosition(OnScreen(world));
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		Host.SetMouseButton(0, false);
		Host.RunFrames(1);
	}

	/// <summary>The level loaded and played for a minute (a quicker finish is logged as an error).</summary>
	static void Load() {
		Host.RunFrames(1);
		// Level 1 loads after one warm-up frame, and 61 seconds carries play just past that
		// minute.
		GameManager.GetInstance().OnLoadLevel(1);
		Host.RunSeconds(61f, 0.5f);
	}

	[Fact]
	public void TapSelectsThePartBehindAConcaveHelperAndFocusesIt() {
		// The mouse (through StylusTracker) selects the lid, then a finger (through TouchTracker) the screw.
		MouseOrbit orbit = Camera();
		// Lid at (-2,1,0) and screw at (2,0,0), both in front of the camera at (0,0,-10).
		Disassemble lid = Piece("Lid", V(-2, 1, 0)), screw = Piece("Screw", V(2, 0, 0));
		// The lid moves to the default layer while its helper stays on ConcaveRehit; the helper's
		// parentObject is the lid's child mesh, not the lid, yet the click still selects the lid.
		lid.gameObject.layer = 0;
		GameObject mesh = new GameObject("Lid mesh"), helper = new GameObject("Lid concave");
		mesh.transform.SetParent(lid.transform, false);
		helper.layer = LayerMask.NameToLayer("ConcaveRehit");
		// The helper is built at the origin, away from the lid; the click below still lands on the
		// lid.
		helper.AddComponent<BoxCollider>();
		helper.AddComponent<ConcaveRehit>().parentObject = mesh;
		Recorder lidEar = lid.gameObject.AddComponent<Recorder>(), screwEar = screw.gameObject.AddComponent<Recorder>();
		Load();

		Click(lid.transform.position);
		Assert.True(lid.GetComponent<TouchAnim>().GetSelected());
		// Selection is reported before the touch.
		Assert.Equal(new[] { "OnSelected", "OnTouch" }, lidEar.heard);
		// The camera refocuses, and its target moves to exactly the lid's position.
		Assert.Equal(lid.transform.position, orbit.GetCameraTarget().position);

		Vector2 spot = OnScreen(screw.transform.position);
		// Finger 3 begins and ends on the screw in consecutive frames; the empty SetTouches
		// afterwards clears all touches for later frames.
		Host.SetTouches(Finger(3, TouchPhase.Began, spot));
		Host.RunFrames(1);
		Host.SetTouches(Finger(3, TouchPhase.Ended, spot));
		Host.RunFrames(1);
		Host.SetTouches();
		Assert.False(lid.GetComponent<TouchAnim>().GetSelected());
		Assert.True(screw.GetComponent<TouchAnim>().GetSelected());
		// The lid's third message is its deselection, after the two it got from being picked.
		Assert.Equal("OnDeselected", lidEar.heard[2]);
		Assert.Equal(new[] { "OnSelected", "OnTouch" }, screwEar.heard);
	}

	[Fact]
	public void DragSlidesThePartAlongItsAxisUntilItComesOffAtTheLimit() {
		Disassemble lid = Piece("Lid", V(0, 2, 0));
		Disassemble latch = Piece("Latch", V(5, 0, 0));
		// The axis (2,0,0) is two units long; the drag below shows that travel is not scaled by
		// that length.
		lid.constrainDirection = V(2, 0, 0);
		lid.constrainDistance = 1f;
		lid.prerequisites = new[] { latch.gameObject };
		lid.GetComponent<PrepRigidbody>().mass = 3f;
		Recorder ear = Listener();
		lid.listeners = new[] { ear.gameObject };
		Load();
		Vector3 grab = lid.transform.position + V(0, 0, -0.5f);

		// Dragging is refused twice: first because the lid is not selected, then because its
		// prerequisite latch is still on.
		Assert.False(lid.StartDrag(grab));
		lid.SendMessage("OnSelected");
		Assert.False(lid.StartDrag(grab));
		latch.OnDisassemble();
		latch.OnDisassemble();
		Assert.True(lid.StartDrag(grab));
		// There is no rigidbody while the part is only loosened; one appears when the part comes
		// off, with the mass of 3 set on PrepRigidbody.
		Assert.Null(lid.GetComponent<Rigidbody>());
		// The first DoDrag at the grab point itself moves nothing; later calls are measured from
		// it.
		lid.DoDrag(grab);
		// Worked example: the hand moves (0.4,0.3,0). Only the part along the axis counts, so the
		// lid moves 0.4 in x, not 0.8 for the longer axis vector, and keeps y at 2.
		lid.DoDrag(grab + V(0.4f, 0.3f, 0));
		Near(V(0.4f, 2, 0), lid.transform.position);
		// 1.5 of travel passes the limit of 1, so the lid comes off; the reported movement stops
		// at 1, as amounts shows.
		lid.DoDrag(grab + V(1.5f, 0, 0));
		Assert.True(lid.GetDisassembled());
		Assert.Equal(3f, lid.GetComponent<Rigidbody>().mass);
		lid.StopDrag();
		// StartDrag reports the lid as in progress before the drag start; the two movement
		// messages carry 0.4 and 1.
		Assert.Equal(new[] { "OnLinkedDisassemble InProgress", "OnDragStart", "OnLinkedMovement", "OnLinkedMovement", "OnLinkedDisassemble Disassembled", "OnDragStop" }, ear.heard);
		Assert.Equal(new[] { 0.4f, 1f }, ear.amounts);
		// With both pieces off, the level counts as complete.
		Assert.True(GameManager.GetInstance().IsLevelCompleted());
	}

	[Fact]
	public void RegrabbingWithoutMovingAddsNoTravel() {
		Disassemble lid = Piece("Lid", V(0, 2, 0));
		lid.constrainDirection = V(1, 0, 0);
		lid.constrainDistance = 1f;
		// Mandatory: letting go before the full distance leaves the lid loose rather than off.
		lid.constrainMandatory = true;
		Load();
		lid.SendMessage("OnSelected");
		Vector3 grab = lid.transform.position + V(0, 0, -0.5f);

		lid.StartDrag(grab);
		lid.DoDrag(grab);
		lid.DoDrag(grab + V(0.6f, 0, 0));
		lid.StopDrag();
		// The drag restarts at grab + 0.6 and stops without a DoDrag, so the 0.6 offset from the
		// first grab must not count again. 0.6 + 0.6 would pass the limit of 1 and take the lid
		// off.
		lid.StartDrag(grab + V(0.6f, 0, 0));
		lid.StopDrag();
		Assert.Equal(DisassembleState.InProgress, lid.GetDisassembleState());
	}

	[Fact]
	public void DragTurnsThePartAboutItsAxisUpToTheAngle() {
		Disassemble cap = Piece("Cap", Vector3.zero);
		cap.rotationDirection = Vector3.up;
		cap.rotationAngle = 90f;
		Recorder ear = Listener();
		cap.listeners = new[] { ear.gameObject };
		Load();
		cap.SendMessage("OnSelected");

		// The grab point lies one unit along +x from the pivot at the origin; later drags swing it
		// about the up axis.
		Assert.True(cap.StartDrag(Vector3.right));
		cap.DoDrag(Vector3.right);
		// In Unity a positive turn about up carries +x toward -z; a 60° swing of the hand point
		// turns the cap 60° about y.
		cap.DoDrag(Quaternion.AngleAxis(60f, Vector3.up) * Vector3.right);
		Assert.Equal(60f, cap.transform.eulerAngles.y, 1);
		// 130° overshoots the 90° limit, so the cap stops at 90 and comes off.
		cap.DoDrag(Quaternion.AngleAxis(130f, Vector3.up) * Vector3.right);
		Assert.Equal(90f, cap.transform.eulerAngles.y, 1);
		Assert.True(cap.GetDisassembled());
		cap.StopDrag();
		// Rotation messages carry the angle reached: 60, then the clamped 90.
		Assert.Equal(60f, ear.amounts[0], 3);
		Assert.Equal(90f, ear.amounts[1], 3);
	}

	[Fact]
	public void TapTakesOffAFreePartThatThenSnapsIntoItsSlotAndPushesBackIn() {
		Camera();
		Disassemble bolt = Piece("Bolt", Vector3.zero), frame = Piece("Frame", V(0, -3, 0));
		bolt.constrainMandatory = true;
		// The frame cannot come off, so only the bolt counts among the parts, as the later count
		// of 1 shows.
		frame.canDisassemble = false;
		GameObject slot = new GameObject("Slot");
		slot.AddComponent<BoxCollider>().isTrigger = true;
		Assemble assemble = slot.AddComponent<Assemble>();
		assemble.assembleParent = frame;
		// initialPosition (0,3,0) under the frame at (0,-3,0) puts the slot's home at the world
		// origin, where the bolt started; the bolt may sit up to 0.5 above it along up.
		assemble.childAssembles = new[] { new Assemble.AssembleConstraint { childName = "Bolt", constrainDirection = Vector3.up, constrainDistance = 0.5f, initialPosition = V(0, 3, 0) } };
		Load();

		Click(bolt.transform.position);
		Click(bolt.transform.position);
		Host.RunFrames(1);
		Assert.True(bolt.GetDisassembled());
		Assert.Equal(1, GameManager.GetInstance().GetParts());

		// After a second the bolt is placed 0.3 above its home and grabbed.
		Host.RunSeconds(1f);
		bolt.transform.position = V(0, 0.3f, 0);
		Vector3 grab = bolt.transform.position + V(0, 0, -0.5f);
		Assert.True(bolt.StartDrag(grab));
		// Entering the slot trigger during the drag puts the bolt back in progress and reparents
		// it to the frame.
		Host.Trigger(slot.GetComponent<Collider>(), bolt.GetComponent<Collider>(), "Enter");
		Assert.Equal(DisassembleState.InProgress, bolt.GetDisassembleState());
		Assert.Same(frame.transform, bolt.transform.parent);
		bolt.DoDrag(grab);
		// Worked example: from y = 0.3, moving the hand up 0.1 puts the bolt at 0.4, still inside
		// the 0.5 allowed.
		bolt.DoDrag(grab + V(0, 0.1f, 0));
		Assert.Equal(0.4f, bolt.transform.position.y, 3);
		// A pull of 0.5 down would reach -0.2, past home; after release the bolt is assembled at
		// exactly the origin.
		bolt.DoDrag(grab - V(0, 0.5f, 0));
		bolt.StopDrag();
		Assert.Equal(DisassembleState.Assembled, bolt.GetDisassembleState());
		Assert.Equal(Vector3.zero, bolt.transform.position);
		// One frame later its rigidbody is gone.
		Host.RunFrames(1);
		Assert.Null(bolt.GetComponent<Rigidbody>());
	}

	[Fact]
	public void PartsComeOffByThemselves() {
		Disassemble cover = Piece("Cover", Vector3.zero), spring = Piece("Spring", V(3, 0, 0));
		Disassemble knob = Piece("Knob", V(0, 1, 0));
		// The knob rides on the cover as a child with a kinematic body.
		knob.transform.parent = cover.transform;
		knob.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		cover.collisionThreshold = 5f;
		cover.rigidbodyDieTime = 1f;
		spring.autoDisassemble = true;
		spring.prerequisites = new[] { cover.gameObject };
		// Eleven more pieces sit far below at y = -60; the count after loading is 3, so they are
		// not among the counted parts.
		for (int i = 0; i < 11; i++)
			Piece("Stray", V(0, -60, 0));
		Collider ball = new GameObject("Ball").AddComponent<BoxCollider>();
		ball.transform.position = V(0, -1, 0);
		Load();
		GameManager gm = GameManager.GetInstance();
		// The three counted parts are cover, spring and knob; the bomb flag is already set though
		// no bomb exists here.
		Assert.Equal(3, gm.GetParts());
		Assert.True(gm.GetUsedBomb());

		// Worked example: a relative velocity of 4 is below the threshold of 5 and leaves
		// everything on; 6 exceeds it.
		Host.Collide(cover.GetComponent<Collider>(), ball, V(0, 4, 0), V(0, -0.5f, 0));
		Host.RunFrames(2);
		Assert.False(cover.GetDisassembled() || spring.GetDisassembled());
		Host.Collide(cover.GetComponent<Collider>(), ball, V(0, 6, 0), V(0, -0.5f, 0));
		// The cover coming off also takes off its child knob and unparents it.
		Assert.True(cover.GetDisassembled() && knob.GetDisassembled());
		Assert.Null(knob.transform.parent);
		Host.RunFrames(2);
		// Once its prerequisite cover is off, the spring comes off by itself within two frames.
		Assert.True(spring.GetDisassembled());
		Assert.True(gm.IsLevelCompleted());

		Rigidbody body = cover.GetComponent<Rigidbody>();
		// With gravity off and zero velocity the body stays still and is removed within half a
		// second; a later hit gives the cover a body again, with gravity on.
		body.useGravity = false;
		body.velocity = Vector3.zero;
		Host.RunSeconds(0.5f);
		Assert.Null(cover.GetComponent<Rigidbody>());
		Host.Collide(ball, cover.GetComponent<Collider>(), Vector3.up, Vector3.zero);
		Assert.True(cover.GetComponent<Rigidbody>().useGravity);
	}

	[Fact]
	public void BombFreesAndPushesPartsAwayDentsMeshesBreaksGlassAndSparesHitPoints() {
		Disassemble lid = Piece("Lid", V(11, 0, 0)), armor = Piece("Armor", V(10, 1.5f, 0));
		// The two vertices lie at world x 10.5 and 11.5, 0.5 and 1.5 from the bomb at x 10.
		lid.GetComponent<MeshFilter>().sharedMesh.vertices = new[] { V(-0.5f, 0, 0), V(0.5f, 0, 0) };
		lid.gameObject.AddComponent<MeshCollisionDeform>();
		armor.gameObject.AddComponent<HitPoints>().hitPoints = 6f;
		GameObject window = new GameObject("Window"), pane = new GameObject("Pane"), shards = new GameObject("Shards");
		window.transform.position = V(8.5f, 0, 0);
		pane.transform.SetParent(window.transform, false);
		shards.transform.SetParent(window.transform, false);
		pane.AddComponent<BoxCollider>();
		ParticleSystem particles = shards.AddComponent<ParticleSystem>();
		Glass glass = window.AddComponent<Glass>();
		glass.glass = pane;
		Bomb bomb = Bomb(V(10, 0, 0), 4f, 3f);
		// The explosion point sits 0.5 below the bomb, so the push on the lid gains an upward part
		// besides the +x part from lying to the bomb's right.
		bomb.explosionPos = V(0, -0.5f, 0);
		Load();

		GoOff(bomb);
		Assert.True(lid.GetDisassembled() && lid.isExploded);
		Vector3 push = lid.GetComponent<Rigidbody>().velocity;
		Assert.True(push.x > 0f && push.y > 0f);
		// Worked example: the near vertex moves from -0.5 to 3.5, an x shift of 4 equal to the
		// bomb's power; the far vertex keeps 0.5.
		Assert.Equal(new[] { V(3.5f, 0, 0), V(0.5f, 0, 0) }, lid.GetComponent<MeshFilter>().mesh.vertices);
		// The window at x 8.5 is 1.5 from the bomb, inside the radius of 3: the glass breaks and
		// its shards are detached and playing.
		Assert.True(glass.broken && particles.isPlaying);
		Assert.Null(shards.transform.parent);
		Assert.False(armor.GetDisassembled());
		// The armor, 1.5 away, stays on: its hit points drop from 6 to 2, a loss of 4 equal to the
		// power.
		Assert.Equal(2f, armor.GetComponent<HitPoints>().hitPoints);
		Assert.True(GameManager.GetInstance().GetUsedBomb());
		// A second bomb of power 4 at the armor takes the remaining 2 below zero, and the armor
		// comes off.
		GoOff(Bomb(armor.transform.position, 4f, 1f));
		Assert.True(armor.GetDisassembled());
	}

	[Fact]
	public void BlastBreaksTheJointHoldingAPartAndTellsTheHoseItsForce() {
		Disassemble hose = Piece("Hose", Vector3.zero), clamp = Piece("Clamp", V(0, 0, 3));
		clamp.transform.parent = hose.transform;
		clamp.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The joint on the hose holds the clamp's kinematic body, with a break force of 500.
		FixedJoint joint = hose.gameObject.AddComponent<FixedJoint>();
		joint.connectedBody = clamp.GetComponent<Rigidbody>();
		joint.breakForce = 500f;
		hose.gameObject.AddComponent<Hose>().jointCount = 1;
		MessageFilter filter = hose.gameObject.AddComponent<MessageFilter>();
		filter.allowMessages = new[] { "OnJointBreak" };
		Recorder ear = Listener();
		filter.listeners = new[] { ear.gameObject };
		Load();

		// The bomb at z 4.5 with radius 1.5 reaches the clamp at z 3, exactly 1.5 away, but not
		// the hose at the origin, 4.5 away.
		GoOff(Bomb(V(0, 0, 4.5f), 4f, 1.5f));
		Assert.True(clamp.GetDisassembled());
		Assert.Null(clamp.transform.parent);
		Assert.False(hose.GetDisassembled());
		// Only OnJointBreak passes the filter, and its payload is 500, the joint's break force.
		Assert.Equal(new[] { 500f }, ear.amounts);
		// Two frames later the broken joint is gone, and with its one counted joint lost the hose
		// comes off too.
		Host.RunFrames(2);
		Assert.Null(hose.GetComponent<FixedJoint>());
		Assert.True(hose.GetDisassembled());
	}

	[Fact]
	public void BeamComesDownWhenItsSupportsWeightFallsToTheThreshold() {
		Disassemble beam = Piece("Beam", V(0, 3, 0));
		Demolish demolish = beam.gameObject.AddComponent<Demolish>();
		Disassemble[] posts = { Piece("Post", V(-2, 0, 0)), Piece("Post", Vector3.zero), Piece("Post", V(2, 0, 0)) };
		// Each post becomes a support entry; with three posts and a threshold of 1, losing one
		// post leaves the beam up and losing two brings it down.
		demolish.supports = System.Array.ConvertAll(posts, p => new Demolish.SupportBeam { dis = p });
		demolish.supportThreshold = 1f;
		Load();

		posts[0].OnDisassemble();
		Host.RunFrames(3);
		Assert.Equal(Demolish.DemolishState.Standing, demolish.demolishState);
		posts[1].OnDisassemble();
		Host.RunFrames(3);
		Assert.Equal(Demolish.DemolishState.Demolished, demolish.demolishState);
		Assert.True(beam.GetDisassembled());
	}

	[Fact]
	public void MovementStageAppliesTheNextConstraintAtTheLimit() {
		Disassemble drawer = Piece("Drawer", Vector3.zero);
		drawer.constrainDirection = Vector3.forward;
		drawer.constrainDistance = 1f;
		// At the limit the drawer stays on instead of coming off, so the next constraint can take
		// over.
		drawer.disassembleOnExceedConstraint = false;
		// The drawer is its own listener, so the Reconstrain on it hears the movement messages.
		drawer.listeners = new[] { drawer.gameObject };
		Reconstrain stages = drawer.gameObject.AddComponent<Reconstrain>();
		stages.constraints = new[] { new Constraint { constrainCondition = ConstraintCondition.Movement, constrainDirection = Vector3.up, constrainDistance = 0.5f, constrainMandatory = true } };
		Load();
		drawer.SendMessage("OnSelected");
		Vector3 grab = V(0, 0.5f, 0);

		Assert.True(drawer.StartDrag(grab));
		drawer.DoDrag(grab);
		// 1.2 forward passes the limit of 1; a frame later the single stage has been applied and
		// none remains.
		drawer.DoDrag(grab + V(0, 0, 1.2f));
		Host.RunFrames(1);
		Assert.Equal(Vector3.up, drawer.constrainDirection);
		Assert.Null(stages.GetCurrentConstraint());
		// The new grab point is level with where the drawer stopped at z = 1. 0.2 up puts it at
		// (0,0.2,1), and 0.6 passes the 0.5 limit and takes it off.
		grab += V(0, 0, 1);
		drawer.DoDrag(grab);
		drawer.DoDrag(grab + V(0, 0.2f, 0));
		Near(V(0, 0.2f, 1), drawer.transform.position);
		drawer.DoDrag(grab + V(0, 0.6f, 0));
		Assert.True(drawer.GetDisassembled());
	}

	[Fact]
	public void LooseningBuildsTheStoredBodyAndTheJointWaitsForBothBodies() {
		Disassemble torso = Piece("Torso", Vector3.zero), arm = Piece("Arm", V(1, 0, 0));
		PrepRigidbody torsoPrep = torso.GetComponent<PrepRigidbody>();
		torsoPrep.mass = 4f;
		// freezePosition[1] and freezeRotation[2] become FreezePositionY and FreezeRotationZ on
		// the body.
		torsoPrep.freezePosition[1] = true;
		torsoPrep.freezeRotation[2] = true;
		// The torso's body announcement goes to the arm, which therefore hears OnRigidbodyCreated
		// once.
		torsoPrep.listeners = new[] { arm.gameObject };
		arm.GetComponent<PrepRigidbody>().listeners = new[] { arm.gameObject };
		PrepCharacterJoint prepJoint = arm.gameObject.AddComponent<PrepCharacterJoint>();
		prepJoint.connectedBodyObject = torso.gameObject;
		// Only the z of this vector is checked: it becomes the joint's high twist limit of 30.
		prepJoint.highTwistLimit = V(0.1f, 0.2f, 30);
		Recorder ear = arm.gameObject.AddComponent<Recorder>();
		Load();

		torso.OnDisassemble();
		Rigidbody body = torso.GetComponent<Rigidbody>();
		Assert.Equal(4f, body.mass);
		Assert.Equal(RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationZ, body.constraints);
		Assert.Equal(new[] { "OnRigidbodyCreated" }, ear.heard);
		// The arm's joint is not made when the torso's body appears; it waits until the arm is
		// loosened and has its own body.
		Assert.Null(arm.GetComponent<CharacterJoint>());

		arm.OnDisassemble();
		CharacterJoint joint = arm.GetComponent<CharacterJoint>();
		Assert.Same(body, joint.connectedBody);
		Assert.Equal(30f, joint.highTwistLimit.limit);
	}

	[Fact]
	public void ConcaveHelpersMoveUnderOneRootAndFollowTheirPart() {
		GameObject lid = new GameObject("Lid");
		lid.transform.position = V(1, 2, 3);
		GameObject holder = new GameObject("_Concave"), helper = new GameObject("Lid hit");
		holder.transform.SetParent(lid.transform, false);
		helper.transform.SetParent(holder.transform, false);
		helper.SetActive(false);
		helper.AddComponent<BoxCollider>();
		helper.AddComponent<ConcaveRehit>().parentObject = lid;
		lid.AddComponent<ConcaveInit>();
		Host.RunFrames(2);

		// After two frames the helper is active under a root object also named _Concave, and the
		// old holder is destroyed; Unity's == reports a destroyed object as null.
		Assert.True(helper.activeSelf);
		Assert.Equal("_Concave", helper.transform.parent.name);
		Assert.Null(helper.transform.parent.parent);
		Assert.True(holder == null);
		// The helper follows the lid's new position within one frame and is destroyed within two
		// frames of the lid.
		lid.transform.position = V(-4, 0, 0);
		Host.RunFrames(1);
		Assert.Equal(lid.transform.position, helper.transform.position);
		Object.Destroy(lid);
		Host.RunFrames(2);
		Assert.True(helper == null);
	}

	[Fact]
	public void AutomaticRunTakesEveryPartApartInTurnUntilTheLevelCompletes() {
		// Made with Part, not Piece, so it has no TouchAnim.
		Disassemble sticker = Part("Sticker", 4);
		sticker.isOptional = true;
		Disassemble screw = Piece("Screw", V(0, 2, 0)), drawer = Piece("Drawer", Vector3.zero), knob = Piece("Knob", V(3, 0, 0));
		drawer.constrainDirection = Vector3.right;
		drawer.constrainDistance = 0.3f;
		// The chain screw, drawer, knob makes the run take them off in that order.
		drawer.prerequisites = new[] { screw.gameObject };
		knob.rotationDirection = Vector3.up;
		knob.rotationAngle = 45f;
		knob.prerequisites = new[] { drawer.gameObject };
		Load();
		new GameObject("Auto").AddComponent<AutoDisassembler>().activate = true;

		Host.RunSeconds(3f);
		Assert.True(screw.GetDisassembled() && drawer.GetDisassembled() && knob.GetDisassembled());
		Assert.True(GameManager.GetInstance().IsLevelCompleted());
		// The sticker has no TouchAnim, so it cannot be dragged: each of the four rounds logs
		// "Sticker cannot drag" and passes over it.
		Assert.False(sticker.GetDisassembled());
		Assert.Equal(0, sticker.GetDragReferenceCount());
		// Four logged errors are expected here, and the count is then cleared.
		Assert.Equal(4, Host.errors);
		Host.errors = 0;
	}

	/// <summary>An event whose calls are noted under the given name.</summary>
	static UnityEngine.Events.UnityEvent Noting(List<string> calls, string name) {
		UnityEngine.Events.UnityEvent e = new UnityEngine.Events.UnityEvent();
		e.AddListener(() => calls.Add(name));
		return e;
	}

	[Fact]
	public void FiltersPassAllowedMessagesRenamedAndCallTheirEvents() {
		Disassemble lid = Piece("Lid", Vector3.zero);
		lid.constrainDirection = Vector3.right;
		lid.constrainDistance = 1f;
		GameObject router = new GameObject("Router"), link = new GameObject("Link"), panel = new GameObject("Panel"), light = new GameObject("Light");
		panel.transform.parent = link.transform;
		light.transform.parent = panel.transform;
		// The weak reference passes messages on to the object at Panel/Light below the link, where
		// the far recorder sits.
		link.AddComponent<MessageFilterWeakReference>().relativeNamePath = "Panel/Light";
		Recorder far = light.AddComponent<Recorder>();
		MessageFilter filter = router.AddComponent<MessageFilter>();
		filter.allowMessages = new[] { "OnLinkedMovement", "OnDragStop" };
		// The first allowed message, OnLinkedMovement, is renamed to the first translation;
		// OnDragStop has no translation and keeps its name, as far.heard shows.
		filter.translateMessages = new[] { "OnLidMoved" };
		filter.listeners = new[] { link };
		List<string> calls = new List<string>();
		MessageUnityEventFilter events = router.AddComponent<MessageUnityEventFilter>();
		events.allowMessages = new[] { "OnDragStart" };
		events.translateMessages = new[] { Noting(calls, "drag start") };
		// The in-progress and disassembled states of OnLinkedDisassemble call separate events.
		MessageUnityEventDisassembleFilter states = router.AddComponent<MessageUnityEventDisassembleFilter>();
		states.allowMessages = new[] { "OnLinkedDisassemble" };
		states.inProgressConditionAction = new[] { Noting(calls, "loose") };
		states.disassembledConditionAction = new[] { Noting(calls, "off") };
		MessageUnityEventBooleanFilter touch = router.AddComponent<MessageUnityEventBooleanFilter>();
		touch.allowMessages = new[] { "OnLinkedTouch" };
		touch.trueConditionAction = new[] { Noting(calls, "on") };
		touch.falseConditionAction = new[] { Noting(calls, "off switch") };
		lid.listeners = new[] { router };
		Load();
		lid.SendMessage("OnSelected");

		Vector3 grab = V(0, 0, -0.5f);
		lid.StartDrag(grab);
		lid.DoDrag(grab);
		lid.DoDrag(grab + V(0.5f, 0, 0));
		lid.StopDrag();
		// Sent straight to the router, because nothing in the drag sends OnLinkedTouch; a true
		// payload calls the true events.
		router.SendMessage("OnLinkedTouch", true);
		// OnDragStart and OnLinkedDisassemble are stopped by the message filter and never reach
		// the far recorder.
		Assert.Equal(new[] { "OnLidMoved", "OnDragStop" }, far.heard);
		Assert.Equal(new[] { 0.5f }, far.amounts);
		// "loose" comes before "drag start" because StartDrag reports the state first. "off"
		// follows although the lid moved only 0.5 of its 1; this constraint, unlike the regrab
		// test's, is not mandatory.
		Assert.Equal(new[] { "loose", "drag start", "off", "on" }, calls);
	}

	[Fact]
	public void CameraOrbitsZoomsTurnsItsTargetAndStrafes() {
		MouseOrbit orbit = Camera();
		Transform cam = orbit.transform;
		Host.RunFrames(1);
		Host.SetMousePosition(V(100, 100, 0));
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		// Mouse X held at 1 for five frames with the left button down orbits the camera around the
		// origin.
		Host.SetAxis("Mouse X", 1f);
		for (int i = 1; i <= 5; i++) {
			Host.SetMousePosition(V(100f + 20f * i, 100, 0));
			Host.RunFrames(1);
		}
		Host.SetMouseButton(0, false);
		Host.SetAxis("Mouse X", 0f);
		Host.RunFrames(1);
		// Worked example: the distance stays 10 and x reaches -10·sin 30° = -5, a 30° orbit.
		Assert.Equal(10f, cam.position.magnitude, 3);
		Assert.Equal(-10f * Mathf.Sin(30f * Mathf.Deg2Rad), cam.position.x, 3);

		// A scroll of 0.4 for one frame brings the distance from 10 to 8.
		Host.SetAxis("Mouse ScrollWheel", 0.4f);
		Host.RunFrames(1);
		Host.SetAxis("Mouse ScrollWheel", 0f);
		Assert.Equal(8f, cam.position.magnitude, 3);
		// Two fingers 280 pixels apart, each moving 50 outward, pinch the camera in to between 4.7
		// and 4.8.
		Host.SetTouches(Finger(0, TouchPhase.Moved, new Vector2(500f, 360f), -50f), Finger(1, TouchPhase.Moved, new Vector2(780f, 360f), 50f));
		Host.RunFrames(1);
		Host.SetTouches();
		Assert.InRange(cam.position.magnitude, 4.7f, 4.8f);

		Transform target = orbit.GetCameraTarget();
		float reach = (target.position - cam.position).magnitude;
		// The right button with Mouse X locks the cursor and turns the target: the target leaves
		// the origin, but its distance from the camera is kept.
		Host.SetMouseButton(1, true);
		Host.SetAxis("Mouse X", 1f);
		Host.RunFrames(1);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Host.SetMouseButton(1, false);
		Host.SetAxis("Mouse X", 0f);
		Host.RunFrames(1);
		Assert.Equal(reach, (target.position - cam.position).magnitude, 3);
		Assert.NotEqual(Vector3.zero, target.position);

		// With a look zone set, one frame of W moves the camera more than a unit along its forward
		// direction.
		orbit.SetCameraLookZone(new Rect(0f, 0f, 400f, 400f));
		Vector3 before = cam.position, forward = cam.forward;
		Host.SetKey(KeyCode.W, true);
		Host.RunFrames(1);
		Host.SetKey(KeyCode.W, false);
		Assert.True(Vector3.Dot(cam.position - before, forward) > 1f);
	}

	[Fact]
	public void ViewingModesSplitTheViewAndTheVRGazeSelectsAndDrags() {
		MouseOrbit orbit = Camera();
		VRMouseOrbit vr = orbit.gameObject.AddComponent<VRMouseOrbit>();
		vr.enabled = false;
		vr.reticle = new GameObject("Reticle").AddComponent<GvrReticle>();
		vr.reticle.gameObject.SetActive(false);
		Disassemble lid = Piece("Lid", Vector3.zero);
		lid.constrainDirection = Vector3.right;
		lid.constrainDistance = 1f;
		Load();
		GameManager gm = GameManager.GetInstance();

		// Mode 1 splits the screen side by side: main camera on the left half, a secondary camera
		// on the right. Turning 3D off restores the full view and disables the secondary camera.
		gm.SetViewingMode3D(1);
		orbit.TurnOn3D(true);
		Host.RunFrames(1);
		Camera second = GameObject.Find("Secondary Camera").GetComponent<Camera>();
		Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), UnityEngine.Camera.main.rect);
		Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), second.rect);
		Assert.True(second.enabled);
		orbit.TurnOn3D(false);
		Host.RunFrames(1);
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), UnityEngine.Camera.main.rect);
		Assert.False(second.enabled);

		// Mode 4 hands control from MouseOrbit to the VR gaze.
		gm.SetViewingMode3D(4);
		orbit.TurnOn3D(true);
		Assert.False(orbit.enabled);
		Assert.True(vr.enabled);
		// The click selects the lid at the origin, which the camera faces, and the reticle records
		// the lid as its gaze target.
		Host.SetMousePosition(V(900, 100, 0));
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		Host.SetMouseButton(0, false);
		Host.RunFrames(1);
		Assert.True(lid.GetComponent<TouchAnim>().GetSelected());
		Assert.Same(lid.gameObject, vr.reticle.lastGazeStartTarget);

		Host.RunSeconds(1f);
		// After a second, holding the left button starts a VR drag.
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		Assert.True(vr.isDragging);
		// Right button with Mouse X at 0.1: after four frames the lid is loose and between 0.3 and
		// 0.9 along x, and four more frames take it off.
		Host.SetMouseButton(1, true);
		Host.SetAxis("Mouse X", 0.1f);
		Host.RunFrames(4);
		Assert.Equal(DisassembleState.InProgress, lid.GetDisassembleState());
		Assert.InRange(lid.transform.position.x, 0.3f, 0.9f);
		Host.RunFrames(4);
		Assert.True(lid.GetDisassembled());
		Host.SetMouseButton(0, false);
		Host.SetMouseButton(1, false);
		Host.SetAxis("Mouse X", 0f);
		// Releasing both buttons ends the drag on both the gaze and the part.
		Host.RunFrames(2);
		Assert.False(vr.isDragging || lid.IsDragging());
	}

	/// <summary>The camera's VR gaze, in the VR view (viewing mode 4) after a level's minute, with a hose part at the origin and its segment 2 to the right.</summary>
	static VRMouseOrbit VRGaze(MouseOrbit orbit, out Disassemble hose, GameObject segment) {
		// The VR component starts disabled with an inactive reticle; TurnOn3D in mode 4 enables it
		// at the end.
		VRMouseOrbit vr = orbit.gameObject.AddComponent<VRMouseOrbit>();
		vr.enabled = false;
		vr.reticle = new GameObject("Reticle").AddComponent<GvrReticle>();
		vr.reticle.gameObject.SetActive(false);
		hose = Piece("Hose", Vector3.zero);
		segment.layer = LayerMask.NameToLayer("ConcaveRehit");
		// The segment comes in as a parameter so callers can add their own components first; it
		// sits two units right of the hose on the ConcaveRehit layer.
		segment.transform.SetParent(hose.transform, false);
		segment.transform.localPosition = V(2, 0, 0);
		segment.AddComponent<BoxCollider>();
		segment.AddComponent<TouchAnim>();
		segment.AddComponent<TouchAnimSegment>();
		Load();
		GameManager.GetInstance().SetViewingMode3D(4);
		orbit.TurnOn3D(true);
		return vr;
	}

	[Fact]
	public void VRTapOnThePartASegmentsDragWasRedirectedToSelectsItAgain() {
		MouseOrbit orbit = Camera();
		GameObject segment = new GameObject("Segment");
		segment.AddComponent<PrepRigidbody>();
		Disassemble hose;
		VRMouseOrbit vr = VRGaze(orbit, out hose, segment);
		// Added after Load; this Disassemble sends the segment's drag on to the hose.
		segment.AddComponent<Disassemble>().redirectDrag = hose;
		Click(Vector3.zero);
		Assert.Same(hose.transform, vr.target);

		// The segment can't be dragged itself, so the drag goes to the hose, selected without its highlight.
		Host.RunSeconds(1f);
		// Moving the camera to x = 2 puts the gaze on the segment.
		orbit.transform.position = V(2, 0, -10);
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		Host.SetMousePosition(V(100, 100, 0));
		Host.RunFrames(2);
		Host.SetMouseButton(0, false);
		Host.RunFrames(1);
		// The redirected drag selects the hose without its highlight.
		Assert.False(hose.GetComponent<TouchAnim>().highlightOnSelect);

		// A tap begun with the gaze above the hose and let go on it.
		orbit.transform.position = V(0, 5, -10);
		Host.SetMouseButton(0, true);
		Host.RunFrames(1);
		// The gaze moves onto the hose between press and release.
		orbit.transform.position = hose.transform.position - V(0, 0, 10);
		Host.SetMouseButton(0, false);
		Host.RunFrames(1);
		Assert.Same(hose.transform, vr.target);
		// The tap reselects the hose, and its highlight is back on.
		Assert.True(hose.GetComponent<TouchAnim>().GetSelected() && hose.GetComponent<TouchAnim>().highlightOnSelect);
	}

	[Fact]
	public void VRTouchDragKeepsItsPartWhenTheGazeCrossesASegment() {
		MouseOrbit orbit = Camera();
		GameObject segment = new GameObject("Segment");
		// The segment's kinematic body has a drag of 1, so the end of the test can show the hose's
		// drag changes leave it alone.
		Rigidbody segmentBody = segment.AddComponent<Rigidbody>();
		segmentBody.isKinematic = true;
		segmentBody.drag = 1f;
		Disassemble hose;
		VRMouseOrbit vr = VRGaze(orbit, out hose, segment);
		Click(Vector3.zero);
		Assert.Same(hose.transform, vr.target);

		// A finger drags the hose, and the gaze passes over its segment as the finger moves.
		Vector2 spot = new Vector2(300f, 300f);
		Host.SetTouches(Finger(0, TouchPhase.Began, spot));
		Host.RunFrames(1);
		// Starting a finger drag sets the hose's rigidbody drag to the gaze's drag value.
		Assert.Equal(vr.drag, hose.GetComponent<Rigidbody>().drag);
		// The camera moves so the gaze crosses the segment while the finger keeps moving.
		orbit.transform.position = V(2, 0, -10);
		Host.SetTouches(Finger(0, TouchPhase.Moved, spot + new Vector2(50f, 0f), 50f));
		Host.RunFrames(2);
		Host.SetTouches();
		Host.RunFrames(2);
		// After release the hose's drag is back to 0 and the segment's is unchanged.
		Assert.Equal(0f, hose.GetComponent<Rigidbody>().drag);
		Assert.Equal(1f, segmentBody.drag);
	}

	[Fact]
	public void EarClippingCoversAConcavePolygonWhicheverWayItWinds() {
		// An L shape with six corners: a 2×1 bar plus a 1×1 block, area 3.
		Vector3[] shape = { V(0, 0, 0), V(2, 0, 0), V(2, 1, 0), V(1, 1, 0), V(1, 2, 0), V(0, 2, 0) };
		Vector3[] reversed = (Vector3[])shape.Clone();
		System.Array.Reverse(reversed);
		foreach (Vector3[] polygon in new[] { shape, reversed }) {
			int[] triangles = PrinoDex.Utilities.Triangulate.Edge(polygon);
			// Six corners give four triangles, twelve indices.
			Assert.Equal(12, triangles.Length);
			float area = 0f;
			for (int t = 0; t < triangles.Length; t += 3) {
				Vector3 a = polygon[triangles[t]], b = polygon[triangles[t + 1]], c = polygon[triangles[t + 2]];
				// z of (b - a) × (c - a); a negative value means clockwise in the xy plane, for
				// either input winding.
				float cross = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
				Assert.True(cross < 0f, "each triangle turns clockwise");
				// Subtracting half of each negative cross value sums the positive area, expected
				// to be 3.
				area -= cross / 2f;
			}
			Assert.Equal(3f, area, 4);
		}
		// Two points form no polygon and give an empty index array.
		Assert.Empty(PrinoDex.Utilities.Triangulate.Edge(new[] { Vector3.zero, Vector3.one }));
	}

	[Fact]
	public void PartDraggedOnAMovingPlatformSlidesFromWhereThePlatformCarriedIt() {
		GameObject platform = new GameObject("Platform");
		// The 20-unit box reaches the lid at z 5.
		platform.AddComponent<BoxCollider>().size = V(20, 20, 20);
		Disassemble lid = Piece("Lid", V(0, 0, 5));
		lid.constrainDirection = Vector3.right;
		lid.constrainDistance = 2f;
		ObjectMover mover = platform.AddComponent<ObjectMover>();
		mover.allowMovement = false;
		mover.gameObjects = new[] { lid.gameObject };
		Load();
		lid.SendMessage("OnSelected");
		Vector3 grab = V(0, 0, 4.5f);
		lid.StartDrag(grab);
		lid.DoDrag(grab);

		// Worked example: the platform rises 3, then the hand moves 0.5 right and 3 up. The 3 up
		// is off the x axis and would not count, so the lid's y of 3 comes from the platform and
		// its x of 0.5 from the drag, giving (0.5,3,5).
		platform.transform.position = V(0, 3, 0);
		Host.RunFrames(1);
		lid.DoDrag(grab + V(0.5f, 3, 0));
		Near(V(0.5f, 3, 5), lid.transform.position);
	}

	[Fact]
	public void PanelLetGoByItsLastScrewGetsConvexCollidersBeforeItsBody() {
		GameObject frame = new GameObject("Frame");
		Disassemble panel = Piece("Panel", Vector3.zero), screw = Piece("Screw", V(0, 1, 0));
		panel.transform.parent = frame.transform;
		MeshCollider shape = panel.gameObject.AddComponent<MeshCollider>();
		panel.gameObject.AddComponent<Reparenter>().state = 1;
		// The screw's messages go to the panel.
		screw.listeners = new[] { panel.gameObject };
		Load();

		screw.OnDisassemble();
		screw.OnDisassemble();
		Assert.True(panel.GetDisassembled());
		// Unity does not support a non-kinematic rigidbody on a non-convex MeshCollider, so the
		// collider must be convex before the body is added.
		Assert.True(shape.convex);
		Assert.NotNull(panel.GetComponent<Rigidbody>());
	}
}
