using UnityEngine;

/// <summary>
/// Carries listed objects that lie inside this collider's bounds along with this object.
/// </summary>
public class ObjectMover : MonoBehaviour
{
	Vector3 prevPos;
	public bool allowMovement = true;
	public GameObject[] gameObjects = new GameObject[0];
	Vector3[] relativePos = new Vector3[0];

	// Use this for initialization
	void Start ()
	{
		prevPos = transform.position;

		// Offsets are taken in this object's space once at Start; objects added to the list later have
		// no entry and would index past the array.
		relativePos = new Vector3[gameObjects.Length];
		for (int i=0; i<gameObjects.Length; i++)
		{
			relativePos[i] = transform.InverseTransformDirection(gameObjects[i].transform.position - transform.position);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		for (int i=0; i<gameObjects.Length; i++)
		{
			GameObject gameObject = gameObjects[i];
				bool contains = GetComponent<Collider>().bounds.Contains(gameObject.transform.position);
				if (contains)
				{
					Disassemble disassemble = gameObject.GetComponent<Disassemble>();
					if (disassemble&&disassemble.GetDisassembleState()==DisassembleState.Disassembled)
					{
						continue;
					}
					if (allowMovement)
					{
						// Moves by this frame's displacement, so the carried object keeps its own
						// offset but does not follow rotation.
						gameObject.transform.Translate(transform.position - prevPos, Space.World);
					}
					else
					{
						// Rebuilds the position from the starting offset turned by the current
						// rotation, so the object rotates with the host.
						gameObject.transform.position = transform.TransformDirection(relativePos[i]) + transform.position;
						if (disassemble)
							disassemble.SetProgressTransformPosition(gameObject.transform.position);
					}
				}
		}
		// Must run after the loop so next frame's displacement is measured from this frame's
		// position.
		prevPos = transform.position;
	}
}
