/*
 * Carries no data and is bound to ImportAggregate. Unlike the other import commands, its attribute
 * passes true as a second argument.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands
{
    [BelongsToAggregateAttribute(typeof(ImportAggregate), true)]
    public class CreateImport : CommandBase
    { }
}
