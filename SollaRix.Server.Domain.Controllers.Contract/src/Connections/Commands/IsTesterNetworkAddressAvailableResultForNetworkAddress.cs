/*
 * Carries the result of checking one network address: three required pass/fail flags, three
 * optional nullable flags, and two version strings, all settable after initialization.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

public record IsTesterNetworkAddressAvailableResultForNetworkAddress
{
    public required String NetworkAddress { get; set; }
    public required Boolean IsNotInUse { get; set; }
    public required Boolean PingWorks { get; set; }
    public required Boolean StatusWorks { get; set; }
    /// <summary>
    /// Not marked required, so these three may stay null.
    /// </summary>
    public Boolean? IsDecoupled { get; set; }
    public Boolean? IsUpToDate { get; set; }
    public Boolean? IsSecure { get; set; }

    /// <summary>
    /// Neither version is required or initialized, so either may be null.
    /// </summary>
    public String CurrentVersion { get; set; }
    public String TargetVersion { get; set; }
}
