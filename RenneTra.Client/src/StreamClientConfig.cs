using System;
using RenneTra.Shared.Data;

namespace RenneTra.Client
{
    public record StreamClientConfig
    {
        public StreamName Name { get; set; }
        /// <summary>
        /// Defaults to a broker on this machine at port 1881.
        /// </summary>
        public Uri ServerUri { get; set; } = new Uri("mqtt://localhost:1881");
        public Guid ClientId { get; set; }
        public string User { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        /// <summary>
        /// Wait after a failed connection attempt before the next one.
        /// </summary>
        public TimeSpan ReconnectDelay { get; set; } = TimeSpan.FromSeconds(20);
    }
}
