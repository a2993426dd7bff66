// Stand-in for the engine's joints (Joint, CharacterJoint, ConfigurableJoint, FixedJoint, SpringJoint) and their limit structs: they hold their values; nothing breaks them but Destroy.
using System;

namespace UnityEngine {
	public struct SoftJointLimit {
		float limitValue;
		float bouncinessValue;
		float contactDistanceValue;

		public float limit {
			get { return limitValue; }
			set { limitValue = value; }
		}

		public float bounciness {
			get { return bouncinessValue; }
			set { bouncinessValue = value; }
		}

		public float contactDistance {
			get { return contactDistanceValue; }
			set { contactDistanceValue = value; }
		}
	}

	public struct SoftJointLimitSpring {
		float springValue;
		float damperValue;

		public float spring {
			get { return springValue; }
			set { springValue = value; }
		}

		public float damper {
			get { return damperValue; }
			set { damperValue = value; }
		}
	}

	public class Joint : Component {
		Rigidbody connectedBodyValue;
		Vector3 anchorValue = Vector3.zero;
		Vector3 connectedAnchorValue = Vector3.zero;
		Vector3 axisValue = Vector3.right;
		bool autoConfigureConnectedAnchorValue = true;
		float breakForceValue = Mathf.Infinity;
		float breakTorqueValue = Mathf.Infinity;
		bool enableCollisionValue;
		bool enablePreprocessingValue = true;

		public Rigidbody connectedBody {
			get { return connectedBodyValue; }
			set { connectedBodyValue = value; }
		}

		public Vector3 anchor {
			get { return anchorValue; }
			set { anchorValue = value; }
		}

		/// <summary>
		/// This getter returns the stored value whatever autoConfigureConnectedAnchor says, unlike
		/// Unity, which computes the connected anchor to match the anchor's world position while
		/// that flag is on.
		/// </summary>
		public Vector3 connectedAnchor {
			get { return connectedAnchorValue; }
			set { connectedAnchorValue = value; }
		}

		public Vector3 axis {
			get { return axisValue; }
			set { axisValue = value; }
		}

		public bool autoConfigureConnectedAnchor {
			get { return autoConfigureConnectedAnchorValue; }
			set { autoConfigureConnectedAnchorValue = value; }
		}

		/// <summary>
		/// Unity breaks the joint and sends OnJointBreak once the force on it exceeds breakForce.
		/// This stub only stores the value, and it does the same with breakTorque.
		/// </summary>
		public float breakForce {
			get { return breakForceValue; }
			set { breakForceValue = value; }
		}

		public float breakTorque {
			get { return breakTorqueValue; }
			set { breakTorqueValue = value; }
		}

		public bool enableCollision {
			get { return enableCollisionValue; }
			set { enableCollisionValue = value; }
		}

		public bool enablePreprocessing {
			get { return enablePreprocessingValue; }
			set { enablePreprocessingValue = value; }
		}
	}

	public class FixedJoint : Joint {
	}

	public class SpringJoint : Joint {
		float springValue = 10f;
		float damperValue = 0.2f;
		float maxDistanceValue;

		public float spring {
			get { return springValue; }
			set { springValue = value; }
		}

		public float damper {
			get { return damperValue; }
			set { damperValue = value; }
		}

		public float maxDistance {
			get { return maxDistanceValue; }
			set { maxDistanceValue = value; }
		}
	}

	public class ConfigurableJoint : Joint {
		SoftJointLimit linearLimitValue;

		public SoftJointLimit linearLimit {
			get { return linearLimitValue; }
			set { linearLimitValue = value; }
		}
	}

	public class CharacterJoint : Joint {
		Vector3 swingAxisValue = Vector3.up;
		SoftJointLimit lowTwistLimitValue;
		SoftJointLimit highTwistLimitValue;
		SoftJointLimit swing1LimitValue;
		SoftJointLimit swing2LimitValue;
		SoftJointLimitSpring twistLimitSpringValue;
		SoftJointLimitSpring swingLimitSpringValue;
		bool enableProjectionValue;
		float projectionDistanceValue = 0.1f;
		float projectionAngleValue = 180f;

		public Vector3 swingAxis {
			get { return swingAxisValue; }
			set { swingAxisValue = value; }
		}

		public SoftJointLimit lowTwistLimit {
			get { return lowTwistLimitValue; }
			set { lowTwistLimitValue = value; }
		}

		public SoftJointLimit highTwistLimit {
			get { return highTwistLimitValue; }
			set { highTwistLimitValue = value; }
		}

		public SoftJointLimit swing1Limit {
			get { return swing1LimitValue; }
			set { swing1LimitValue = value; }
		}

		public SoftJointLimit swing2Limit {
			get { return swing2LimitValue; }
			set { swing2LimitValue = value; }
		}

		public SoftJointLimitSpring twistLimitSpring {
			get { return twistLimitSpringValue; }
			set { twistLimitSpringValue = value; }
		}

		public SoftJointLimitSpring swingLimitSpring {
			get { return swingLimitSpringValue; }
			set { swingLimitSpringValue = value; }
		}

		public bool enableProjection {
			get { return enableProjectionValue; }
			set { enableProjectionValue = value; }
		}

		public float projectionDistance {
			get { return projectionDistanceValue; }
			set { projectionDistanceValue = value; }
		}

		public float projectionAngle {
			get { return projectionAngleValue; }
			set { projectionAngleValue = value; }
		}
	}
}
