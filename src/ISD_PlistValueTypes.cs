/*
 * Value kinds a plist entry can hold, numbered 0 (String) to 5 (Dictionary).
 */
using UnityEngine;
using System;

public enum ISD_PlistValueTypes {String, Integer, Float, Boolean, Array, Dictionary}
