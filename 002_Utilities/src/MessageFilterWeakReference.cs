/*
 * Finds a GameObject by a path relative to this object's transform, so MessageFilter can send to
 * that object instead.
 */
using UnityEngine;

public class MessageFilterWeakReference : MonoBehaviour {

	public string relativeNamePath;
	[HideInInspector]public GameObject resolved;
	
	void Start () {
		resolved = Resolve();
	}
	
	
	public GameObject Resolve(){
		Transform t = this.transform.Find( relativeNamePath );
		if(t)return t.gameObject;
		return null;
	}

}
