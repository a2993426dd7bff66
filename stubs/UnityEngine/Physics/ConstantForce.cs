// Stand-in for the engine's ConstantForce: a force and torque in the body's local space that Physics.Step applies each fixed step while enabled.
using System;

namespace UnityEngine {
	public class ConstantForce : Behaviour {
		Vector3 relativeForceValue = Vector3.zero;
		Vector3 relativeTorqueValue = Vector3.zero;

		public Vector3 relativeForce {
			get { return relativeForceValue; }
			set { relativeForceValue = value; }
		}

		public Vector3 relativeTorque {
			get { return relativeTorqueValue; }
			set { relativeTorqueValue = value; }
		}
	}
}
