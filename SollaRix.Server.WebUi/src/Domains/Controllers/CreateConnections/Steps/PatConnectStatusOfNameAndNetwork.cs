/*
 * Two mutable records hold the state of a name check and a network check: a processing flag plus
 * nullable yes/no results, compared by value across all properties.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps
{
    public record PatConnectStatusOfName
    {
        public bool IsProcessing { get; set; }

        public bool? IsNameAvailable { get; set; }
    }

    public record PatConnectStatusOfNetwork
    {
        public bool IsProcessing { get; set; }

        public bool? PingWorks { get; set; }

        public bool? StatusWorks { get; set; }

        public bool? InUncoupled { get; set; }

        public bool? IsUpToData { get; set; }

        public bool? IsNotInUse { get; set; }

        public bool? IsSecure { get; set; }

        /// <summary>
        /// Versions stay plain strings; nothing here compares them.
        /// </summary>
        public string CurrentVersion { get; set; }

        public string TargetVersion { get; set; }
    }
}
