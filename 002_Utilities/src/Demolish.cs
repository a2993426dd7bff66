/*
 * Each physics step, sums the weightage of support beams whose Disassemble is Assembled and whose
 * Disassemble ancestors are also Assembled. Once that sum is at or below supportThreshold, it
 * marks this object Demolished and calls OnDisassemble twice on its own Disassemble. It relies on
 * Start caching that component before the first FixedUpdate.
 */
using System;
using UnityEngine;

public class Demolish : MonoBehaviour
{

	public enum DemolishState {
		Standing,
		Demolished
	}

    [Serializable]
    public class SupportBeam {
        public Disassemble dis;
        public float weightage = 1;
    }

    public SupportBeam[] supports;
    /// <summary>
    /// For example, with two supports of weightage 1 and threshold 0.5, a single lost support
    /// leaves a sum of 1 and the object stands; it collapses only when both are lost and the sum is
    /// 0.
    /// </summary>
    public float supportThreshold = 0.5f;
	public DemolishState demolishState = DemolishState.Standing;
	
	private Disassemble dis0;

	// Use this for initialization
	void Start () {
		dis0 = this.GetComponent<Disassemble>();
	}
	
    void FixedUpdate()
    {
        // With no supports the object never demolishes.
        if (supports.Length == 0)
            return;

		if (demolishState == DemolishState.Demolished)
			return;

        //Sum of weightage of this beam given all active connections to supports
        float sum = 0;

        foreach (SupportBeam sb in supports)
        {
            Disassemble dis = sb.dis;

            bool isActive = false;
            if (dis)
                isActive = dis.GetDisassembleState() == DisassembleState.Assembled;

            bool inHierarchy = true;
            // Walks up the support's parents. A non-Assembled ancestor drops the support unless
            // that ancestor is also an ancestor of this object, because the break then lies above
            // both.
            while (inHierarchy && dis && dis.transform.parent)
            {
                dis = dis.transform.parent.GetComponent<Disassemble>();
                if (dis)
                {
                    inHierarchy = dis.GetDisassembleState() == DisassembleState.Assembled;
                    //Check one-level upward since the connection might be between current beam and its parent
                    if (!inHierarchy)
                    {
                        Disassemble thisDis = dis0;
                        while (thisDis && thisDis.transform.parent)
                        {
                            thisDis = thisDis.transform.parent.GetComponent<Disassemble>();
                            if (thisDis && dis.gameObject == thisDis.gameObject) {
                                inHierarchy = true;
                            }
                        }


                    }
                }
            }

            isActive = isActive && inHierarchy;

            if (isActive)
            {

                sum += sb.weightage;
            }
        }

        //Demolish current disassemble
		if (sum <= supportThreshold && demolishState != DemolishState.Demolished) {
			print (this + " collapse");
			demolishState = DemolishState.Demolished;
		 	dis0.OnDisassemble();
		 	dis0.OnDisassemble();
		}

    }

}
