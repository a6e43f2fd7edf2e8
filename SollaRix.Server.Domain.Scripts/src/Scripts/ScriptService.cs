/*
 * Serves script reads and writes through query and command handlers, working on one repository and
 * the shared transaction taken from each context. Listing and single lookups map stored scripts to
 * DTOs. Loading one script also pulls its executions and experiment when it targets an experiment.
 * Create-or-update first validates the command, then rebuilds the script with a bumped version,
 * saves it and syncs executions. It then hands a background operation back for live updates. A
 * separate query proposes a free copy name by appending numbered suffixes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Autofac;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Domain.Scripts.Contract;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.Scripts.Scripts.Extensions;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Domain.Scripts.Validators;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Domain.Scripts.LuaScripts;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.Scripts
{
    /// <summary>
    /// Implements each handler interface on one class, so every query and command about scripts
    /// shares the same injected repositories and cross-domain services.
    /// </summary>
    public class ScriptService : IScriptService,
        IListQueryHandler<ListScriptsQuery, ScriptListItemDto>,
        ISingleQueryHandler<GetSingleScriptListItemQuery, ScriptListItemDto>,
        ISingleQueryHandler<GetScriptQuery, ScriptDto>,
        ICommandHandler<DeleteScriptCommand>,
        ICommandHandler<CreateOrUpdateScriptCommand>,
        ISingleQueryHandler<GetScriptDuplicateNameQuery, GetScriptDuplicateNameResultDto>
    {
        private readonly IScriptRepository _scriptRepository;
        private readonly IScriptExperimentCrossDomainService _scriptExperimentService;
        private readonly IScriptScriptExecutionCrossDomainService _scriptScriptExecutionCrossDomainService;
        private readonly ICommandExecutor _commandExecutor;
        private readonly ScriptCommandValidatorCollection _validator;
        private readonly IComposerBaseScriptRepository _baseScriptRepository;

        public ScriptService(IScriptRepository scriptRepository, IScriptExperimentCrossDomainService scriptExperimentService,
            ScriptCommandValidatorCollection scriptCommandValidators, IComposerBaseScriptRepository baseScriptRepository, IScriptScriptExecutionCrossDomainService scriptScriptExecutionCrossDomainService, ICommandExecutor commandExecutor)
        {
            _scriptRepository = scriptRepository;
            _scriptExperimentService = scriptExperimentService;
            _validator = scriptCommandValidators;
            _baseScriptRepository = baseScriptRepository;
            _scriptScriptExecutionCrossDomainService = scriptScriptExecutionCrossDomainService;
            _commandExecutor = commandExecutor;
        }

        /// <summary>
        /// Returns one page of master-data scripts plus a separate count for the same search
        /// string. TotalCount is therefore the number of all matches, not the length of Items.
        /// </summary>
        public async Task<ListResult<ScriptListItemDto>> HandleAsync(QueryContext<ListScriptsQuery> context)
        {
            var request = context.Query;

            var transaction = context.Transaction;

            var scripts = await _scriptRepository.LoadAllPagedFromMasterDataAsync(request.SearchString, request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false);
            var numberOfScripts = await _scriptRepository.CountAllFromMasterDataAsync(request.SearchString, transaction).ConfigureAwait(false);

            return new ListResult<ScriptListItemDto>
            {
                Items = scripts.Select(i => i.ToListItemDto()).ToArray(),
                TotalCount = numberOfScripts
            };
        }

        public async Task<SingleResult<ScriptListItemDto>> HandleAsync(QueryContext<GetSingleScriptListItemQuery> context)
        {
            var request = context.Query;

            var transaction = context.Transaction;

            // A missing id yields SingleResult.Empty rather than an exception.
            var scripts = await _scriptRepository.LoadAsync(request.ScriptId, transaction).ConfigureAwait(false);
            if (scripts == null)
            {
                return SingleResult<ScriptListItemDto>.Empty;
            }

            return scripts.ToListItemDto().ToSingleResult();
        }

        public async Task<SingleResult<ScriptDto>> HandleAsync(QueryContext<GetScriptQuery> context)
        {
            var request = context.Query;

            var transaction = context.Transaction;

            var script = await _scriptRepository.LoadAsync(request.ScriptId, transaction).ConfigureAwait(false);

            // Stay null unless the script targets an experiment; ToDto and the connected lists
            // below must cope with these nulls.
            ScriptScriptExecution[] executions = null;
            ScriptExperiment experiment = null;
            // The null-conditional pattern match lets a missing script skip the cross-domain
            // calls, so the null check after this block is reached safely.
            if (script?.Target is ExperimentScriptTarget scriptExperimentTarget)
            {
                executions = await _scriptScriptExecutionCrossDomainService.ListScriptExecutionsForAsync(scriptExperimentTarget.ExperimentId, scriptExperimentTarget.ExperimentCellGroupId, script.Id, transaction).ConfigureAwait(false);
                experiment = await _scriptExperimentService.LoadExperimentAsync(scriptExperimentTarget.ExperimentId, transaction).ConfigureAwait(false);
            }

            if (script == null)
            {
                return SingleResult<ScriptDto>.Empty;
            }

            // Connects the experiment id, which may be null, and the execution ids, falling back
            // to an empty Guid array when no executions were loaded.
            return script.ToDto(executions, experiment).ToSingleResult().WithConnected("Experiment", experiment?.Id).WithConnected("ScriptExecution", executions?.Select(i => i.ScriptExecutionId) ?? Array.Empty<Guid>());
        }

        /// <summary>
        /// Returns scriptName unchanged when no script with that name exists for the target.
        /// Otherwise it tries numbered candidates until a lookup finds nothing.
        /// </summary>
        private async Task<string> GetCopyNameAsync(string scriptName, IScriptTarget target, SharedTransaction transaction)
        {
            var script = await _scriptRepository.LoadByNameAsync(scriptName, target, transaction).ConfigureAwait(false);

            if (script == null) return scriptName;

            var scriptNameCopy = scriptName;
            script = await _scriptRepository.LoadByNameAsync(scriptNameCopy, target, transaction).ConfigureAwait(false);
            var copyNumber = 1;
            var candidateName = scriptNameCopy;

            // copyNumber is raised before the first candidate is built, so suffixes start at 2.
            // Example: with "A" and "A (2)" taken, "A (2)" is checked and found, then "A (3)" is
            // free and returned.
            while (script != null)
            {
                copyNumber += 1;
                candidateName = $"{scriptNameCopy} ({copyNumber})";

                script = await _scriptRepository.LoadByNameAsync(candidateName, target, transaction).ConfigureAwait(false);
            }

            return candidateName;
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<DeleteScriptCommand> context)
        {
            var transaction = context.Transaction;

            var request = context.Command;

            // Removes every id in the command in one repository call within the command's
            // transaction.
            await _scriptRepository.DeleteManyAsync(request.ScriptIds, transaction, false).ConfigureAwait(false);

            // Deletion sends a list-level change rather than per-entity updates.
            context.Notifications.AddListChange("Script", nameof(DeleteScriptCommand));

            return CommandResult.Ok();
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateScriptCommand> context)
        {
            var transaction = context.Transaction;

            var request = context.Command;

            // The validators receive the transaction, the repository, the experiment service, this
            // service and the command executor as context objects. The result is handed to the
            // context before any script is loaded or written.
            var validationResult = await _validator.ValidateAsync(request, new List<object> { transaction, _scriptRepository, _scriptExperimentService, this, _commandExecutor }, context.CancellationToken).ConfigureAwait(false);
            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            var script = await _scriptRepository.LoadExistingOrDefaultAsync(request.ScriptId, transaction).ConfigureAwait(false);

            // Decided before script is overwritten below, because afterwards it is never null.
            var isNew = script == null;
            // Id prefers the stored id, then the requested id, then a new Guid. Version adds one
            // to the stored version, so stored 3 becomes 4 and a new script gets 0.
            script = new Script
            {
                Id = script?.Id ?? request.ScriptId ?? Guid.NewGuid(),
                Version = (script?.Version ?? -1) + 1, //When a new Script needes to be created it has version == 0
                Name = request.Name.Trim(),
                Description = request.Description,
                Content = request.Content ?? throw new ArgumentNullException("Content"),
                Target = request.ScriptTarget
            };

            // Only new scripts get a position and Lua content from the helper. Both steps run
            // before the save so the stored row includes them.
            if (isNew)
            {
                await ScriptCreationHelper.SetNextFreePositionAsync(script, _scriptRepository, transaction).ConfigureAwait(false);
                await ScriptCreationHelper.SetLuaScriptContentAsync(script, _baseScriptRepository, transaction).ConfigureAwait(false);
            }

            await _scriptRepository.CreateOrUpdateAsync(script, transaction).ConfigureAwait(true);

            // Experiment-targeted scripts have their executions brought in line inside the same
            // transaction as the save.
            if (script.Target is ExperimentScriptTarget)
            {
                await _scriptScriptExecutionCrossDomainService.UpdateScriptIfNecessaryAsync(script, transaction).ConfigureAwait(false);
            }

            // inform other clients that something changed on Model-Level
            if (isNew) context.Notifications.AddListChange("Script", nameof(CreateOrUpdateScriptCommand));
            else context.Notifications.AddEntityUpdate("Script", script.Id, nameof(CreateOrUpdateScriptCommand));


            // The work runs later as a background operation, outside this transaction, reading the
            // saved script through c.Parameter. For non-experiment targets it only returns the
            // entity result for the script id.
            var commandOperation = new OperationCommand<Script>
            {
                Parameter = script,
                Description = "Live Update in Background",
                Work = async (c) =>
                {
                    if (c.Parameter.Target is ExperimentScriptTarget target)
                    {
                        await _scriptExperimentService.ScriptInExperimentChangedAsync(target.ExperimentId, nameof(CreateOrUpdateScriptCommand)).ConfigureAwait(false);
                        await _scriptScriptExecutionCrossDomainService.LiveUpdateScriptAsync(c.Parameter).ConfigureAwait(false);
                    }
                    return BackgroundOperationResult.Entity(script.Id);
                }
            };

            // Returns an accepted result that carries the live-update operation instead of a plain
            // Ok.
            return AcceptedCommandResult.Accept(commandOperation);
        }

        public async Task<SingleResult<GetScriptDuplicateNameResultDto>> HandleAsync(QueryContext<GetScriptDuplicateNameQuery> context)
        {
            var request = context.Query;
            var transaction = context.Transaction;

            // The target is passed on so name clashes are checked only among scripts for that
            // target.
            var scriptName = await GetCopyNameAsync(request.OldScriptName, request.Target, transaction).ConfigureAwait(false);

            return new GetScriptDuplicateNameResultDto
            {
                Name = scriptName
            };
        }
    }
}
