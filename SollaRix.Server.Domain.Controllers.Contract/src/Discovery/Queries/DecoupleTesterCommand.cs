/*
 * Command naming the tester to decouple by its required hostname.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;

[EntityInformation(Name = "DiscoveredController")]
public class DecoupleTesterCommand : BaseCommand
{
    public required string TesterHostname { get; set; }
    /// <summary>
    /// Stays 0 unless the sender sets it.
    /// </summary>
    public int MajorVersion { get; set; } = 0;
}
