using UnityEngine;

/// <summary>
/// Bubbles.
/// 
/// Changes the maximum lifetime value of bubbles with the rise height visible to user.
/// The lower the buoyancy, the higher the lifetime.
/// 
/// Required Level Editor setup:
/// - Particle
/// 
/// Do not modify unless you know/ are comfortable with programming in Unity3D and OpenGL.
/// </summary>
[AddComponentMenu("Objects/Bubbles")]
public class Bubbles : MonoBehaviour
{
    // Shortest distance from the water's surface(or the hold) to Particle GameObject(particle prefab)
    // Used to sense Particle GameObject when in water with it
    public float waterLevel;

    // Distance check
    // waterLevel - particle height
    private float depth;
    
    // Bubble's Lifespan
    // Applied form of free falling formula
    private float lifetime;
    
    // Particle Wet check
    private bool inWater;

    // Loading
    void Start()
    {
    }

    // Called once per frame after update
    protected void LateUpdate()
    {
        // Needs a ParticleSystem on the same object.
        ParticleSystem thisPS = GetComponent<ParticleSystem>();
        // Lifetime is the time to fall the depth under gravity, sqrt(2 * depth / |g|); a depth of
        // 4.9 with g at 9.81 gives about 1 second, and above the water line it is 0.
        if (thisPS.IsAlive())
        {
            // Wet check with Particle GameObject
            inWater = transform.position.y < waterLevel;

            // Distance check between between particles and watersides
            depth = waterLevel - transform.position.y;

            // Solvended the lifetime of the free fall formula
            lifetime = inWater ? Mathf.Sqrt(2 * depth / Mathf.Abs(Physics.gravity.y)) : 0;

            // Update lifetime
            GetComponent<ParticleSystem>().startLifetime = lifetime;
        }
    }
}
