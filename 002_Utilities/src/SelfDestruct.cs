/*
 * Destroys a disassembled part once it has rested undragged for selfDestructTime seconds, or once
 * more than selfDestructCount later parts of its category exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelfDestruct : MonoBehaviour {

	public float selfDestructTime;
	public int selfDestructCount;
	private Disassemble dis;
	private float timer;
	private int myCount;
	public string selfDestructCategory = "Default";
	/// <summary>
	/// Static and never decremented: it counts every instance started per category over the whole
	/// run.
	/// </summary>
	private static Dictionary<string, int> categoryCounts = new Dictionary<string, int>();
	
	private void Start () {
		dis = GetComponent<Disassemble>();					 
		if (!categoryCounts.ContainsKey(selfDestructCategory)) categoryCounts[selfDestructCategory] = 0;
		myCount = categoryCounts[selfDestructCategory]++;
	}
	
	
	private void FixedUpdate () {
		if(selfDestructTime > 0)
		if(dis.GetDisassembleState() == DisassembleState.Disassembled 
		&& !dis.IsDragging() 
		){		
			if(timer == 0)
				timer = Time.time;
			if((Time.time - timer) > selfDestructTime)
			{
				Destroy(gameObject);
			}						
		}
		if(selfDestructCount>0)
		if(dis.GetDisassembleState() == DisassembleState.Disassembled ) 
		{
			// Counts parts started after this one. With count 3, myCount 2 and a total of 6, 6 - 2
			// = 4 exceeds 3, so this part is destroyed.
			if (categoryCounts[selfDestructCategory] - myCount > selfDestructCount) 
			{
				Destroy(gameObject);
			}
		}
		
		
	}
	
	
}
