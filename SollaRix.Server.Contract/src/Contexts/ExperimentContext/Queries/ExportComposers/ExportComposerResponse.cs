/*
 * Response that carries an exported composer as a named byte array plus a success flag; it
 * implements IResponse directly instead of deriving from ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;

public class ExportComposerResponse : IResponse
{
    public string Name { get; set; }

    public byte[] File { get; set; }

    public Guid ResponseId { get; set; }

    public bool IsSuccessful { get; set; }
}
