/*
 * Each LateUpdate decides whether this object's position is underwater, meaning below waterLevel
 * or inside a water collider, or inside a sub collider, which overrides water. Underwater it
 * applies its own fog, ambient light, halo and flare to RenderSettings, shows the water objects
 * and plays an attached AudioSource. Otherwise it restores the RenderSettings captured at Start,
 * pauses the sound, and hides the water objects only while in a sub.
 */
using UnityEngine;

using System.Collections.Generic;

[ AddComponentMenu("Objects/WaterFog") ]
public class WaterFog: MonoBehaviour
{
	public float waterLevel;
	public Collider[] waterColliders;
	public Collider[] subColliders;
	
	public FogMode fogMode;
	public Color fogColor;
	public float fogDensity;
	public float fogStartDistance;
	public float fogEndDistance;
	
	public Color ambientLight;
	
	public float haloStrength;
	public float flareStrength;
	
	public GameObject[] waters;
	
	/// <summary>
	/// Snapshot of RenderSettings taken at Start and written back every frame spent out of water,
	/// so other changes to these settings made after Start are overwritten then.
	/// </summary>
	bool fogOld;
	FogMode fogModeOld;
	Color fogColorOld;
	float fogDensityOld;
	float fogStartDistanceOld;
	float fogEndDistanceOld;
	Color ambientLightOld;
	float haloStrengthOld;
	float flareStrengthOld;
	bool inWater;
	bool inSub;
	
	protected void Start()
	{
		fogOld = RenderSettings.fog;
		fogModeOld = RenderSettings.fogMode;
		fogColorOld = RenderSettings.fogColor;
		fogDensityOld = RenderSettings.fogDensity;
		fogStartDistanceOld = RenderSettings.fogStartDistance;
		fogEndDistanceOld = RenderSettings.fogEndDistance;
		ambientLightOld = RenderSettings.ambientLight;
		
		haloStrengthOld = RenderSettings.haloStrength;
		flareStrengthOld = RenderSettings.flareStrength;
	}
	
	/// <summary>
	/// Drops entries that are inactive at call time from waters for good, so later frames never
	/// turn them on; every entry must be assigned.
	/// </summary>
	public void InitDynamicQuality()
	{
		print("init dynamic quality");
		
		List<GameObject> goList = new List<GameObject>();
		
		foreach (GameObject go in waters)
		{
			if (go.activeSelf)
			{
				goList.Add(go);
			}
		}
		
		waters = goList.ToArray();
	}
	
	/// <summary>
	/// With no sub colliders left, the object can no longer count as inside a sub, so water objects
	/// stay shown when out of water.
	/// </summary>
	public void ClearSubColliders()
	{
		subColliders = new Collider[0];
	}
	
	public bool GetInSub()
	{
		return inSub;
	}
	
	protected void LateUpdate()
	{
		// Height is the baseline; the water colliders can only turn it on, the sub colliders can
		// only turn it off.
		inWater = transform.position.y < waterLevel;
		inSub = false;
		
		foreach (Collider c in waterColliders)
		{
			if (c && ColliderRaycastContains(transform.position, c))
			{
				inWater = true;
				break;
			}
		}
		
		// Checked after water, so a point inside both a water and a sub collider ends with inWater
		// false and inSub true.
		foreach (Collider c in subColliders)
		{
			if (c && ColliderRaycastContains(transform.position, c))
			{
				inWater = false;
				inSub = true;
				break;
			}
		}
		
		if (inWater)
		{
			RenderSettings.fogMode = fogMode;
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogDensity = fogDensity;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
			RenderSettings.ambientLight = ambientLight;
			
			RenderSettings.haloStrength = haloStrength;
			RenderSettings.flareStrength = flareStrength;
			
			RenderSettings.fog = true;
			
			foreach (GameObject go in waters)
			{
				if (go)
				{
					go.SetActive(true);
				}
			}
			
			if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Play();
			}
		}
		else
		{
			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Pause();
			}
			
			RenderSettings.fogMode = fogModeOld;
			RenderSettings.fogColor = fogColorOld;
			RenderSettings.fogDensity = fogDensityOld;
			RenderSettings.fogStartDistance = fogStartDistanceOld;
			RenderSettings.fogEndDistance = fogEndDistanceOld;
			RenderSettings.ambientLight = ambientLightOld;
			
			RenderSettings.haloStrength = haloStrengthOld;
			RenderSettings.flareStrength = flareStrengthOld;
			
			RenderSettings.fog = fogOld;
			
			// In a sub the water objects are hidden; out of water and not in a sub they are shown.
			if (inSub)
			{
				foreach (GameObject go in waters)
				{
					if (go)
					{
						go.SetActive(false);
					}
				}
			}
			else
			{
				foreach (GameObject go in waters)
				{
					if (go)
					{
						go.SetActive(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Casts a ray from the point toward the collider's bounds center, limited to 1.1 times that
	/// distance, e.g. 11 units for a center 10 units away. Collider.Raycast does not hit a surface
	/// from inside the collider, so no hit is read as the point being inside.
	/// </summary>
	bool ColliderRaycastContains(Vector3 posToCheck, Collider colliderToCheck)
	{
		bool contain = false;
		
		Vector3 offsetVector = colliderToCheck.bounds.center - posToCheck;
		Ray ray = new Ray(posToCheck, offsetVector.normalized);
		
		// Drawn only in the editor's Scene view.
		Debug.DrawRay(posToCheck, offsetVector); 
		
		RaycastHit hitInfo;
		
		if (!colliderToCheck.Raycast(ray, out hitInfo, offsetVector.magnitude * 1.1f))
		{
			contain = true;
		}
		
		return contain;
	}
}
