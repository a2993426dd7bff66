// Stand-in for the engine's event system: EventSystem (the current one is the last enabled), input modules,
// pointer event data, raycast results and the pointer handler interfaces. There is no UI to hit: the host
// says whether the pointer is over UI (Host.pointerOverUI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		/// <summary>Enabled and on an active object.</summary>
		public virtual bool IsActive() {
			return enabled && gameObject.activeInHierarchy;
		}
	}

	public interface IEventSystemHandler {
	}

	public interface IPointerDownHandler : IEventSystemHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler {
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler {
		void OnPointerExit(PointerEventData eventData);
	}

	public class PointerEventData {
		public PointerEventData(EventSystem eventSystem) {
		}

		public GameObject pointerEnter { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult {
		public GameObject gameObject { get; set; }
	}

	public abstract class BaseInputModule : UIBehaviour {
		public abstract void Process();

		public virtual bool IsPointerOverGameObject(int pointerId) {
			return false;
		}
	}

	public class EventSystem : UIBehaviour {
		static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		/// <summary>The event system enabled last (of those still enabled), or null.</summary>
		public static EventSystem current {
			get {
				for (int i = enabledSystems.Count - 1; i >= 0; i--) {
					if (enabledSystems[i])
						return enabledSystems[i];
				}
				return null;
			}
		}

		void OnEnable() {
			enabledSystems.Remove(this);
			enabledSystems.Add(this);
		}

		void OnDisable() {
			enabledSystems.Remove(this);
		}

		/// <summary>Whether the pointer is over UI, as the host says.</summary>
		public bool IsPointerOverGameObject() {
			return Host.pointerOverUI;
		}

		/// <summary>Clears the results, then gives one result when the host says the pointer is over UI.</summary>
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) {
			raycastResults.Clear();
			if (Host.pointerOverUI)
				raycastResults.Add(new RaycastResult());
		}
	}
}
