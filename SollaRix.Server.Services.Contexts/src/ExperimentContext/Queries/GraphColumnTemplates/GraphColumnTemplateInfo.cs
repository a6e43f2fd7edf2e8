/*
 * Summary response for a graph column template that adds only a Name to the id and version kept by
 * ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates;

public class GraphColumnTemplateInfo : ResponseBase
{
    public GraphColumnTemplateInfo(Guid responseId, long versionNumber, string name) : base(responseId, versionNumber)
    {
        Name = name;
    }

    public string Name { get; set; }
}
