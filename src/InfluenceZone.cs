/*
 * Keeps the set of colliders currently inside this trigger whose layer is in layerMask. Each frame
 * it drops members that were disabled or deactivated, because those produce no exit event. count
 * is taken before pruning, so it can lag by one frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfluenceZone : MonoBehaviour
{
	public LayerMask layerMask;
	public HashSet<Collider> inside;
	public int count;
	
	private Stack<Collider> removalStack;
	
	private void Start() {
		inside = new HashSet<Collider>();
		removalStack = new Stack<Collider>();
	}
	
	private void Update() {
		count = inside.Count;
		
		// A HashSet cannot be modified while it is being enumerated, so removals are collected on
		// a stack and applied after the loop.
		foreach (Collider collider in inside) {
			if (!collider.enabled || !collider.gameObject.activeInHierarchy) {
				removalStack.Push(collider);
			}
		}
		
		while (removalStack.Count != 0) {
			inside.Remove(removalStack.Pop());
		}
	}
	
	private void OnTriggerEnter(Collider collider) {
		// Tests the collider's layer bit in the mask. Example: layer 8 checks bit value 256.
		if ((layerMask.value & 1 << collider.gameObject.layer) != 0) {
			inside.Add(collider);
		}
	}
	
	private void OnTriggerExit(Collider collider) {
		if ((layerMask.value & 1 << collider.gameObject.layer) != 0) {
			inside.Remove(collider);
		}
	}
}
