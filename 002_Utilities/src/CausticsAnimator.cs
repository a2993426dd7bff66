/*
 * Alternates the Projector material's texture scale between set minimum and maximum values, with
 * the x and y axes flipping on their own repeating timers.
 */
using UnityEngine;

[AddComponentMenu("Objects/CausticsAnimator")]
public class CausticsAnimator : MonoBehaviour {

    public Vector2 scaleSpeed;
    public float minXScale;
    public float minYScale;
    public float maxXScale;
    public float maxYScale;

    Projector projector;


    void Start()
    {
        projector = GetComponent<Projector>();
        if (projector)
        {
            // Each axis repeats at its own interval in seconds, taken from scaleSpeed, and the
            // first flip happens at once. Without a Projector no timer starts, so the flip methods
            // never run.
            InvokeRepeating("FlipFlopX", 0, scaleSpeed.x);
            InvokeRepeating("FlipFlopY", 0, scaleSpeed.y);
        }

    }

    void FlipFlopX()
    {
        Vector2 scale = projector.material.mainTextureScale;

        // Any x other than exactly maxXScale jumps to the maximum. A starting scale between the
        // limits therefore goes to max on the first tick, and after that the ticks alternate
        // between min and max.
        if (scale.x != maxXScale)
        {
            projector.material.mainTextureScale = new Vector2(maxXScale, scale.y);
        }
        else
        {
            projector.material.mainTextureScale = new Vector2(minXScale, scale.y);
        }
    }

    void FlipFlopY()
    {
        Vector2 scale = projector.material.mainTextureScale;

        if (scale.y != maxYScale)
        {
            projector.material.mainTextureScale = new Vector2(scale.x, maxYScale);
        }
        else
        {
            projector.material.mainTextureScale = new Vector2(scale.x, minYScale);
        }
    }

}
