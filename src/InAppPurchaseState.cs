/*
 * Store purchase outcomes with fixed values 0 to 3.
 */
using UnityEngine;

public enum InAppPurchaseState {
	Purchased 	= 0,
	Failed 		= 1,
	Deferred    = 2,
	Restored    = 3
}
