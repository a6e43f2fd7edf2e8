/*
 * Command with no payload; the aggregate turns it directly into GraphColumnTemplateDeleted, which
 * clears the snapshot's name and templates.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands
{
    [BelongsToAggregate(typeof(GraphColumnTemplateAggregate), false)]
    public class DeleteGraphColumnTemplate : CommandBase
    {
    }
}
