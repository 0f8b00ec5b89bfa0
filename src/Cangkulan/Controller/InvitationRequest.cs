/*
 * Plain data for one invite: sender, invited user, seat and room.
 */
namespace Cangkulan.Controller
{
	public class InvitationRequest
	{
		public string InviteBy;
		public int InviteUserID;
		public int SeatIndex;
		public string RoomName;
		public string RoomID;
	}

}
