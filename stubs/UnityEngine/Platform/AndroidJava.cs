// Stand-in for the engine's AndroidJavaObject and AndroidJavaClass: off Android there is no Java, so a class can be named but calls do nothing and fields read as default.
using System;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		internal AndroidJavaObject(string className) {
		}

		public void CallStatic(string methodName, params object[] args) {
		}

		public FieldType GetStatic<FieldType>(string fieldName) {
			return default(FieldType);
		}

		public void Dispose() {
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
