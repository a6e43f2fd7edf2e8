/*
 * Command for deleting an electrode, adding no fields, so only what CommandBase holds travels with
 * it.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte;

[BelongsToAggregate(typeof(ElectrodeAggregate), false)]
public class DeleteElectrode : CommandBase
{
}
