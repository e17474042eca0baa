using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// When an invitation is received by the client, this delegate will
    /// be called to determine if the game should accept the invitation
    /// automatically, or if it should allow the player to preview/decline
    /// the invitation in the platform provided UI.
    ///
    /// This will be passed in a Invitation and a flag that is true if the invitation
    /// should be automatically accepted, otherwise false.
    ///
    /// Games which do not provide a delegate will always have the platform
    /// provided UI, allowing the user to choose to play or decline each
    /// invitation.  Games may choose to provide a delegate to handle
    /// automatically rejecting the invitation.  In this case, the OnInvitationReceived
    /// method will be called so the game will get notification.  OnInvitationRemoved
    /// will be called in the case where the server times out, or the user has
    /// rejected the invitation external to the game (in the notification area,
    /// or through the platform provided view.
    /// </summary>
    /// <param name="invitation">Invitation.</param>
    /// <param name="shouldAutoAccept">The value to be set for shouldAutoAccept.</param>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation,
        bool shouldAutoAccept);
}
