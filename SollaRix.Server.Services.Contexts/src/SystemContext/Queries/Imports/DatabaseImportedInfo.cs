/*
 * Response for the imported-database query, carrying one flag that says whether the client
 * settings record exists in its read model.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports
{
    public class DatabaseImportedInfo : ResponseBase
    {
        public DatabaseImportedInfo(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }

        public bool Imported { get; set; }
    }
}
