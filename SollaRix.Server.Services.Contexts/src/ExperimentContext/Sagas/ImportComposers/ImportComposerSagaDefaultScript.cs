/*
 * Query response that carries a script body as an array of 16-bit unsigned values; the response id
 * and version number go to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers;

public sealed class ImportComposerSagaDefaultScript : ResponseBase
{
    public ushort[] Body { get; set; }

    public ImportComposerSagaDefaultScript(Guid responseId, long versionNumber, ushort[] body) : base(responseId, versionNumber)
    {
        // Keeps the array reference that was passed in; no copy is made.
        Body = body;
    }
}
