/*
 * Command with no data beyond CommandBase that targets an electrolyte for deletion. It does not
 * implement IChangeMatchcodeAndDescription.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands
{
    using SollaRix.Server.Contract.Infrastructure;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte;

    [BelongsToAggregate(typeof(ElectrolyteAggregate))]
    public class DeleteElectrolyte : CommandBase
    {
    }
}
