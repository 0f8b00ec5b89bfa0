/*
 * Lobby callbacks for a received invitation, joining a room by id, and inviting a friend into a
 * seat index.
 */
using System;
using Cangkulan.Controller;
using Random = System.Random;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    public delegate void InvitationHandler(InvitationRequest request);
    public delegate void JoinGameHandler(string roomId);
    public delegate void SendInviteFriendHandler(string fbId, int seatIndex);
}
