using LansaRen.Cangkulan.Model;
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
	}
}
