/*
 * Command carrying an electrode's new matchcode, optional description and optional Base64-encoded
 * picture, and implementing IChangeMatchcodeAndDescription so validators generic over that
 * interface can check it.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte;

[BelongsToAggregate(typeof(ElectrodeAggregate), false)]
public class ChangeElectrode : CommandBase, IChangeMatchcodeAndDescription
{
    public string? Base64Picture { get; set; }
    
    public string Matchcode { get; set; }
    
    public string? Description { get; set; }
}
