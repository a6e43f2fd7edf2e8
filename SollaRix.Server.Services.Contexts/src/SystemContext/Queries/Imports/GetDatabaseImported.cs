/*
 * Answers the imported-database query by scanning the client settings read model for the record
 * whose id equals SystemContextConstants.ClientSettingsId. The result is wrapped in a new
 * response, and the handler does its work synchronously.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.Imports
{
	public class GetDatabaseImported : IHandleSingleQuery<GetDatabaseImportedQuery, DatabaseImportedInfo>
    {
        private readonly IReadModelReader<Queries.ClientSettings.ClientSettings> _reader;

		public GetDatabaseImported(IReadModelReader<Queries.ClientSettings.ClientSettings> reader)
		{
			_reader = reader;
		}

		public Task<DatabaseImportedInfo> HandleAsync(GetDatabaseImportedQuery query, CancellationToken token)
        {
            // Any stops at the first match, and an empty read model gives false.
            var imported = _reader.Get().Any(item => item.ResponseId == SystemContextConstants.ClientSettingsId);

            // The response gets a fresh random id and version 0 on each call, so its id names no
            // stored record. Task.FromResult hands back an already completed task.
            return Task.FromResult(new DatabaseImportedInfo(Guid.NewGuid(), 0) { Imported = imported });
        }
    }
}
