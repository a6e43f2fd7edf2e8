/*
 * Command carrying the matchcode, optional description and optional Base64-encoded picture for a
 * new electrode, with the same fields and matchcode interface as ChangeElectrode.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte;

[BelongsToAggregate(typeof(ElectrodeAggregate), true)]
public class CreateElectrode : CommandBase, IChangeMatchcodeAndDescription
{
    public string? Base64Picture { get; set; }
    
    public string Matchcode { get; set; }
    
    public string? Description { get; set; }
}
