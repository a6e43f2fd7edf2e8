/*
 * Response describing an import: a version string, whether it was imported, and how many objects
 * it covered. All three are set through the constructor but stay writable afterwards.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports
{
    public class Import : ResponseBase
    {
        public Import(Guid responseId, long versionNumber, string version, bool isImported, int objectsImported) : base(responseId, versionNumber)
        {
            this.Version = version;
            this.IsImported = isImported;
            this.ObjectsImported = objectsImported;
        }

        public string Version { get; set; }

        public bool IsImported { get; set; }

        public int ObjectsImported { get; set; }
    }
}
