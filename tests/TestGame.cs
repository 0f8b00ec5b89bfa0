using System;
using System.IO;
using System.Linq;
using CangkulanHost;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.View;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
	/// <summary>Starts the program as host does, in a data folder of the test's own, and stops it afterwards.</summary>
	public abstract class TestGame : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "cangkulan-test-" + Guid.NewGuid().ToString("N"));
		protected Game Game;

		protected Game Start()
		{
			Game = Game.Start(DataDir);
			return Game;
		}

		/// <summary>Runs one host command; a reply from the host (unknown member, exception...) fails the test.</summary>
		protected void Do(string command)
		{
			Assert.Equal("", Game.Execute(command));
		}

		protected string Print(string target)
		{
			return Game.Execute("print " + target);
		}

		/// <summary>Taps, with the host's `tap`, the first button listed with that text.</summary>
		protected void TapText(string text)
		{
			string line = Game.Execute("tap").Split('\n').Select(l => l.TrimEnd('\r')).First(l => l.EndsWith(": " + text));
			Do("tap " + line.Substring(0, line.Length - text.Length - 2));
		}

		/// <summary>Drags onto the table, with the host's `drag`, the hand's card that plays the model's card at that index.</summary>
		protected void Drag(int modelIndex)
		{
			int n = Engine.Find<PlayerCardsViewer>().Cards.FindIndex(card =>
			{
				DragCardHandler handler = card.GetComponent<DragCardHandler>();
				return handler != null && handler.enabled && handler.IndexObject == modelIndex;
			});
			Do("drag " + n);
		}

		protected bool RunUntil(Func<bool> condition, float seconds = 30)
		{
			return Engine.RunUntil(condition, seconds);
		}

		/// <summary>A first start through to MainMenu as a guest.</summary>
		protected void StartAsGuest()
		{
			Start();
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Do("call LoginManager.LoginAsGuest");
			Assert.True(RunUntil(() => UnityEngine.Application.loadedLevelName == "MainMenu"));
			Do("run 1");
		}

		public virtual void Dispose()
		{
			if (Game != null)
				Game.Stop();
			Game = null;
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
