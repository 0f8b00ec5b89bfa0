// Stands in for Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors): keep the callback; StandInRaise() reports a detection.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	/// <summary>
	/// Nothing here detects anything on its own, unlike the toolkit's detector.
	/// </summary>
	public class ObscuredCheatingDetector
	{
		private static Action _onDetected;
		public static void StartDetection(Action callback) { _onDetected = callback; }
		public static void StandInRaise() { if (_onDetected != null) _onDetected(); }
	}

	public class InjectionDetector
	{
		private static Action _onDetected;
		public static void StartDetection(Action callback) { _onDetected = callback; }
		public static void StandInRaise() { if (_onDetected != null) _onDetected(); }
	}

	public class SpeedHackDetector
	{
		private static Action _onDetected;
		public static void StartDetection(Action callback) { _onDetected = callback; }
		public static void StandInRaise() { if (_onDetected != null) _onDetected(); }
	}
}
