/*
 * Outcome of an experiment export: a folder to zip, file name, stream, error message, response id
 * and success flag. MessagePack serializes it by integer keys.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using MessagePack;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports
{
    [MessagePackObject()]
    public record ExperimentExportResponse : IResponse
    {
        [Key(0)]
        public string FolderToZip { get; set; }

        [Key(1)]
        public string FileName { get; set; }

        [Key(2)]
        public Stream Stream { get; set; }

        [Key(3)]
        public string ErrorMessage { get; set; }

        [Key(4)]
        public Guid ResponseId { get; set; }

        [Key(5)]
        public bool IsSuccessful { get; set; }
    }
}
