/*
 * Pairs a channel id with whether that channel's last error is visible.
 */
using System;

namespace SollaRix.Server.Contract.Notification.SignalR
{
    public class LastChannelErrorVisible
    {
        #region Properties

        public Guid ChannelId { get; set; }
        public bool IsVisible { get; set; }

        #endregion
    }
}
