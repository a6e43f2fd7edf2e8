/*
 * Pairs a name and a network address each with its own status object, and keeps an array of
 * address strings beside the single NetworkAddress.
 */
using SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;

public class PatConnectStatus
{
    public string Name { get; set; } = "";
    /// <summary>
    /// Status objects start as new instances rather than null.
    /// </summary>
    public PatConnectStatusOfName StatusOfName { get; set; } = new();

    public string[] NetworkAddresses { get; set; } = [];
    public string NetworkAddress { get; set; } = "";
    public PatConnectStatusOfNetwork StatusOfNetwork { get; set; } = new();
}
