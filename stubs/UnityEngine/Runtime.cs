// Stands in for Unity's runtime services (UnityEngine: Time, Random, Input, PlayerPrefs, Application, Resources, Debug, attributes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => Engine.Step;
		public static float time => (float)Engine.now;
		public static int frameCount => Engine.frameCount;
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	public static class Input
	{
		// Settable here so a test can place the pointer (Unity's is read-only).
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Always false here; Unity reports whether the key went down this frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
		}
		static Store store;
		/// <summary>
		/// Kept as a JSON file, where Unity uses the registry or a plist, depending on the
		/// platform.
		/// </summary>
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store S
		{
			get
			{
				if (store != null) return store;
				store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null;
				return store ??= new Store();
			}
		}
		internal static void Drop() { store = null; }
		static void Remove(string key) { S.Int.Remove(key); S.Float.Remove(key); S.String.Remove(key); }

		public static void SetInt(string key, int value) { Remove(key); S.Int[key] = value; }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => S.Int.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetFloat(string key, float value) { Remove(key); S.Float[key] = value; }
		public static float GetFloat(string key) => GetFloat(key, 0);
		public static float GetFloat(string key, float defaultValue) => S.Float.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { Remove(key); S.String[key] = value ?? ""; }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => S.String.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.Int.ContainsKey(key) || S.Float.ContainsKey(key) || S.String.ContainsKey(key);
		public static void DeleteKey(string key) { Remove(key); }
		public static void DeleteAll() { store = new Store(); }
		public static void Save()
		{
			if (store == null) return;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}
	}

	public static class Application
	{
		public static int loadedLevel => Engine.loadedLevel;
		public static string loadedLevelName => Engine.loadedLevelName;
		public static void LoadLevel(string name)
		{
			int index = Engine.SceneIndex(name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.RequestLoad(index);
		}
		public static string persistentDataPath
		{
			get
			{
				// Taken from an environment variable or the home folder, not Unity's per-company,
				// per-product folder.
				var path = Environment.GetEnvironmentVariable("CANGKULAN_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cangkulan");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
		/// <summary>
		/// Only logs here; Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal static void Drop() { loaded.Clear(); }
		public static Object Load(string path) => Load(path, typeof(GameObject));
		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = systemTypeInstance.FullName + ":" + path;
			if (loaded.TryGetValue(key, out var o)) return o;
			var name = Path.GetFileName(path);
			// Any path yields a new object here, never null; Unity returns null for a missing
			// resource.
			o = systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) ? new GameObject(name, true) : Engine.NewAsset(systemTypeInstance, name);
			return loaded[key] = o;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindAll(type, false);
	}

	public static class Debug
	{
		static string Text(object message) => message == null ? "Null" : message.ToString();
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception.ToString().Replace(Environment.NewLine, " | ")); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
