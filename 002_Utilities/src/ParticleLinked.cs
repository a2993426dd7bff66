/*
 * Starts and stops every child ParticleSystem in response to OnLinkedTouch, each after its
 * optional delay, and shuts them off for good on disassembly.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/ParticleLinked")]
public class ParticleLinked : MonoBehaviour
{

    public bool on = false; // is the particle system on?
    public float emitterOnDelay;
    public float emitterOffDelay;

    public bool canOn = true;

    public void OnLinkedTouch(bool onState)
    {
        // Starts a coroutine only when the request differs from the current state.
        if (canOn)
        {
            if (on == false)
            {

                if (onState)
                {
                    StartCoroutine(On());
                }
            }
            else if (on)
            {
                if (!onState)
                {
                    StartCoroutine(Off());
                }
            }
        }
    }

    private IEnumerator On()
    {
        if (this.canOn && this.on == false)
        {
            // Set before the delay, so a repeat request during the wait starts nothing.
            on = true;

            if (emitterOnDelay > 0f)
            {
                yield return new WaitForSeconds(this.emitterOnDelay);
                // An Off during the delay clears on, cancelling this start.
                if (!on)
                {
                    yield break;
                }
            }

            // Children are looked up at play time, so systems added later are included.
            ParticleSystem[] childSystems = this.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem child in childSystems)
            {
                if (child)
                {
                    child.Play();
                }
            }
        }
    }

    private IEnumerator Off()
    {
        // Cleared at once so a pending On cancels; the stop itself waits for emitterOffDelay.
        on = false;

        if (emitterOffDelay > 0f)
        {
            yield return new WaitForSeconds(this.emitterOffDelay);
        }

        ParticleSystem[] childSystems = this.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem child in childSystems)
        {
            if (child)
            {
                child.Stop();
            }
        }
    }

	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{
			StartCoroutine(Off());

			this.canOn = false;
		}
	}
}
