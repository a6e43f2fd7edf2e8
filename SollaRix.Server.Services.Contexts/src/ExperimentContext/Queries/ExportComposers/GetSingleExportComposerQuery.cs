/*
 * Builds an export file for one composer from its event definition, the script it was created from
 * and the field lists that script still holds. HandleAsync reads the composer definition, finds
 * the script id in the creation event and rejects the multiple-random script type. It then strips
 * certain completion events, and AddScriptAndFieldListAsync fills the shared
 * AggregateExportDefinitionList before the composer is appended. IExportAggregate turns the
 * finished list into the file returned in the response.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExportComposers;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExportComposers
{
    public class GetSingleExportComposerQuery : IHandleSingleQuery<ExportElcQuery, ExportComposerResponse>
    {
        private readonly IExportAggregate _exportAggregate;

        public GetSingleExportComposerQuery(IExportAggregate exportAggregate)
        {
            _exportAggregate = exportAggregate;
        }

        public async Task<ExportComposerResponse> HandleAsync(ExportElcQuery query, CancellationToken token)
        {
            AggregateExportDefinitionList list = new();

            var composerDefinition = await _exportAggregate.GetExportDefinitionAsync<ComposerAggregate>(query.ComposerId).ConfigureAwait(false);

            var scriptId = Guid.Empty;
            var scriptType = ScriptTypeEnum.Random;
            // Scans every event: if there are several IComposerCreated events the last one wins,
            // and if there are none the script id stays Guid.Empty and the type stays Random.
            foreach (var @event in composerDefinition.Events)
            {
                if (@event is IComposerCreated composerCreated)
                {
                    scriptId = composerCreated.Script.ScriptId;
                    scriptType = composerCreated.ScriptType;
                }
            }

            // This case is rejected before any script or field list is loaded, so the response
            // carries no file and no name.
            if (scriptType == ScriptTypeEnum.MultipleRandom)
            {
                return new ExportComposerResponse{IsSuccessful = false};
            }
            
            // Drops the import, add-to-experiment and copy completion events from the composer's
            // event set before it is written into the export.
            composerDefinition.Events.RemoveWhere(@event => @event is ImportComposerFinished or AddComposerToExperimentFinished or CopyComposerFinished or ComposerCopyAsyncFinished);

            // Field lists and then the script are appended first, so the list ends up ordered as
            // field lists, then script, then composer.
            await AddScriptAndFieldListAsync(scriptId, list).ConfigureAwait(false);

            list.Definitions.Add(composerDefinition);
            list.ExportDefinitionVersion = 1;
            var file = await _exportAggregate.CreateExportFileAsync(list).ConfigureAwait(false);

            // When the query gives no file name, the response falls back to Composer.elc.
            return new ExportComposerResponse
            {
                File = file,
                Name = string.IsNullOrEmpty(query.FileName) ? "Composer.elc" : query.FileName,
                IsSuccessful = true
            };
        }

        private async Task AddScriptAndFieldListAsync(Guid scriptId, AggregateExportDefinitionList list)
        {
            var scriptDefinition = await _exportAggregate.GetExportDefinitionAsync<ScriptAggregate>(scriptId).ConfigureAwait(false);

            List<Guid> fieldListIds = new();

            // Replays add and remove events in order to find the field lists still attached: Added
            // A, Added B, Removed A leaves [B]. Remove drops only the first matching id, so an id
            // added twice and removed once stays in the list.
            foreach (var @event in scriptDefinition.Events)
            {
                switch (@event)
                {
                    case FieldListAdded fieldListAdded:
                        fieldListIds.Add(fieldListAdded.FileListId);
                        break;
                    case FieldListRemoved fieldListRemoved:
                        fieldListIds.Remove(fieldListRemoved.FileListId);
                        break;
                }
            }

            foreach (var guid in fieldListIds)
            {
                var fieldListDefinition = await _exportAggregate.GetExportDefinitionAsync<FieldListAggregate>(guid).ConfigureAwait(false);
                list.Definitions.Add(fieldListDefinition);
            }

            list.Definitions.Add(scriptDefinition);
        }
    }
}
