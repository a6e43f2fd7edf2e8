/*
 * Query to export one composer, chosen by ComposerId, to the given file name, with a correlation
 * id. It has no MessagePack key attributes.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers
{
    public record ExportElcQuery : IQuery
    {
        public Guid ComposerId { get; init; }
        public string FileName { get; init; }
        public Guid CorrelationId { get; init; }
    }
}
