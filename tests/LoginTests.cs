using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LansaRen.Cangkulan.Controller.HttpRequest;
using LansaRen.Cangkulan.Model;
using LansaRen.PHPServerConn.Util;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
	public class LoginTests : TestGame
	{
		[Fact]
		public void GuestFirstStartReachesMainMenuWithTheBackEndsGems()
		{
			StartAsGuest();
			Assert.Equal("Guest", Print("MyData.Name"));
			StandInServers.User user = Game.Store.Users[0];
			Assert.Equal(user.Gems.ToString(), Print("MyData.Gem"));
		}

		[Fact]
		public void SecondStartResumesTheSavedGuestWithoutTheLoginChoice()
		{
			List<StandInServers.User> users = Restart();
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Assert.Single(Game.Store.Users);
			Assert.Equal(users[0].GuestKey, Game.Store.Users[0].GuestKey);   // the back-end kept the guest in its file
			Assert.Equal(Game.Store.Users[0].SessionId, Print("MyData.SessionId"));
		}

		[Fact]
		public void FirstFacebookLoginSendsTheChosenNameSavesThePictureAndSignsInAgainAtTheNextStart()
		{
			Start();
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Assert.False(Panel("_loadingPanel").activeSelf);   // the login choice
			Do("call LoginManager.FacebookLogin");
			Assert.True(RunUntil(() => Panel("_setNamePanel").activeSelf));
			Do("call LoginManager.SetNameDone Budi");
			Assert.True(Panel("_setNameConfirmationPanel").activeSelf);
			Do("call LoginManager.SetNameConfirmationDone");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			StandInServers.User user = Game.Store.Users[0];
			Assert.Equal("Budi", user.Name);
			Assert.Equal(SPFacebook.StandInId, user.FacebookId);
			Assert.Equal("Budi", Print("MyData.Name"));
			Assert.True(File.Exists(Path.Combine(DataDir, "ProfilePicture.png")));
			Game.Stop();
			Start();   // Facebook's sign-in is restored at Init: no button, no offline panel
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Assert.Single(Game.Store.Users);
			Assert.Equal("Budi", Print("MyData.Name"));
		}

		[Fact]
		public void UnreachableBackEndOffersOfflineModeWithTheCachedStats()
		{
			Restart();
			Game.BackEnd.Stop();
			Do("run 3");
			Assert.True(Panel("_offlineModePanel").activeSelf);
			Do("call LoginManager.SetOfflineMode");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Assert.Equal("Guest", Print("MyData.Name"));
			Assert.Equal(PlayerPrefs.GetInt("Gem").ToString(), Print("MyData.Gem"));
			Assert.NotEqual("0", Print("MyData.Gem"));
		}

		[Fact]
		public void TryAgainRunsTheChainOnceTheBackEndIsBack()
		{
			Restart();
			Game.BackEnd.Stop();
			Do("run 3");
			Assert.True(Panel("_offlineModePanel").activeSelf);
			ServerSetting.Instance.serverUrl = Game.BackEnd.Start();
			Do("call LoginManager.TryAgain");
			Assert.False(Panel("_offlineModePanel").activeSelf);
			Assert.True(RunUntil(() => LoginManager.Instance.IsConnected));
		}

		[Fact]
		public void OtherServerVersionShowsTheUpdatePanelAndBothButtonsQuit()
		{
			foreach (string button in new[] { "UpdateClient", "CancelUpdate" })
			{
				Environment.SetEnvironmentVariable("CANGKULAN_SERVER_VERSION", "2");
				try { Start(); }
				finally { Environment.SetEnvironmentVariable("CANGKULAN_SERVER_VERSION", null); }
				Do("run 3");
				Assert.True(Panel("_updateClientVersionPanel").activeSelf);
				Do("call LoginManager." + button);
				Assert.True(Engine.HasQuit);
				Game.Stop();
			}
			Game = null;
		}

		[Fact]
		public void SetServerPointsBothServersAtThatAddressAndRunsTheChain()
		{
			Start();
			Do("run 3");
			Do("call LoginManager.SetServer 127.0.0.1");
			Assert.Equal("http://127.0.0.1:81/Cangkulan/index.php", Print("ServerSetting.serverUrl"));
			Assert.Equal("127.0.0.1", Print("NetworkController.IPAddress"));
			Do("run 1");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Do("call LoginManager.LoginAsGuest");
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Assert.Equal(Game.Store.Users[0].Gems.ToString(), Print("MyData.Gem"));
		}

		[Fact]
		public void GuestToFacebookLoginComesBackToMainMenuAsFacebook()
		{
			StartAsGuest();
			Do("call MenuController.GuestToFacebookLogin");
			Assert.True(RunUntil(() => Print("MyData.LoginType") == "1" && Application.loadedLevelName == "MainMenu" && LoginManager.Instance.IsConnected));
			StandInServers.User user = Game.Store.FindBySession(Print("MyData.SessionId"));
			Assert.Equal(SPFacebook.StandInId, user.FacebookId);
			Assert.Equal(1, PlayerPrefs.GetInt("LoginType"));
		}

		/// <summary>A first start as a guest, then the program started again on the same data
		/// folder; returns the first start's users.</summary>
		List<StandInServers.User> Restart()
		{
			StartAsGuest();
			List<StandInServers.User> users = Game.Store.Users;
			Game.Stop();
			Start();
			return users;
		}

		static GameObject Panel(string field)
		{
			return (GameObject)typeof(LoginManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LoginManager.Instance);
		}
	}
}
