/*
 * Ad banner placement, TOP 0 and BOTTOM 1.
 */
using UnityEngine;

public enum iAdGravity {TOP, BOTTOM}
