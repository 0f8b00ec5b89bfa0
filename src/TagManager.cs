/*
 * Shared string constants for tag names, so callers compare against one definition instead of
 * repeated literals.
 */
using UnityEngine;

public class TagManager{
    public const string TapButtonTag = "Tap";
    public const string ConfirmButtonTag = "Confirm";
    public const string AudioTag = "Audio";
    public const string BoosterOtherCard = "BoosterOtherCard";
    public const string OtherCard = "OtherCard";	
}
