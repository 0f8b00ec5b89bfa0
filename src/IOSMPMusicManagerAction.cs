/*
 * Music player playback state, repeat mode and shuffle mode, each with explicit hexadecimal values
 * starting at zero.
 */
using UnityEngine;

public enum MP_MusicPlaybackState {
	Stopped				= 0x00,
	Playing				= 0x01,
	Paused				= 0x02,
	MPMInterrupted		= 0x03,
	SeekingForward		= 0x04,
	SeekingBackward		= 0x05
};

/// <summary>
/// Default is 0 here and in the shuffle enum, so a zeroed field reads as Default.
/// </summary>
public enum MP_MusicRepeatMode {
	Default				= 0x00,
	None				= 0x01,
	One					= 0x02,
	All					= 0x03
};

public enum MP_MusicShuffleMode {
	Default				= 0x00,
	Off					= 0x01,
	Songs				= 0x02,
	Albums				= 0x03
};
