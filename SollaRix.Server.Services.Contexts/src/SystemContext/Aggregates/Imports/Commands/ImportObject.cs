/*
 * Command bound to ImportAggregate that names one object and its Version. It exposes both through
 * the IImportVersion and IName interfaces, taken from the aggregate's validator Components
 * namespace.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands
{
    [BelongsToAggregateAttribute(typeof(ImportAggregate))]
    public class ImportObject : CommandBase, IImportVersion, IName
    {
        public string Version { get; set; }
        public string Name { get; set; }
    }
}
