/*
 * A sealed command whose only payload of its own is the raw bytes of a file, held in File.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers
{
    public sealed class ImportComposer : CommandBase
    {
        public byte[] File { get; set; }
    }
}
