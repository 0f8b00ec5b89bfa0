// Stands in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values, ObscuredPrefs kept in PlayerPrefs unencrypted.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int _value;

		private ObscuredInt(int value) { _value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value._value; }

		public bool Equals(ObscuredInt other) { return _value == other._value; }
		public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
		public override int GetHashCode() { return _value.GetHashCode(); }
		public override string ToString() { return _value.ToString(); }
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private bool _value;

		private ObscuredBool(bool value) { _value = value; }

		/// <summary>
		/// Unlike the toolkit's ObscuredBool, this stub has no implicit conversion back to bool, so
		/// its value cannot be read out.
		/// </summary>
		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }

		public bool Equals(ObscuredBool other) { return _value == other._value; }
		public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
		public override int GetHashCode() { return _value.GetHashCode(); }
		public override string ToString() { return _value.ToString(); }
	}

	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly string _value;

		public ObscuredString() : this(string.Empty) { }

		private ObscuredString(string value) { _value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString value) { return (object)value == null ? null : value._value; }

		public bool Equals(ObscuredString other) { return (object)other != null && _value == other._value; }
		public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
		public override int GetHashCode() { return _value.GetHashCode(); }
		public override string ToString() { return _value; }
	}

	public static class ObscuredPrefs
	{
		public static bool HasKey(string key) { return UnityEngine.PlayerPrefs.HasKey(key); }
		public static int GetInt(string key) { return UnityEngine.PlayerPrefs.GetInt(key); }
		public static string GetString(string key) { return UnityEngine.PlayerPrefs.GetString(key); }
		public static void SetInt(string key, int value) { UnityEngine.PlayerPrefs.SetInt(key, value); }
		public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(key, value); }
		public static void Save() { UnityEngine.PlayerPrefs.Save(); }
		public static void DeleteAll() { UnityEngine.PlayerPrefs.DeleteAll(); }
	}
}
