/*
 * Command with no properties of its own; MaterialTypeAggregate turns it into MaterialTypeDeleted
 * unless the stored ShortName is "--".
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;


namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands
{
    [BelongsToAggregate(typeof(MaterialTypeAggregate), false)]
    public class DeleteMaterialType : CommandBase
    {
    }
}
