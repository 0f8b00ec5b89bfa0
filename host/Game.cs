// The start's public face for Program and the tests: servers, scenes and the command loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using ExitGames.Client.Photon;
using StandInServers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace CangkulanHost
{
	public sealed class Game
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static readonly Assembly GameAssembly = typeof(LansaRen.Cangkulan.Model.MyData).Assembly;

		public Store Store { get; private set; }
		public BackEnd BackEnd { get; private set; }
		public GameServer GameServer { get; private set; }
		public string ServerUrl { get; private set; }
		bool _quit;

		public bool HasEnded { get { return _quit || Engine.HasQuit; } }

		/// <summary>Starts both server stand-ins, registers the four scenes and loads scene 0.
		/// dataDir (if given) becomes CANGKULAN_DATA. No frame runs until a `run`.</summary>
		public static Game Start(string dataDir)
		{
			if (dataDir != null)
				Environment.SetEnvironmentVariable("CANGKULAN_DATA", dataDir);
			Game game = new Game();
			game.Store = Store.Load(System.IO.Path.Combine(Application.persistentDataPath, "backend.json"));
			game.BackEnd = new BackEnd(game.Store);
			game.ServerUrl = game.BackEnd.Start();
			game.GameServer = new GameServer(game.Store);
			PhotonPeer.LoopbackServer = game.GameServer;
			Scenes.Register(game.ServerUrl);
			Engine.LoadScene(0);
			return game;
		}

		/// <summary>Runs one command line and returns what it printed ("" if nothing).</summary>
		public string Execute(string commandLine)
		{
			List<string> words = Split(commandLine);
			if (words.Count == 0)
				return "";
			try
			{
				switch (words[0])
				{
					case "run":
						float seconds;
						if (words.Count != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
							return "usage: run seconds";
						Engine.Run(seconds);
						return "";
					case "call":
						return words.Count < 2 ? "usage: call Type.Method args..." : Call(words[1], words.Skip(2).ToList());
					case "print":
						return words.Count != 2 ? "usage: print Type.member" : Print(words[1]);
					case "quit":
						Quit();
						return "";
					default:
						return "unknown command: " + words[0];
				}
			}
			catch (TargetInvocationException e)
			{
				return "exception: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message;
			}
			catch (Exception e)
			{
				return "exception: " + e.GetType().Name + ": " + e.Message;
			}
		}

		/// <summary>Quits the game (if not yet), stops the servers and resets the engine.</summary>
		public void Stop()
		{
			Quit();
			BackEnd.Stop();
			PhotonPeer.LoopbackServer = null;
			Engine.Reset();
		}

		void Quit()
		{
			if (!_quit && !Engine.HasQuit)
				Application.Quit();
			_quit = true;
		}

		string Call(string target, List<string> args)
		{
			string error;
			object component;
			Type type = Resolve(target, out component, out error);
			if (type == null)
				return error;
			string name = target.Substring(target.LastIndexOf('.') + 1);
			// Overloads with this name and argument count (public ones, what a button can be wired to
			// in a scene, before the handlers the code wires itself); those taking an InputField come last.
			IEnumerable<MethodInfo> methods = type.GetMethods(Members)
				.OrderBy(m => !m.IsPublic)
				.Where(m => m.Name == name && m.GetParameters().Length == args.Count)
				.OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(InputField)));
			if (!methods.Any())
				return "unknown method: " + target + " with " + args.Count + " argument(s)";
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = new object[args.Count];
				bool ok = true;
				for (int i = 0; i < args.Count && ok; i++)
					ok = TryConvert(args[i], parameters[i].ParameterType, out values[i]);
				if (!ok)
					continue;
				if (!method.IsStatic && component == null)
					return "no active " + type.Name;
				method.Invoke(method.IsStatic ? null : component, values);
				return "";
			}
			return "bad arguments for " + target;
		}

		string Print(string target)
		{
			string error;
			object component;
			Type type = Resolve(target, out component, out error);
			if (type == null)
				return error;
			string name = target.Substring(target.LastIndexOf('.') + 1);
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				PropertyInfo property = field == null ? t.GetProperty(name, Members | BindingFlags.DeclaredOnly) : null;
				if (field == null && property == null)
					continue;
				bool isStatic = field != null ? field.IsStatic : property.GetGetMethod(true).IsStatic;
				if (!isStatic && component == null)
					return "no active " + type.Name;
				object owner = isStatic ? null : component;
				return Format(field != null ? field.GetValue(owner) : property.GetValue(owner));
			}
			return "unknown member: " + target;
		}

		/// <summary>Finds the game type named before the last dot (simple or full name) and, for a
		/// component type, its active component in the scene (a name shared by several types picks
		/// the one that has an active component).</summary>
		static Type Resolve(string target, out object component, out string error)
		{
			component = null;
			error = null;
			int dot = target.LastIndexOf('.');
			if (dot <= 0 || dot == target.Length - 1)
			{
				error = "expected Type.member: " + target;
				return null;
			}
			string typeName = target.Substring(0, dot);
			// Of the stand-ins, only the cheat detectors' hooks: a purchase is never recorded as paid from here.
			Type[] types = GameAssembly.GetTypes().Concat(typeof(Component).Assembly.GetTypes().Where(t => t.Namespace == "CodeStage.AntiCheat.Detectors"))
				.Where(t => t.FullName == typeName || t.Name == typeName).ToArray();
			if (types.Length == 0)
			{
				error = "unknown type: " + typeName;
				return null;
			}
			foreach (Type type in types)
			{
				if (typeof(Component).IsAssignableFrom(type))
				{
					Component found = Engine.Find(type);
					if (found != null)
					{
						component = found;
						return type;
					}
				}
			}
			return types[0];
		}

		static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (type == typeof(string))
				value = text;
			else if (type == typeof(int))
			{
				int i;
				if (int.TryParse(text, NumberStyles.Integer, inv, out i)) value = i;
			}
			else if (type == typeof(float))
			{
				float f;
				if (float.TryParse(text, NumberStyles.Float, inv, out f)) value = f;
			}
			else if (type == typeof(bool))
			{
				bool b;
				if (bool.TryParse(text, out b)) value = b;
			}
			else if (type.IsEnum)
			{
				object e;
				if (Enum.TryParse(type, text, true, out e)) value = e;
			}
			else if (type == typeof(InputField))
			{
				InputField field = new GameObject("InputField").AddComponent<InputField>();
				field.text = text;
				value = field;
			}
			return value != null;
		}

		static string Format(object value)
		{
			if (value == null)
				return "null";
			if (value is string || !(value is IEnumerable))
				return value.ToString();
			StringBuilder text = new StringBuilder();
			foreach (object item in (IEnumerable)value)
				text.Append(text.Length > 0 ? ", " : "").Append(item == null ? "null" : item.ToString());
			return text.ToString();
		}

		/// <summary>Splits on blanks; "double quotes" keep blanks inside one argument.</summary>
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					word = word ?? new StringBuilder();
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (word != null) words.Add(word.ToString());
					word = null;
				}
				else
					(word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null)
				words.Add(word.ToString());
			return words;
		}
	}
}
