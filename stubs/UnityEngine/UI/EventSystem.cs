// Stand-in for the engine's event system: EventSystem (the current one is the last enabled; every frame its
// enabled input module processes), input modules, pointer event data, raycast results and the pointer handler
// interfaces. There is no UI to hit: the host says which UI object the pointer is over (Host.pointerOverUI).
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

		/// <summary>The first enabled input module on the event system's object, or null.</summary>
		BaseInputModule Module() {
			foreach (BaseInputModule module in GetComponents<BaseInputModule>()) {
				if (module.IsActive())
					return module;
			}
			return null;
		}

		void Update() {
			BaseInputModule module = Module();
			if (module)
				module.Process();
		}

		/// <summary>Asks the enabled input module; false when there is none.</summary>
		public bool IsPointerOverGameObject() {
			BaseInputModule module = Module();
			return module && module.IsPointerOverGameObject(-1);
		}

		/// <summary>Clears the results, then gives one result, the UI object the host says the pointer is over, if any.</summary>
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) {
			raycastResults.Clear();
			if (Host.pointerOverUI)
				raycastResults.Add(new RaycastResult { gameObject = Host.pointerOverUI });
		}
	}
}
