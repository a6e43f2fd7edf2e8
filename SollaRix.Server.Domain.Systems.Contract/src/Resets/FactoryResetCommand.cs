using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Resets;

/// <summary>
/// Resets the server to its delivery state; runs the reset script as a background job.
/// </summary>
[EntityInformation(Name = "System")]
public class FactoryResetCommand : BaseCommand
{
    public string RootPassword { get; init; } = string.Empty;
}
