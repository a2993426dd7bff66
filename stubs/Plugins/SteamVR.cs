// Stand-in for the desktop VR plugin: tracked controllers as devices that hold their index and record the
// haptic pulses asked of them; tracked objects hold their device index; render models are plain components.
using UnityEngine;

namespace Valve.VR {
	public enum EVRButtonId {
		k_EButton_Axis0
	}
}

public class SteamVR_Controller {
	/// <summary>The number of tracked devices there can be.</summary>
	const int deviceCount = 16;
	static readonly Device[] devices = new Device[deviceCount];

	/// <summary>The device at the tracked index, or null for an index no device can have.</summary>
	public static Device Input(int deviceIndex) {
		if (deviceIndex < 0 || deviceIndex >= deviceCount)
			return null;
		if (devices[deviceIndex] == null)
			devices[deviceIndex] = new Device(deviceIndex);
		return devices[deviceIndex];
	}

	public class Device {
		internal Device(int index) {
			this.index = index;
		}

		public int index { get; private set; }

		/// <summary>The last haptic pulse asked of the device: its length in microseconds and its button.</summary>
		public ushort lastPulseDuration { get; private set; }
		public Valve.VR.EVRButtonId lastPulseButton { get; private set; }

		public void TriggerHapticPulse(ushort durationMicroSec, Valve.VR.EVRButtonId buttonId) {
			lastPulseDuration = durationMicroSec;
			lastPulseButton = buttonId;
		}
	}
}

public class SteamVR_TrackedObject : MonoBehaviour {
	public enum EIndex {
		None = -1,
		Hmd,
		Device1,
		Device2,
		Device3,
		Device4,
		Device5,
		Device6,
		Device7,
		Device8,
		Device9,
		Device10,
		Device11,
		Device12,
		Device13,
		Device14,
		Device15
	}

	public EIndex index;
}

public class SteamVR_RenderModel : MonoBehaviour {
}
