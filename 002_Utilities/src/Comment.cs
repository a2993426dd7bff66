/*
 * Stores a multi-line text note that can be edited in the Inspector on any GameObject.
 */
using UnityEngine;

public class Comment : MonoBehaviour {

    [TextArea]
    public string comment;

}
