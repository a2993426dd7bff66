// Stand-in for the engine's UI controls: Toggle, Slider and Scrollbar (changing the value calls onValueChanged
// with it; a Scrollbar's value is within 0..1 and it has a direction) and ScrollRect (its scrollbars). No input
// reaches them but the host's and the game's own calls.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Toggle : UIBehaviour {
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {
		}

		bool isOnValue;

		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>Setting a new value calls onValueChanged with it.</summary>
		public bool isOn {
			get { return isOnValue; }
			set {
				if (value == isOnValue)
					return;
				isOnValue = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : UIBehaviour {
		[Serializable]
		public class SliderEvent : UnityEvent<float> {
		}

		float valueField;
		float minValueField;
		float maxValueField = 1f;

		public SliderEvent onValueChanged = new SliderEvent();

		/// <summary>Kept within minValue..maxValue; a change calls onValueChanged with the new value.</summary>
		public float value {
			get { return valueField; }
			set {
				float v = Mathf.Clamp(value, minValueField, maxValueField);
				if (v == valueField)
					return;
				valueField = v;
				onValueChanged.Invoke(v);
			}
		}

		public float minValue {
			get { return minValueField; }
			set {
				minValueField = value;
				this.value = valueField;
			}
		}

		public float maxValue {
			get { return maxValueField; }
			set {
				maxValueField = value;
				this.value = valueField;
			}
		}
	}

	public class Scrollbar : UIBehaviour {
		public enum Direction {
			LeftToRight = 0,
			RightToLeft = 1,
			BottomToTop = 2,
			TopToBottom = 3
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float> {
		}

		float valueField;

		public Direction direction { get; set; } = Direction.LeftToRight;

		public ScrollEvent onValueChanged = new ScrollEvent();

		/// <summary>The scroll position, kept within 0..1; a change, the game's own writes too, calls onValueChanged with it.</summary>
		public float value {
			get { return valueField; }
			set {
				float v = Mathf.Clamp(value, 0f, 1f);
				if (v == valueField)
					return;
				valueField = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour {
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
	}
}
