// Stand-in for the engine's script attributes (AddComponentMenu, HideInInspector, RequireComponent, SerializeField, TextAreaAttribute): markers; AddComponentMenu and RequireComponent keep their argument for the stand-in's own use.
using System;

namespace UnityEngine {
	public sealed class AddComponentMenu : Attribute {
		internal readonly string menuName;

		public AddComponentMenu(string menuName) {
			this.menuName = menuName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
		public HideInInspector() {
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type requiredType;

		public RequireComponent(Type requiredComponent) {
			requiredType = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
		public SerializeField() {
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TextAreaAttribute : Attribute {
		public TextAreaAttribute() {
		}
	}
}
