/*
 * Maps an incoming rotation or movement value onto a variable of another component, and
 * linkedCondition chooses which message counts. The value is clamped to minSource..maxSource and
 * scaled linearly onto variableMin..variableMax. It is then written by reflection to a public
 * field or property named variableName and sent to listeners as OnLinkedVariable.
 */
using UnityEngine;
using System.Reflection;

public class LinkedVariable : MonoBehaviour {

	public LinkedCondition linkedCondition;
	public GameObject targetObj;
	public string componentName;
	public string variableName;
	public float variableMin;
	public float variableMax;
	public float minSource;
	public float maxSource;
	public GameObject[] listeners = new GameObject[0];

	public void OnLinkedRotation (float angle)
	{
		if (linkedCondition == LinkedCondition.Rotation) {
			angle = Mathf.Clamp(angle, 	minSource, maxSource);
			// For example, sources 0..90 and a range of 1..3 map 45 to 2, while 120 clamps to 90
			// and gives 3.
			float newValue = variableMin+(variableMax-variableMin)*(angle-minSource)/(maxSource-minSource);
			if (targetObj!=null) {
				// The component is looked up by name on each call, and the member found by
				// GetField or GetProperty is given a boxed float, so it must accept a float.
				Component extraComponent = targetObj.GetComponent(componentName);
				FieldInfo varToSet = extraComponent.GetType().GetField(variableName);
				PropertyInfo propToSet = extraComponent.GetType().GetProperty(variableName);
				if (varToSet!=null) {
					varToSet.SetValue(extraComponent, newValue);
				}
				if (propToSet!=null) {
					propToSet.SetValue(extraComponent, newValue, null);
				}
			}
			foreach (GameObject gol in listeners) {
				if (gol) {
					gol.SendMessage("OnLinkedVariable",newValue,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public void OnLinkedMovement (float deltadist)
	{
		deltadist = Mathf.Clamp(deltadist, 	minSource, maxSource);

		if (linkedCondition==LinkedCondition.Movement)
		{
			deltadist = Mathf.Clamp(deltadist, 	minSource, maxSource);
			float newValue = variableMin+(variableMax-variableMin)*(deltadist-minSource)/(maxSource-minSource);
			if (targetObj!=null) {
				Component extraComponent = targetObj.GetComponent(componentName);
				FieldInfo varToSet = extraComponent.GetType().GetField(variableName);
				PropertyInfo propToSet = extraComponent.GetType().GetProperty(variableName);
				if (varToSet!=null) {
					varToSet.SetValue(extraComponent, newValue);
				}
				if (propToSet!=null) {
					propToSet.SetValue(extraComponent, newValue, null);
				}
			}
			foreach (GameObject gol in listeners) {
				if (gol) {
					gol.SendMessage("OnLinkedVariable",newValue,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}


}
