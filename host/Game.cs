// The start's public face for Program and the tests: servers, scenes and the command loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using ExitGames.Client.Photon;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.View;
using StandInServers;
using UnityEngine;
using UnityEngine.EventSystems;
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
			game.BackEnd.Version = int.Parse(Environment.GetEnvironmentVariable("CANGKULAN_SERVER_VERSION") ?? "1", CultureInfo.InvariantCulture);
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
					case "tap":
						return words.Count > 3 ? "usage: tap [Name [n]]" : Tap(words.Skip(1).ToList());
					case "set":
						return words.Count != 3 ? "usage: set Type.member[.member...] value" : Set(words[1], words[2]);
					case "drag":
						return words.Count > 2 ? "usage: drag [n]" : Drag(words.Skip(1).ToList());
					case "print":
						return words.Count != 2 ? "usage: print Type.member[.member...]" : Print(words[1]);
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
			int dot = target.LastIndexOf('.');
			if (dot <= 0 || dot == target.Length - 1)
				return "expected Type.Method: " + target;
			object component;
			Type type = Resolve(target.Substring(0, dot), out component);
			if (type == null)
				return "unknown type: " + target.Substring(0, dot);
			string name = target.Substring(dot + 1);
			// Public methods only, what a button can be wired to in a scene (no property accessors);
			// overloads taking an InputField come last.
			IEnumerable<MethodInfo> methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.Where(m => !m.IsSpecialName && m.Name == name && m.GetParameters().Length == args.Count)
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

		/// <summary>A tap on the n-th active Button of that name: what is wired to its onClick runs.
		/// With no name, lists the buttons that can be tapped now.</summary>
		static string Tap(List<string> args)
		{
			Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>();
			if (args.Count == 0)
				return string.Join(Environment.NewLine, buttons.Where(b => b.enabled && b.interactable)
					.Select(b => b.name + " " + buttons.Where(o => o.name == b.name).ToList().IndexOf(b) + ButtonText(b)));
			int n = 0;
			if (args.Count == 2 && !int.TryParse(args[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				return "usage: tap [Name [n]]";
			Button button = buttons.Where(b => b.name == args[0]).ElementAtOrDefault(n);
			if (button == null || !button.enabled)
				return "no active button " + args[0] + " " + n;
			if (!button.interactable)
				return "not interactable: " + args[0] + " " + n;
			button.onClick.Invoke();
			return "";
		}

		static string ButtonText(Button button)
		{
			// Its own label, else the first text of the row it stands in.
			Text text = button.GetComponentInChildren<Text>() ?? (button.transform.parent == null ? null : button.transform.parent.GetComponentInChildren<Text>());
			return text == null ? "" : ": " + text.text;
		}

		/// <summary>Types into an InputField, moves a Slider or switches a Toggle; what is wired to its change runs.</summary>
		static string Set(string path, string text)
		{
			object target;
			string error = Follow(path, out target);
			if (error != null)
				return error;
			Selectable selectable = target as Selectable;
			if (selectable == null || !(selectable is InputField || selectable is Slider || selectable is Toggle))
				return "not an input field, slider or toggle: " + path;
			if (!selectable.gameObject.activeInHierarchy || !selectable.interactable)
				return "not active or not interactable: " + path;
			object value;
			if (selectable is InputField)
				((InputField)selectable).text = text;
			else if (selectable is Slider && TryConvert(text, typeof(float), out value))
				((Slider)selectable).value = (float)value;
			else if (selectable is Toggle && TryConvert(text, typeof(bool), out value))
				((Toggle)selectable).isOn = (bool)value;
			else
				return "bad value for " + path + ": " + text;
			return "";
		}

		/// <summary>Drags the n-th card of the player's hand onto the table through its own DragCardHandler.
		/// With no n, lists the hand: each card's picture and whether it can be dragged now.</summary>
		static string Drag(List<string> args)
		{
			PlayerCardsViewer hand = Engine.Find<PlayerCardsViewer>();
			if (hand == null)
				return "no hand";
			if (args.Count == 0)
				return string.Join(Environment.NewLine, hand.Cards.Select((card, i) => i + " " + CardText(card)));
			int n;
			if (!int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0 || n >= hand.Cards.Count)
				return "no card " + args[0];
			DragCardHandler drag = hand.Cards[n].GetComponent<DragCardHandler>();
			if (drag == null || !drag.enabled)
				return "card " + n + " can't be dragged now";
			drag.OnBeginDrag(new PointerEventData());
			Input.mousePosition = drag.StartPosition + new Vector3(0, 200, 0);
			drag.OnDrag(new PointerEventData());
			drag.OnEndDrag(new PointerEventData());
			return "";
		}

		static string CardText(GameObject card)
		{
			Image image = card.GetComponent<Image>();
			DragCardHandler drag = card.GetComponent<DragCardHandler>();
			return (image == null || image.sprite == null ? card.name : image.sprite.name) + (drag != null && drag.enabled ? " (can be dragged)" : "");
		}

		static string Print(string path)
		{
			object value;
			string error = Follow(path, out value);
			return error ?? Format(value);
		}

		/// <summary>Follows Type.member[.member...]: the type (simple or full name) and its active component,
		/// then each field or property in turn; a number picks an item of a list.</summary>
		static string Follow(string path, out object value)
		{
			value = null;
			string[] parts = path.Split('.');
			Type type = null;
			int first = 1;
			for (; first < parts.Length; first++)
				if ((type = Resolve(string.Join(".", parts, 0, first), out value)) != null)
					break;
			if (type == null)
				return parts.Length < 2 ? "expected Type.member: " + path : "unknown type: " + path;
			for (int i = first; i < parts.Length; i++)
			{
				int index;
				IList list = value as IList;
				if (list != null && int.TryParse(parts[i], out index))
				{
					if (index < 0 || index >= list.Count)
						return "no item " + index + " in " + string.Join(".", parts, 0, i);
					value = list[index];
				}
				else
				{
					string error = Member(i == first ? type : null, ref value, parts[i]);
					if (error != null)
						return error + ": " + string.Join(".", parts, 0, i + 1);
				}
			}
			return null;
		}

		/// <summary>Reads a field or property of the value (or, with a type and no value, a static one).</summary>
		static string Member(Type type, ref object value, string name)
		{
			if (type == null)
			{
				if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
					return "null";
				type = value.GetType();
			}
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				PropertyInfo property = field == null ? t.GetProperty(name, Members | BindingFlags.DeclaredOnly) : null;
				if (field == null && property == null)
					continue;
				bool isStatic = field != null ? field.IsStatic : property.GetGetMethod(true).IsStatic;
				if (!isStatic && value == null)
					return "no active " + type.Name;
				object owner = isStatic ? null : value;
				value = field != null ? field.GetValue(owner) : property.GetValue(owner);
				return null;
			}
			return "unknown member";
		}

		/// <summary>Finds the game type of that name (simple or full) and, for a component type, its active
		/// component in the scene (a name shared by several types picks the one that has an active component).</summary>
		static Type Resolve(string typeName, out object component)
		{
			component = null;
			// Of the stand-ins, only the cheat detectors' hooks: a purchase is never recorded as paid from here.
			Type[] types = GameAssembly.GetTypes().Concat(typeof(Component).Assembly.GetTypes().Where(t => t.Namespace == "CodeStage.AntiCheat.Detectors"))
				.Where(t => t.FullName == typeName || t.Name == typeName).ToArray();
			if (types.Length == 0)
				return null;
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
			if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))   // destroyed reads as null
				return "null";
			if (value is string || !(value is IEnumerable))
				return value.ToString();
			// Items that are lists themselves (e.g. the table's piles) in brackets.
			return string.Join(", ", ((IEnumerable)value).Cast<object>().Select(item => item is IEnumerable && !(item is string) ? "[" + Format(item) + "]" : Format(item)));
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
