/*
 * Applies designer-configured quality actions whenever Unity's active quality level is first read
 * or later changes. Start and Update share currentQualityIdx, and DoDynamicQuality reruns the
 * whole list each time the index differs from QualitySettings. Each item's qualityName holds
 * patterns that are matched against the level name, the runtime platform or "*". A matching item
 * goes to PerformQualityAction, which uses qualityAction to choose one behaviour: toggling objects
 * or components, reflection-based property, field or method access, or a UnityEvent. Items run in
 * list order, so a later item can undo an earlier one.
 */
using UnityEngine;
using System.Reflection;
using UnityEngine.Events;

[System.Serializable]
public class QualityItem
{
	/// <summary>
	/// Patterns separated by '|', for example "Fast|Android|*"; the item fires if any one pattern
	/// matches.
	/// </summary>
	public string qualityName;
	/// <summary>
	/// Compared exactly against "Enable", "Disable", "SetProperty", "SetField", "CallMethod" or
	/// "UnityEvent"; any other value is only logged.
	/// </summary>
	public string qualityAction;
	/// <summary>
	/// A null array makes the item do nothing, even for UnityEvent; an empty array sends the
	/// reflection actions to static members.
	/// </summary>
	public GameObject[] targets;

	/// <summary>
	/// Type name given to GetComponent(string); left empty for Enable or Disable, it makes the
	/// whole GameObject toggle instead.
	/// </summary>
	public string component;
	public string variableName;
	public string variableValue;
	/// <summary>
	/// Used for members that are not bool, float, int or string, and for every static property or
	/// field write.
	/// </summary>
	public Object variableObject;

	public UnityEvent unityEvent;

	/// <summary>
	/// When set, the action reaches every matching component on the target and its children, not
	/// just the target itself.
	/// </summary>
	public bool recursive;
}

public class DynamicQuality : MonoBehaviour
{
	public QualityItem[] qualityList;

	/// <summary>
	/// Index into QualitySettings.names, kept so Update can spot a level change.
	/// </summary>
	private int currentQualityIdx;

	// Use this for initialization
	void Start ()
	{
		currentQualityIdx = QualitySettings.GetQualityLevel ();
		DoDynamicQuality ();
	}

	// Update is called once per frame
	void Update ()
	{
		// Polled every frame; the list reruns once per change, e.g. going from level 2 to 0
		// applies it a single time.
		if (currentQualityIdx != QualitySettings.GetQualityLevel ()) {
			currentQualityIdx = QualitySettings.GetQualityLevel ();
			DoDynamicQuality ();
		}

	}

	void DoDynamicQuality ()
	{
		string curLevel = QualitySettings.names [currentQualityIdx];
		foreach (QualityItem item in qualityList) {
			// Empty entries are dropped, so "Fast||Android" yields just "Fast" and "Android".
			string[] matchArray = item.qualityName.Split (new char[] {'|'}, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string qualityMatch in matchArray) {
				if (curLevel == qualityMatch || qualityMatch == Application.platform.ToString() || qualityMatch == "*") {
					PerformQualityAction (item);
					// Stops after the first matching pattern so an item never runs twice in one
					// pass.
					break;
				}
			}
		}
	}

	void PerformQualityAction(QualityItem item)
	{
		// Returns before the log line, so items without targets stay silent.
		if (item.targets == null) {
			return;
		}

		print ("Dynamic quality, " + item.qualityName + " " + item.qualityAction);

		if (item.qualityAction == "Enable") {
			foreach (GameObject target in item.targets) {
				if (string.IsNullOrEmpty (item.component)) {
					target.SetActive (true);
				} else {
					// When the target lacks this component, comp is null and the non-recursive
					// array holds one null entry, which matches neither branch below.
					Component comp = target.GetComponent (item.component);
					// The recursive search takes its type from the target's own component, or else
					// looks up the name with Type.GetType, else as an engine type ("Light" is
					// UnityEngine.Light). Components that are neither a Behaviour nor a Renderer are
					// left as they are.
					Component[] targetComponents = item.recursive ? target.GetComponentsInChildren (comp ? comp.GetType () : (System.Type.GetType (item.component) ?? typeof(GameObject).Assembly.GetType ("UnityEngine." + item.component))) : new Component[] {comp};
					foreach (Component targetComponent in targetComponents) {
						Behaviour behaviour = targetComponent as Behaviour;
						Renderer renderer = targetComponent as Renderer;
						// Renderer is not a Behaviour, so each needs its own check to reach
						// enabled.
						if (behaviour) {
							behaviour.enabled = true;
						} else if (renderer) {
							renderer.enabled = true;
						}
					}
				}
			}
		} else if (item.qualityAction == "Disable") {
			foreach (GameObject target in item.targets) {
				if (string.IsNullOrEmpty (item.component)) {
					target.SetActive (false);
				} else {
					Component comp = target.GetComponent (item.component);
					// Same type lookup and enable logic as the Enable branch, with false instead.
					Component[] targetComponents = item.recursive ? target.GetComponentsInChildren (comp ? comp.GetType () : (System.Type.GetType (item.component) ?? typeof(GameObject).Assembly.GetType ("UnityEngine." + item.component))) : new Component[] {comp};
					foreach (Component targetComponent in targetComponents) {
						Behaviour behaviour = targetComponent as Behaviour;
						Renderer renderer = targetComponent as Renderer;
						if (behaviour) {
							behaviour.enabled = false;
						} else if (renderer) {
							renderer.enabled = false;
						}
					}
				}
			}
		} else if (item.qualityAction == "SetProperty") {
			foreach (GameObject target in item.targets) {
				Component comp = target.GetComponent (item.component);
				Component[] targetComponents = item.recursive ? target.GetComponentsInChildren (comp ? comp.GetType () : (System.Type.GetType (item.component) ?? typeof(GameObject).Assembly.GetType ("UnityEngine." + item.component))) : new Component[] {comp};
				foreach (Component targetComponent in targetComponents) {
					// The name is looked up on each component's runtime type, so a subclass's
					// public properties are found too.
					PropertyInfo prop = targetComponent.GetType ().GetProperty (item.variableName);
					// variableValue is parsed to match bool, float or int, and float.Parse reads
					// a dot as the decimal separator whatever the locale. Any other type takes
					// variableObject.
					if (prop.PropertyType == typeof(bool)) {
						prop.SetValue (targetComponent, bool.Parse (item.variableValue), null);
					} else if (prop.PropertyType == typeof(float)) {
						prop.SetValue (targetComponent, float.Parse (item.variableValue, System.Globalization.CultureInfo.InvariantCulture), null);
					} else if (prop.PropertyType == typeof(int)) {
						prop.SetValue (targetComponent, int.Parse (item.variableValue), null);
					} else if (prop.PropertyType == typeof(string)) {
						prop.SetValue (targetComponent, item.variableValue, null);
					} else {
						prop.SetValue (targetComponent, item.variableObject, null);
					}
				}
			}
			// With an empty targets array the loop above runs zero times and the component names a
			// type in the engine assembly, prefixed with that assembly's name.
			if (item.targets.Length == 0) { //static properties
				Assembly assembly = typeof(GameObject).Assembly;
				System.Type type = assembly.GetType (assembly.GetName().Name + "." + item.component);
				PropertyInfo prop = type.GetProperty (item.variableName);

				// Always writes variableObject, whatever the property's type.
				prop.SetValue (null, item.variableObject, null);
			}
		} else if (item.qualityAction == "SetField") {
			foreach (GameObject target in item.targets) {
				Component comp = target.GetComponent (item.component);
				Component[] targetComponents = item.recursive ? target.GetComponentsInChildren (comp ? comp.GetType () : (System.Type.GetType (item.component) ?? typeof(GameObject).Assembly.GetType ("UnityEngine." + item.component))) : new Component[] {comp};
				foreach (Component targetComponent in targetComponents) {
					// GetField(string) finds public fields only, looked up per component's runtime
					// type.
					FieldInfo field = targetComponent.GetType ().GetField (item.variableName);
					if (field.FieldType == typeof(bool)) {
						field.SetValue (targetComponent, bool.Parse (item.variableValue));
					} else if (field.FieldType == typeof(float)) {
						field.SetValue (targetComponent, float.Parse (item.variableValue, System.Globalization.CultureInfo.InvariantCulture));
					} else if (field.FieldType == typeof(int)) {
						field.SetValue (targetComponent, int.Parse (item.variableValue));
					} else if (field.FieldType == typeof(string)) {
						field.SetValue (targetComponent, item.variableValue);
					} else {
						field.SetValue (targetComponent, item.variableObject);
					}
				}
			}
			if (item.targets.Length == 0) { //static fields
				// Unlike the static property branch, the component string is used as the full type
				// name with no prefix.
				System.Type type = typeof(GameObject).Assembly.GetType (item.component);
				FieldInfo field = type.GetField (item.variableName);
				field.SetValue (null, item.variableObject);			
			}

		} else if (item.qualityAction == "CallMethod") {
			foreach (GameObject target in item.targets) {
				Component comp = target.GetComponent (item.component);
				Component[] targetComponents = item.recursive ? target.GetComponentsInChildren (comp ? comp.GetType () : (System.Type.GetType (item.component) ?? typeof(GameObject).Assembly.GetType ("UnityEngine." + item.component))) : new Component[] {comp};
				foreach (Component targetComponent in targetComponents) {
					MethodInfo method = targetComponent.GetType ().GetMethod (item.variableName);
					// Methods that take parameters are skipped without any message.
					if (method.GetParameters().Length == 0) {
						method.Invoke (targetComponent, new object[] { });
					}
				}
			}
			if (item.targets.Length == 0) { //static methods and global methods
				System.Type type = typeof(GameObject).Assembly.GetType (item.component);
				// Falls back to the assembly that holds this script, so project classes can be
				// named as well.
				if (type == null) type = GetType().Assembly.GetType (item.component);

				MethodInfo method = type.GetMethod (item.variableName);
				if (method.GetParameters ().Length == 0) {
					method.Invoke (null, new object[] { });
				} else if (method.GetParameters ().Length == 1 && method.GetParameters () [0].ParameterType == typeof(bool)) {
					method.Invoke (null, new object[] { bool.Parse( item.variableValue ) });
				}
			}
		} else if (item.qualityAction == "UnityEvent") {
			// Only the null check on targets gates this; component and variable fields are
			// ignored.
			if (item.unityEvent != null) {
				item.unityEvent.Invoke ();
			}
		}
	}
}
