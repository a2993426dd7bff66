/*
 * Counts linked Disassembled events. When the count reaches zero, it moves its unlisted children
 * up to its own parent and registers them with the parent's Reparenter so they count as attached
 * there. It then disassembles itself and sends an OnDetach message, which Reconstrain handles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Reparenter : MonoBehaviour {
	
	public GameObject[] attachedObjects;		
	/// <summary>
	/// Number of events needed before detaching; with 4, the fourth detaches. Later events push it
	/// below zero, so Detach runs once.
	/// </summary>
	public int state = 4;
	public bool disassembleOnDetach  = true;
	private Disassemble dis;
			
	protected void Start () {	
		dis = GetComponent<Disassemble>();
	}
	
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{			
		if(dis && dis.isExploded)					
			return;
		
		print(this + " reparenter recv");
		if(distate == DisassembleState.Disassembled)
		{
			state--;
			if(state == 0)
			{
				Detach();
			}
		}
	}
	
	private void AddAttached(GameObject gm)
	{
		GameObject[] tmp = new GameObject[attachedObjects.Length+1];
		Array.Copy(attachedObjects,tmp,attachedObjects.Length);
		tmp[tmp.Length - 1] = gm;
		attachedObjects = tmp;
		
	}
	
	private void Detach()
	{		
		// Children are collected first and reparented afterwards so the child list is not changed
		// during enumeration; children on the Shadow layer stay with this object.
		List<Transform> nonAttached = new List<Transform>();		
		bool isAttached = false;
		if(transform.parent)
		{	
			foreach(Transform child in transform)																				
			{	
				isAttached = false;
			    foreach(GameObject att in attachedObjects)
				{
					if(att == child.gameObject)
					{
						isAttached = true;
						break;						
					}
				}
				if(child.gameObject.layer == LayerMask.NameToLayer("Shadow"))
					isAttached = true;
				if(!isAttached)
				nonAttached.Add(child);
			}
						
			foreach(Transform tr in nonAttached)
			{				
				print("reparent " + tr + " to " + transform.parent);
				tr.parent = transform.parent;				
				if(tr.GetComponent<Disassemble>()) 					
					tr.GetComponent<Disassemble>().ResetProgressTransform();
				
				
				
				Reparenter rep = transform.parent.GetComponent<Reparenter>();
				
				if(rep)
					rep.AddAttached(tr.gameObject);
			}
					
		}
		if(dis)
		if(disassembleOnDetach)
		{
			dis.OnDisassemble();
         	dis.SetConvex();
			dis.OnDisassemble();
		}				
		gameObject.SendMessage("OnDetach",null, SendMessageOptions.DontRequireReceiver);
	}
}
