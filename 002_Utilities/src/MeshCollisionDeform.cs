/*
 * Dents meshes by pushing vertices near a point along a direction. Collisions above
 * minCollisionStrength deform the meshes at each contact point using the impact speed. A Bomb
 * deforms them along the bomb-to-object line using its power. Targets are the optional list, or
 * all child MeshFilters when that list is empty.
 */
using UnityEngine;

public class MeshCollisionDeform : MonoBehaviour
{
 public MeshFilter[] optionalMeshList;
 MeshFilter[] meshfilters;

 public float minCollisionStrength = 1f;
 public float maxCollisionStrength = 10f;
 public float demolutionRange = 1f;

 public void Start()
 {
  if (optionalMeshList.Length > 0)
  {
   meshfilters = optionalMeshList;
  }
  else
  {
   meshfilters = GetComponentsInChildren<MeshFilter>();
  }
 }

 public void OnCollisionEnter(Collision collision)
 {
  if (!enabled)
   return;
  if (collision.relativeVelocity.magnitude < minCollisionStrength)
   return;
  foreach (ContactPoint contact in collision.contacts)
  {
   OnMeshForce(contact.point, contact.normal, collision.relativeVelocity.magnitude);
  }
 }

 public void OnExplode(Bomb bomb)
 {
  OnMeshForce(bomb.transform.position, (this.transform.position - bomb.transform.position).normalized, bomb.power);
 }

 public void OnMeshForce(Vector4 originPosAndForce)
 {
 }

 public void OnMeshForce(Vector3 cppoint, Vector3 cpdirection, float velocity)
 {
  if (!enabled)
   return;

  if (meshfilters == null)
  {
   return;
  }

  for (int i = 0; i < meshfilters.Length; i++)
  {
   if (meshfilters[i] == null)
    continue;

   Mesh mesh = meshfilters[i].mesh;
   Vector3[] vertices = mesh.vertices;

   bool hasHit = false;

   for (int v = 0; v < vertices.Length; v++)
   {
    Vector3 scaledVertices = Vector3.Scale(vertices[v], this.transform.localScale);
    Vector3 worldVertices = meshfilters[i].gameObject.transform.position + (meshfilters[i].gameObject.transform.rotation * scaledVertices);
    // The radius is the velocity capped at demolutionRange, and the push is the velocity capped at
    // maxCollisionStrength. For example, velocity 5 with the default values moves every vertex
    // within 1 unit by 5 units.
    if ((worldVertices - cppoint).magnitude < Mathf.Clamp(velocity, 0, demolutionRange))
    {
     vertices[v] += Mathf.Clamp(velocity, 0, maxCollisionStrength) * cpdirection;
     hasHit = true;
    }
   }


   if (hasHit)
   {
    meshfilters[i].mesh.vertices = vertices;
   }
  }
 }
}
