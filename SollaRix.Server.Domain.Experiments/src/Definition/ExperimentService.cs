/*
 * Serves reads and writes for experiments. It answers list, single, name-suggestion and neighbour
 * queries, and it handles commands that create, duplicate and delete experiments, their cell
 * groups and their scripts. Queries load experiments from the repository and gather scripts, test
 * cells, channels, executions and temperature controllers through the cross-domain services. They
 * then overlay live progress from active data collectors onto the executions, map everything to
 * DTOs and attach connected ids. Commands validate through the shared validator collection before
 * writing, then load, change and save within the context transaction and record change
 * notifications. Deletion runs in two phases: a command marks experiments as Deleting and starts
 * execution cleanup, and DeleteExperimentIfAlreadyRequestedAsync later removes only those still in
 * that state.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Experiments.Definition.Extensions;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Experiments.Validators;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation.Results;
using ExperimentScriptExecution = SollaRix.Server.Domain.Experiments.Execution.ExecutionControl.ExperimentScriptExecution;

namespace SollaRix.Server.Domain.Experiments.Definition
{
    /// <summary>
    /// One HandleAsync overload serves each query or command type it is registered for. The context
    /// passed in carries the message, the shared transaction, the cancellation token and, for
    /// commands, the notification collector. Command handlers raise validation errors through
    /// CollectWarningsOrThrowOnError. The delete-experiment handler turns any exception into a
    /// failed result, and the duplicate-cell-group handler returns a validation failure when the
    /// group is missing. On success, creating and duplicating handlers return the id of the
    /// affected entity.
    /// </summary>
    public class ExperimentService :
        IExperimentService,
        IListQueryHandler<ListExperimentsQuery, ExperimentDto>,
        IListQueryHandler<ListSpecificExperimentsQuery, ExperimentDto>,
        IListQueryHandler<ListLeanExperimentsQuery, LeanExperimentDto>,
        ISingleQueryHandler<GetExperimentQuery, ExperimentDto>,
        ISingleQueryHandler<GetLeanExperimentQuery, LeanExperimentDto>,
        ICommandHandler<DeleteExperimentCommand>,
        ICommandHandler<CreateOrUpdateExperimentCommand>,
        ICommandHandler<DuplicateExperimentCommand>,
        ISingleQueryHandler<GetExperimentNewOrDuplicateNameQuery, GetExperimentNewOrDuplicateNameResult>,
        ISingleQueryHandler<GetNeighbourExperimentIdQuery, NeighbourExperimentDto>,
        ICommandHandler<CreateOrUpdateExperimentCellGroupCommand>,
        ICommandHandler<DeleteExperimentCellGroupCommand>,
        ICommandHandler<DuplicateExperimentCellGroupCommand>,
        ISingleQueryHandler<GetExperimentGroupNewNameQuery, GetExperimentGroupNewNameResult>,
        ISingleQueryHandler<GetExperimentDataViewNewNameQuery, GetExperimentDataViewNewNameResult>,
        ICommandHandler<DeleteExperimentScriptCommand>,
        ICommandHandler<MoveExperimentScriptDownCommand>,
        ICommandHandler<MoveExperimentScriptUpCommand>,
        ICommandHandler<SetExperimentScriptStartTemperatureCommand>
    {
        /// <summary>
        /// Main store for experiment aggregates, including their cell groups and cell references.
        /// Every load and save here is given a transaction.
        /// </summary>
        private readonly IExperimentRepository _experimentRepository;
        /// <summary>
        /// Used only by DeleteExperimentIfAlreadyRequestedAsync, which receives no command context
        /// and so creates and commits its own transaction.
        /// </summary>
        private readonly ITransactionFactory _transactionFactory;
        /// <summary>
        /// Source of experiment numbers. Callers read the next value with GetNextAsync and then
        /// advance it with a separate IncrementAsync call in the same transaction; the name query
        /// only reads it.
        /// </summary>
        private readonly IExperimentCounterRepository _counterRepository;
        private readonly IExperimentScriptCrossDomainService _experimentScriptCrossDomainService;
        private readonly IExperimentTestCellCrossDomainService _experimentTestCellService;
        /// <summary>
        /// Resolves channel references, keyed by string, either from loaded test cells or from a
        /// set of test cell tags.
        /// </summary>
        private readonly IExperimentControllerCrossDomainService _experimentControllerService;
        /// <summary>
        /// Loads stored script executions, exposes the currently active data collectors and starts
        /// deleting executions. It is also handed to the validators and to GenerateRelativePath.
        /// </summary>
        private readonly IExperimentScriptExecutionCrossDomainService _experimentScriptExecutionService;
        private readonly IExperimentTemperatureControllerCrossDomainService _experimentTemperatureControllerCrossDomainService;
        /// <summary>
        /// Holds the validators for every command handled here. Each call passes a different array
        /// of context objects, such as the transaction, repositories, the loaded experiment or
        /// services, for the matching validator to draw on.
        /// </summary>
        private readonly ExperimentCommandValidatorCollection _validator;
        /// <summary>
        /// Runs child commands under a parent context. It is used only by TryFreeEarlyAsync to free
        /// occupied test cells early.
        /// </summary>
        private readonly ICommandExecutor _executor;

        public ExperimentService(
            IExperimentRepository experimentRepository,
            ITransactionFactory transactionFactory,
            IExperimentCounterRepository counterRepository,
            IExperimentScriptCrossDomainService experimentScriptCrossDomainService,
            IExperimentTestCellCrossDomainService experimentTestCellService,
            IExperimentControllerCrossDomainService experimentControllerService,
            IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService,
            IExperimentTemperatureControllerCrossDomainService experimentTemperatureControllerCrossDomainService,
            ExperimentCommandValidatorCollection experimentCommandValidators,
            ICommandExecutor executor)
        {
            _experimentRepository = experimentRepository;
            _transactionFactory = transactionFactory;
            _counterRepository = counterRepository;
            _experimentScriptCrossDomainService = experimentScriptCrossDomainService;
            _experimentTestCellService = experimentTestCellService;
            _experimentControllerService = experimentControllerService;
            _experimentScriptExecutionService = experimentScriptExecutionService;
            _experimentTemperatureControllerCrossDomainService = experimentTemperatureControllerCrossDomainService;
            _validator = experimentCommandValidators;
            _executor = executor;
        }

        /// <summary>
        /// Pages experiments like the full list but maps them to lean DTOs. Only paging and search
        /// are copied into a ListExperimentsQuery so the shared load and count helpers can be
        /// reused. OnlyOpenExperiments is not copied, so this query cannot ask for the open-only
        /// branch.
        /// </summary>
        public async Task<ListResult<LeanExperimentDto>> HandleAsync(QueryContext<ListLeanExperimentsQuery> context)
        {
            ListLeanExperimentsQuery request = context.Query;
            var transaction = context.Transaction;

            ListExperimentsQuery fakedRequest = new ListExperimentsQuery()
            {
                CurrentPage = request.CurrentPage,
                PageSize = request.PageSize,
                SearchString = request.SearchString
            };

            Experiment[] experiments = await LoadExperimentsAsync(fakedRequest, transaction).ConfigureAwait(false);
            long experimentCount = await CountExperimentsAsync(fakedRequest, transaction).ConfigureAwait(false);

            // Test cells are not loaded here. Channels are looked up by the TestCellTag of every
            // cell reference, gathered into a set so a tag shared by several cells is requested
            // once.
            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(experiments, false, transaction).ConfigureAwait(false);
            HashSet<string> testCellTags = experiments.SelectMany(i => i.Groups).SelectMany(i => i.Cells).Select(i => i.TestCellTag).ToHashSet();
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCellTags).ConfigureAwait(false);
            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync(experiments, false, transaction).ConfigureAwait(false);
            ExperimentTemperatureController[] temperatureControllers = await _experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
            // Runs after executions are loaded and before mapping, so the DTOs carry live progress
            // from active collectors instead of only the stored values.
            UpdateActiveExecutionsFromCache(executions);

            IList<LeanExperimentDto> dtos = experiments.Select(i =>
                {
                    var leanDto = i.ToLeanDto(scripts, channels, executions, temperatureControllers);
                    // The relative path is set after mapping because it is built from the
                    // executions together with the execution service, which ToLeanDto does not
                    // receive.
                    leanDto.ExperimentRelativePath = i.GenerateRelativePath(executions, _experimentScriptExecutionService);
                    return leanDto;
                })
                .ToList();

            // The lean list returns plain Items with no connected ids, unlike the full list, which
            // returns ResultItems.
            return new ListResult<LeanExperimentDto>
            {
                Items = dtos.ToArray(),
                TotalCount = experimentCount
            };
        }

        /// <summary>
        /// Returns Empty when the id is unknown. Unlike the lean list, it loads the experiment's
        /// test cells and resolves channels from them. It attaches connected TestCell, Script and
        /// ScriptExecution ids to the single result.
        /// </summary>
        public async Task<SingleResult<LeanExperimentDto>> HandleAsync(QueryContext<GetLeanExperimentQuery> context)
        {
            GetLeanExperimentQuery request = context.Query;
            var transaction = context.Transaction;

            Experiment? experiment = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);

            if (experiment == null)
            {
                return SingleResult<LeanExperimentDto>.Empty;
            }

            ExperimentTestCell[] testCells = await _experimentTestCellService.LoadEntitiesByIdsAsync([experiment], transaction).ConfigureAwait(false);
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync([experiment], false, transaction).ConfigureAwait(false);
            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync([experiment], true, transaction).ConfigureAwait(false);
            ExperimentTemperatureController[] temperatureControllers = await _experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
            UpdateActiveExecutionsFromCache(executions);

            var resultDto = experiment.ToLeanDto(scripts, channels, executions, temperatureControllers);
            resultDto.ExperimentRelativePath = experiment.GenerateRelativePath(executions, _experimentScriptExecutionService);

            return resultDto
                .ToSingleResult()
                .WithConnected("TestCell", testCells.Select(i => i.Id))
                .WithConnected("Script", scripts.Select(i => i.Id))
                .WithConnected("ScriptExecution", executions.Select(i => i.ScriptExecutionId));
        }

        /// <summary>
        /// Full paged list. The page and the total count use the same branch condition. Related
        /// scripts, test cells, channels, executions and temperature controllers are loaded once
        /// for the whole page rather than per experiment, and each ToDto call receives those full
        /// arrays.
        /// </summary>
        public async Task<ListResult<ExperimentDto>> HandleAsync(QueryContext<ListExperimentsQuery> context)
        {
            ListExperimentsQuery request = context.Query;
            var transaction = context.Transaction;

            Experiment[] experiments = await LoadExperimentsAsync(request, transaction).ConfigureAwait(false);
            long experimentCount = await CountExperimentsAsync(request, transaction).ConfigureAwait(false);

            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(experiments, false, transaction).ConfigureAwait(false);
            ExperimentTestCell[] testCells = await _experimentTestCellService.LoadEntitiesByIdsAsync(experiments, transaction).ConfigureAwait(false);
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync(experiments, true, transaction).ConfigureAwait(false);
            ExperimentTemperatureController[] temperatureControllers = await _experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
            UpdateActiveExecutionsFromCache(executions);

            IList<ExperimentDto> dtos = experiments.Select(i =>
                {
                    var dto = i.ToDto(scripts, testCells, channels, executions, temperatureControllers);
                    dto.ExperimentRelativePath = i.GenerateRelativePath(executions, _experimentScriptExecutionService);
                    return dto;
                })
                .ToList();

            // Connected test cell and script execution ids are read from each mapped DTO's groups
            // and cells, so they cover only what the mapping placed in the DTO.
            return new ListResult<ExperimentDto>
            {
                ResultItems = dtos.Select(experimentDto => experimentDto
                        .ToListResultItem()
                        .WithConnected("TestCell", experimentDto.Groups.SelectMany(i => i.Cells).Select(i => i.TestCellId))
                        .WithConnected("ScriptExecution", experimentDto.Groups.SelectMany(i => i.Cells).SelectMany(i => i.Executions).Select(i => i.ScriptExecutionId)))
                    .ToArray(),
                TotalCount = experimentCount
            };
        }

        /// <summary>
        /// Loads exactly the requested ids with no paging and no TotalCount. The result is sorted
        /// by ExperimentNumber descending whatever order the ids came in; for example, numbers 3,
        /// 12 and 9 come back as 12, 9, 3.
        /// </summary>
        public async Task<ListResult<ExperimentDto>> HandleAsync(QueryContext<ListSpecificExperimentsQuery> context)
        {
            ListSpecificExperimentsQuery request = context.Query;
            var transaction = context.Transaction;

            Experiment[] experiments = await _experimentRepository.LoadAllAsync(request.ExperimentIds, transaction).ConfigureAwait(false);

            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(experiments, false, transaction).ConfigureAwait(false);
            ExperimentTestCell[] testCells = await _experimentTestCellService.LoadEntitiesByIdsAsync(experiments, transaction).ConfigureAwait(false);
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync(experiments, true, transaction).ConfigureAwait(false);
            ExperimentTemperatureController[] temperatureControllers = await _experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
            UpdateActiveExecutionsFromCache(executions);

            IList<ExperimentDto> dtos = experiments.Select(i =>
                {
                    var dto = i.ToDto(scripts, testCells, channels, executions, temperatureControllers);
                    dto.ExperimentRelativePath = i.GenerateRelativePath(executions, _experimentScriptExecutionService);
                    return dto;
                })
                .OrderByDescending(i => i.ExperimentNumber)
                .ToList();

            return new ListResult<ExperimentDto>
            {
                Items = dtos.ToArray()
            };
        }

        /// <summary>
        /// Takes the open-only query only when OnlyOpenExperiments is true; both null and false
        /// take the paged query. A null search string is passed as empty.
        /// </summary>
        private async Task<Experiment[]> LoadExperimentsAsync(ListExperimentsQuery request, SharedTransaction transaction)
        {
            return request.OnlyOpenExperiments == true
                ? await _experimentRepository.LoadAllOpenAsync(request.SearchString ?? string.Empty, request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false)
                : await _experimentRepository.LoadAllPagedAsync(request.SearchString ?? string.Empty, request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same condition as LoadExperimentsAsync. The non-open branch counts experiments
        /// in the Deleting or Open state that match the search string, without page arguments, so
        /// the total spans all pages.
        /// </summary>
        private async Task<long> CountExperimentsAsync(ListExperimentsQuery request, SharedTransaction transaction)
        {
            return request.OnlyOpenExperiments == true
                ? await _experimentRepository.CountAllOpenAsync(request.SearchString ?? string.Empty, request.CurrentPage, request.PageSize, transaction).ConfigureAwait(false)
                : await _experimentRepository.CountByStateAsync([ExperimentState.Deleting, ExperimentState.Open], request.SearchString ?? string.Empty, transaction).ConfigureAwait(false);
        }

        /// <summary>
        /// Overwrites loaded executions in place with live data. For each active collector's patch,
        /// every execution with the same ScriptExecutionId gets its runtime state, time,
        /// throughput, file size estimate, line count, progress, step, cycle, state description,
        /// stream and temperature requests, and output variables replaced. Executions without a
        /// matching collector keep their stored values. The work is one pass over the executions
        /// per patch.
        /// </summary>
        private void UpdateActiveExecutionsFromCache(ExperimentScriptExecution[] executions)
        {
            IReadOnlyList<DataCollectorPublicState> liveCollectors = _experimentScriptExecutionService.GetActiveExecutions();
            ScriptExecutionProgressPatchDto[] teamPatches = liveCollectors
                .Select(i => i.Patch)
                .ToArray();
            foreach (ScriptExecutionProgressPatchDto? teamPatch in teamPatches)
            {
                for (int i = 0; i < executions.Length; i++)
                {
                    // The null-conditional access lets a collector whose Patch is null pass
                    // through the loop, with its id compared as null.
                    if (executions[i].ScriptExecutionId == teamPatch?.ScriptExecutionId)
                    {
                        // Runtime state entries are converted with ToExperimentDto into a new
                        // array instead of being shared with the patch.
                        executions[i].RuntimeState = teamPatch.RuntimeState
                            .Select(dto => dto.ToExperimentDto())
                            .ToArray();
                        executions[i].Time = teamPatch.Time;
                        executions[i].AvgLinesPerSeconds = teamPatch.AvgLinePerSeconds;
                        executions[i].EstimatedFileSizeInMb = teamPatch.EstimatedFileSizeInMb;
                        executions[i].LineCount = teamPatch.LineCount;
                        executions[i].ProgressInPercent = teamPatch.Progress;
                        executions[i].Step = teamPatch.Step;
                        executions[i].Cycle = teamPatch.Cycle;
                        executions[i].ScriptExecutionStateDescription = teamPatch.StateDescription;
                        executions[i].DataStreamRequested = teamPatch.DataStreamRequested;
                        executions[i].TemperatureRequest = teamPatch.TemperatureRequest;
                        executions[i].OutputVariables = teamPatch.OutputVariables;
                    }
                }
            }
        }

        /// <summary>
        /// Returns Empty when the id is unknown. Otherwise it loads the same related data as the
        /// full list for a single experiment, and additionally attaches the ids of the resolved
        /// temperature controllers as connected entities.
        /// </summary>
        public async Task<SingleResult<ExperimentDto>> HandleAsync(QueryContext<GetExperimentQuery> context)
        {
            GetExperimentQuery request = context.Query;
            var transaction = context.Transaction;

            Experiment? experiment = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);

            if (experiment == null)
            {
                return SingleResult<ExperimentDto>.Empty;
            }

            ExperimentTestCell[] testCells = await _experimentTestCellService.LoadEntitiesByIdsAsync([experiment], transaction).ConfigureAwait(false);
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync([experiment], false, transaction).ConfigureAwait(false);
            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync([experiment], true, transaction).ConfigureAwait(false);
            ExperimentTemperatureController[] temperatureControllers = await _experimentTemperatureControllerCrossDomainService.LoadTemperatureControllersAsync(channels.Values).ConfigureAwait(false);
            UpdateActiveExecutionsFromCache(executions);

            var result = experiment.ToDto(scripts, testCells, channels, executions, temperatureControllers);
            result.ExperimentRelativePath = experiment.GenerateRelativePath(executions, _experimentScriptExecutionService);

            return result
                .ToSingleResult()
                .WithConnected("TestCell", testCells.Select(i => i.Id))
                .WithConnected("ScriptExecution", executions.Select(i => i.ScriptExecutionId))
                .WithConnected("Script", scripts.Select(i => i.Id))
                .WithConnected("TemperatureController", temperatureControllers.Select(i => i.TemperatureController.Id));
        }

        /// <summary>
        /// First phase of deletion. After validation it marks every found experiment as Deleting,
        /// saves it and asks the execution service to start deleting their script executions. The
        /// experiments themselves are removed later by DeleteExperimentIfAlreadyRequestedAsync.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentCommand> context)
        {
            // Any exception, including a validation error thrown by CollectWarningsOrThrowOnError,
            // is caught and returned as a failed result whose message lists the requested ids
            // joined by JoinByComma.
            try
            {
                var transaction = context.Transaction;
                DeleteExperimentCommand request = context.Command;

                ValidationResult validationResult = await _validator
                    .ValidateAsync(request, [transaction, _experimentScriptExecutionService], context.CancellationToken)
                    .ConfigureAwait(false);

                context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

                Experiment[] experiments = await _experimentRepository.LoadAllAsync(request.ExperimentIds, transaction).ConfigureAwait(false);
                foreach (Experiment experiment in experiments)
                {
                    // The state is saved before execution deletion starts, so the later removal
                    // step finds these experiments in the Deleting state. Ids with no stored
                    // experiment are simply absent from the loaded array.
                    experiment.State = ExperimentState.Deleting;
                    await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);
                }

                // Receives the requested ids rather than the loaded experiments, so ids that
                // matched nothing are passed on as well.
                await _experimentScriptExecutionService.StartDeletingScriptExecutionsByExperimentIdsAsync(request.ExperimentIds).ConfigureAwait(false);

                foreach (Experiment experiment in experiments)
                {
                    // Each deleted experiment is reported as an entity update rather than a list
                    // change, since it still exists in the Deleting state.
                    context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(DeleteExperimentCommand));
                }

                return CommandResult.Ok();
            }
            catch (Exception exec)
            {
                return CommandResult.Fail(exec, $"Deleting experiment(s) with id(s): {context.Command.ExperimentIds.Select(i => i.ToString()).JoinByComma()} failed");
            }
        }

        /// <summary>
        /// Second phase of deletion. For each id, the experiment and all its scripts are deleted
        /// only if it still exists and is in the Deleting state; other ids are skipped, so a
        /// repeated call or a stray id changes nothing. One transaction covers the whole loop and
        /// is committed once at the end; if any step throws, Commit is not reached.
        /// </summary>
        public async Task DeleteExperimentIfAlreadyRequestedAsync(Guid[] experimentIds)
        {
            using (SharedTransaction transaction = _transactionFactory.Create())
            {
                foreach (Guid experimentId in experimentIds)
                {
                    Experiment? experiment = await _experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);

                    if (experiment != null && experiment.State == ExperimentState.Deleting)
                    {
                        await _experimentRepository.DeleteAsync(experimentId, transaction).ConfigureAwait(false);
                        // A null group id is passed here, whereas the cell-group delete passes the
                        // group's id.
                        await _experimentScriptCrossDomainService.DeleteScriptsAsync(experimentId, null, transaction).ConfigureAwait(false);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Creates an experiment when no stored one matches the id, otherwise updates its name and
        /// description. New experiments take a number from the counter. Returns the experiment id.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateExperimentCommand> context)
        {
            var transaction = context.Transaction;
            CreateOrUpdateExperimentCommand request = context.Command;

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, transaction, _experimentRepository, _experimentScriptExecutionService, context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            Experiment? experiment = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            // Captured before the null-coalescing assignment below, which would otherwise make
            // every experiment look existing.
            bool isNew = experiment == null;

            // create experiment definition if null
            experiment ??= new Experiment
            {
                Id = request.ExperimentId.OrNewIfIsNullOrEmpty(),
                CreatedOn = DateTimeOffset.Now,
                Name = request.Name.Trim(),
                Description = request.Description ?? string.Empty,
                Groups = request.FirstGroup == null
                    ? []
                    : [
                        new CellGroup
                        {
                            Id = Guid.NewGuid(),
                            Name = request.FirstGroup.CellGroupName,
                            Description = request.FirstGroup.Description,
                        }
                    ],
            };

            // Applied to both new and loaded experiments, so an update changes only the name and
            // description. Groups, number and state of an existing experiment are kept. The name
            // is trimmed and a null description is stored as empty.
            experiment = experiment with
            {
                Name = request.Name.Trim(),
                Description = request.Description ?? string.Empty
            };

            if (isNew)
            {
                // Reads the next number and then advances the counter. For example, if
                // GetNextAsync returns 17, the experiment gets 17 and the counter moves past it.
                // Only new experiments consume a number.
                experiment.ExperimentNumber = await _counterRepository.GetNextAsync(transaction).ConfigureAwait(false);
                await _counterRepository.IncrementAsync(transaction).ConfigureAwait(false);
            }

            await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(true);

            if (isNew)
            {
                // A new experiment changes list membership and is reported as a list change; an
                // update is reported as an entity update.
                context.Notifications.AddListChange("Experiment", nameof(CreateOrUpdateExperimentCommand));
            }
            else
            {
                context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(CreateOrUpdateExperimentCommand));
            }

            return EntityCommandResult.Ok(experiment.Id);
        }

        /// <summary>
        /// Copies an experiment under a new id, name, description and number, resets its creation
        /// time, close time and state, then copies its scripts. When WithTestCells is set, cells
        /// held elsewhere are freed early first and only reusable cell references are kept;
        /// otherwise the copied groups keep no cells.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateExperimentCommand> context)
        {
            var transaction = context.Transaction;
            DuplicateExperimentCommand request = context.Command;

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, _experimentRepository, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            Experiment? sourceExperiment = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);

            // Throws for a missing source, so the code below can use sourceExperiment without null
            // checks.
            sourceExperiment.ThrowNotFoundForIdIfNull(request.ExperimentId);

            // Fields not listed here, including Groups, are taken from the source. The number is
            // read from the counter inside the copy, and the counter is advanced further down.
            var newExperiment = sourceExperiment with
            {
                Id = request.DuplicateId ?? Guid.NewGuid(),
                Description = request.NewDescription ?? string.Empty,
                Name = request.NewName.Trim(),
                ExperimentNumber = await _counterRepository.GetNextAsync(transaction).ConfigureAwait(false),
                CreatedOn = DateTimeOffset.Now,
                ClosedOn = null,
                State = ExperimentState.Open
            };

            // Early freeing runs over the source groups before filtering the copied groups.
            // PopulateCellsForDuplicationAsync then checks again whether each cell is held by an
            // experiment that has not released it.
            if (request.WithTestCells)
            {
                foreach (CellGroup cellGroup in sourceExperiment.Groups)
                {
                    await TryFreeEarlyAsync(cellGroup, context).ConfigureAwait(false);
                }

                foreach (CellGroup cellGroup in newExperiment.Groups)
                {
                    await PopulateCellsForDuplicationAsync(cellGroup, transaction).ConfigureAwait(false);
                }
            }
            else
            {
                // Without test cells, the copied groups keep their ids, names and descriptions but
                // get an empty cell list.
                foreach (CellGroup cellGroup in newExperiment.Groups)
                {
                    cellGroup.Cells = [];
                }
            }

            // Advances the counter past the number assigned to the copy above, in the same
            // transaction as the save.
            await _counterRepository.IncrementAsync(transaction).ConfigureAwait(false);
            await _experimentRepository.CreateOrUpdateAsync(newExperiment, transaction).ConfigureAwait(true);

            // Null groups on both sides copy the scripts of the whole experiment rather than of
            // one group.
            await _experimentScriptCrossDomainService.DuplicateScriptsAsync(
                sourceExperiment, null, newExperiment, null,
                transaction).ConfigureAwait(false);

            context.Notifications.AddListChange("Experiment", nameof(DuplicateExperimentCommand));

            return EntityCommandResult.Ok(newExperiment.Id);
        }

        /// <summary>
        /// Replaces a group's cells with those that can be reused. A reference stays only when its
        /// test cell is found, no experiment holds that cell unreleased, the reference's build
        /// number equals the test cell's current build number, and that build's state is Broken.
        /// For example, a reference with build 4 whose test cell now has build 5 is dropped.
        /// </summary>
        private async Task PopulateCellsForDuplicationAsync(CellGroup group, SharedTransaction transaction)
        {
            List<TestCellReference> newTestCells = [];

            Guid[] sourceTestCellIds = group.Cells.Select(i => i.TestCellId).ToArray();
            // The source test cells for the whole group are loaded in one call; each cell is then
            // matched by id below.
            ExperimentTestCell[] testCellsSource = await _experimentTestCellService.LoadEntitiesByIdsAsync(sourceTestCellIds, transaction).ConfigureAwait(false);

            foreach (TestCellReference cell in group.Cells.ToArray())
            {
                var testCellSource = testCellsSource.FirstOrDefault(i => i.Id == cell.TestCellId);

                // Occupancy is queried once per cell, so a group with n cells makes n repository
                // calls.
                Experiment[] doingTestCellExperiments = await _experimentRepository
                    .LoadExperimentOfNotReleasedTestCellAsync([cell.TestCellId], transaction)
                    .ConfigureAwait(false);

                var isCellOccupied = doingTestCellExperiments.Any();
                if (testCellSource != null
                    && !isCellOccupied
                    && cell.TestCellBuild == testCellSource.CellBuild?.TestCellBuildNumber
                    && testCellSource.CellBuild?.State == ExperimentCellBuildStateEnum.Broken)
                {
                    // The kept reference is changed in place, so it is no longer marked as freed
                    // early.
                    if (cell.FreedEarly)
                    {
                        cell.FreedEarly = false;
                    }

                    newTestCells.Add(cell);
                }
            }

            // The group's cells are replaced even when no reference survives, leaving an empty
            // array.
            group.Cells = newTestCells.ToArray();
        }

        /// <summary>
        /// Suggests a name without reserving anything; the counter is only read, not advanced.
        /// </summary>
        public async Task<SingleResult<GetExperimentNewOrDuplicateNameResult>> HandleAsync(QueryContext<GetExperimentNewOrDuplicateNameQuery> context)
        {
            GetExperimentNewOrDuplicateNameQuery request = context.Query;
            var transaction = context.Transaction;

            long experimentIndex = await _counterRepository.GetNextAsync(transaction).ConfigureAwait(false);

            string newName;
            if (string.IsNullOrWhiteSpace(request.OldExperimentName))
            {
                // With no old name, the suggestion is today's date in yyyy-MM-dd form followed by
                // -E and the next experiment number, for example ending in -E42 when the counter
                // returns 42.
                newName = $"{DateTimeOffset.Now:yyyy-MM-dd}-E{experimentIndex}";
            }
            else
            {
                newName = request.OldExperimentName;
                // If "Run A" is taken, this tries "Run A (2)", "Run A (3)" and so on until an
                // unused name is found. Because the index is pre-incremented from 1, "(1)" is
                // never produced. Each attempt is a separate repository count.
                if (await _experimentRepository.CountByNameAsync(newName, transaction).ConfigureAwait(false) > 0)
                {
                    var newNameIndex = 1;
                    string newNameWithIndex;
                    do
                    {
                        newNameWithIndex = $"{newName} ({++newNameIndex})";
                    }
                    while (await _experimentRepository.CountByNameAsync(newNameWithIndex, transaction).ConfigureAwait(false) > 0);

                    newName = newNameWithIndex;
                }
            }

            return new GetExperimentNewOrDuplicateNameResult(newName);
        }

        /// <summary>
        /// Without an experiment id, the default name is returned with no lookup. With an id, an
        /// unknown experiment throws, and the name is checked only against that experiment's
        /// groups.
        /// </summary>
        public async Task<SingleResult<GetExperimentGroupNewNameResult>> HandleAsync(QueryContext<GetExperimentGroupNewNameQuery> context)
        {
            GetExperimentGroupNewNameQuery request = context.Query;
            var transaction = context.Transaction;
            var newName = "Cell Group";

            if (!request.ExperimentId.HasValue)
            {
                return new GetExperimentGroupNewNameResult(newName);
            }

            Experiment? experiment = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            experiment.ThrowNotFoundForIdIfNull(request.ExperimentId.Value);

            // If "Cell Group" and "Cell Group (2)" exist, the loop returns "Cell Group (3)". The
            // check is done in memory on the loaded groups.
            if (experiment.Groups.Any(i => i.Name == newName))
            {
                var newNameIndex = 1;
                string newNameWithIndex;

                do
                {
                    newNameIndex++;
                    newNameWithIndex = $"{newName} ({newNameIndex})";
                }
                while (experiment.Groups.Any(i => i.Name == newNameWithIndex));

                newName = newNameWithIndex;
            }

            return new GetExperimentGroupNewNameResult(newName);
        }

        /// <summary>
        /// Unlike the group name, a data view name always carries a number, starting at 1. Names
        /// come from the data views of every execution of the experiment. With "Data View 1" and
        /// "Data View 3" present, "Data View 2" is returned.
        /// </summary>
        public async Task<SingleResult<GetExperimentDataViewNewNameResult>> HandleAsync(QueryContext<GetExperimentDataViewNewNameQuery> context)
        {
            GetExperimentDataViewNewNameQuery request = context.Query;
            var transaction = context.Transaction;

            var newName = "Data View";

            ExperimentScriptExecution[] executions = await _experimentScriptExecutionService.LoadExecutionsAsync([request.ExperimentId], true, transaction).ConfigureAwait(false);

            var existingNamesOfExecutions = executions.SelectMany(i => i.DataViews).Select(i => i.Name).Distinct().ToArray();

            var newNameIndex = 0;
            string newNameWithIndex;
            do
            {
                newNameWithIndex = $"{newName} {++newNameIndex}";
            }
            while (existingNamesOfExecutions.Any(i => i == newNameWithIndex));

            newName = newNameWithIndex;

            return new GetExperimentDataViewNewNameResult(newName);
        }

        /// <summary>
        /// The experiment is loaded before validation because the validator receives it. A missing
        /// experiment raises a plain exception. A group id that matches no group creates a new
        /// group; a matching id renames the group and replaces its description.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<CreateOrUpdateExperimentCellGroupCommand> context)
        {
            var transaction = context.Transaction;
            CreateOrUpdateExperimentCellGroupCommand request = context.Command;

            Experiment? experimentDef = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            Experiment experiment = experimentDef
                ?? throw new Exception($"Experiment definition not found for: {request.ExperimentId}");

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, _experimentRepository, experiment, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            CellGroup? group = experiment.Groups.FirstOrDefault(i => i.Id == request.ExperimentCellGroupId);
            if (group == null)
            {
                group = new CellGroup()
                {
                    Id = request.ExperimentCellGroupId.OrNewIfIsNullOrEmpty(),
                    Name = request.CellGroupName.Trim(),
                    Description = request.Description
                };
                experiment.Groups.Add(group);
            }
            else
            {
                group.Name = request.CellGroupName.Trim();
                group.Description = request.Description;
            }

            // The whole experiment aggregate is saved, since groups are part of it.
            await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(CreateOrUpdateExperimentCellGroupCommand));

            return EntityCommandResult.Ok(group.Id);
        }

        /// <summary>
        /// Removing a group id that is not present is not an error; the experiment is still saved.
        /// Scripts for that group id are deleted either way.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentCellGroupCommand> context)
        {
            var transaction = context.Transaction;
            DeleteExperimentCellGroupCommand request = context.Command;

            Experiment? experimentDef = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            Experiment experiment = experimentDef
                ?? throw new Exception($"Experiment definition not found for: {request.ExperimentId}");

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, experiment, _experimentRepository, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            CellGroup? cellGroupToDelete = experiment.Groups.FirstOrDefault(i => i.Id == request.ExperimentCellGroupId);
            if (cellGroupToDelete != null)
            {
                experiment.Groups.Remove(cellGroupToDelete);
            }

            await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);

            await _experimentScriptCrossDomainService.DeleteScriptsAsync(experiment.Id, request.ExperimentCellGroupId, transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(DeleteExperimentCellGroupCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Returns a validation failure for an unknown group, before any early freeing. With test
        /// cells requested, cells in the original group that other experiments still hold are freed
        /// first; then the copy is made.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<DuplicateExperimentCellGroupCommand> context)
        {
            var transaction = context.Transaction;
            DuplicateExperimentCellGroupCommand request = context.Command;

            Experiment? experimentDef = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            Experiment experiment = experimentDef
                ?? throw new Exception($"Experiment definition not found for: {request.ExperimentId}");

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, _experimentRepository, experiment, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            CellGroup? originalExperimentCellGroup = experiment.Groups.FirstOrDefault(i => i.Id == request.ExperimentCellGroupId);

            if (originalExperimentCellGroup == null)
            {
                return CommandResult.ValidationFailed(
                    "Cell group not found",
                    nameof(DuplicateExperimentCellGroupCommand),
                    nameof(request.ExperimentCellGroupId));
            }

            if (request is { WithTestCells: true })
            {
                await TryFreeEarlyAsync(originalExperimentCellGroup, context).ConfigureAwait(false);
            }

            return await DuplicateCellGroupInternalAsync(request, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the experiment again rather than taking it from the caller, so the copy is based
        /// on its state after any free-early child commands have run in the same transaction.
        /// </summary>
        private async Task<ICommandResult> DuplicateCellGroupInternalAsync(DuplicateExperimentCellGroupCommand request, CommandContext<DuplicateExperimentCellGroupCommand> context)
        {
            var transaction = context.Transaction;
            var testCells = new List<TestCellReference>();

            Experiment? experimentDef = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            Experiment experiment = experimentDef
                ?? throw new Exception($"Experiment definition not found for: {request.ExperimentId}");

            // First cannot miss here because the caller has already returned when the group is
            // absent.
            CellGroup originalExperimentCellGroup = experiment.Groups.First(i => i.Id == request.ExperimentCellGroupId);
            Guid[] oldTestCellsIds = originalExperimentCellGroup.Cells.Select(i => i.TestCellId).ToArray();
            ExperimentTestCell[] testCellsSource = await _experimentTestCellService.LoadEntitiesByIdsAsync(oldTestCellsIds, transaction).ConfigureAwait(false);

            var newExperimentCellGroup = new CellGroup()
            {
                Id = Guid.NewGuid(),
                Name = request.Name.Trim(),
                Description = request.Description
            };

            experiment.Groups.Add(newExperimentCellGroup);

            if (request.WithTestCells)
            {
                foreach (var cell in originalExperimentCellGroup.Cells.ToArray())
                {
                    var testCellSource = testCellsSource.FirstOrDefault(i => i.Id == cell.TestCellId);

                    Experiment[] doingTestCellExperiments = await _experimentRepository
                        .LoadExperimentOfNotReleasedTestCellAsync([cell.TestCellId], transaction)
                        .ConfigureAwait(false);

                    // Active collectors are queried for each cell. Compared with experiment
                    // duplication, this adds one condition: the cell must not appear in any live
                    // collector's patch.
                    IReadOnlyList<DataCollectorPublicState> activeCollectors = _experimentScriptExecutionService.GetActiveExecutions();

                    var isTestCellInCollectorQueue = activeCollectors.Any(i => i.Patch?.TestCellId == cell.TestCellId);
                    var isCellOccupied = doingTestCellExperiments.Any();
                    if (testCellSource != null
                        && !isTestCellInCollectorQueue
                        && !isCellOccupied
                        && cell.TestCellBuild == testCellSource.CellBuild?.TestCellBuildNumber
                        && testCellSource.CellBuild?.State == ExperimentCellBuildStateEnum.Broken)
                    {
                        // A copy with FreedEarly cleared is added, leaving the original group's
                        // reference unchanged.
                        testCells.Add(cell with { FreedEarly = false });
                    }
                }
            }

            // When WithTestCells is false, or no cell qualifies, the new group gets an empty cell
            // list.
            newExperimentCellGroup.Cells = testCells.ToArray();

            await _experimentRepository.CreateOrUpdateAsync(experiment, transaction).ConfigureAwait(false);

            // Scripts of the original group are copied into the new group within the same
            // experiment.
            await _experimentScriptCrossDomainService.DuplicateScriptsAsync(
                experiment, originalExperimentCellGroup, experiment, newExperimentCellGroup,
                transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(DuplicateExperimentCellGroupCommand));

            return EntityCommandResult.Ok(newExperimentCellGroup.Id);
        }

        /// <summary>
        /// For every cell in the group, finds each experiment that holds the cell unreleased and
        /// runs a FreeExperimentCellEarlyCommand for it as a child of the parent command. The
        /// command targets the holding experiment's group that contains the cell not yet freed
        /// early.
        /// </summary>
        private async Task TryFreeEarlyAsync(CellGroup originalGroup, ICommandContext parentCommand)
        {
            foreach (TestCellReference? cell in originalGroup.Cells.ToArray())
            {
                Experiment[] doingTestCellExperiments = await _experimentRepository
                    .LoadExperimentOfNotReleasedTestCellAsync([cell.TestCellId], parentCommand.Transaction)
                    .ConfigureAwait(false);

                foreach (Experiment doingTestCellExperiment in doingTestCellExperiments)
                {
                    var freeResult = await _executor.ExecuteChildCommandAsync(
                            new FreeExperimentCellEarlyCommand()
                            {
                                TestCellIds = [cell.TestCellId],
                                ExperimentId = doingTestCellExperiment.Id,
                                ExperimentCellGroupId = doingTestCellExperiment.Groups
                                    .First(g => g.Cells.Any(i => i is { FreedEarly: false } && i.TestCellId == cell.TestCellId))
                                    .Id
                            },
                            parentCommand)
                        .ConfigureAwait(false);

                    // A failed free throws, which stops the remaining frees; child commands that
                    // already ran have done so under the parent context.
                    CommandResultExtensions.ThrowOnError(freeResult, "Freeing test cell early failed");
                }
            }
        }

        /// <summary>
        /// Deletes each listed script from the given experiment and cell group, one service call
        /// per script id, then reports one entity update for the experiment.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<DeleteExperimentScriptCommand> context)
        {
            var transaction = context.Transaction;
            DeleteExperimentScriptCommand request = context.Command;

            Experiment? experimentDef = await _experimentRepository.LoadExistingOrDefaultAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            Experiment experiment = experimentDef
                ?? throw new Exception($"Experiment definition not found for: {request.ExperimentId}");

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, experiment, _experimentRepository, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            foreach (var expScriptId in request.ExperimentScriptIds)
            {
                await _experimentScriptCrossDomainService.DeleteScriptAsync(request.ExperimentId, request.ExperimentCellGroupId, expScriptId, transaction).ConfigureAwait(false);
            }

            context.Notifications.AddEntityUpdate("Experiment", experiment.Id, nameof(DeleteExperimentScriptCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Moves each selected script one place down by swapping positions with the script after
        /// it. Scripts are sorted by position once and handled in ascending order, so a selected
        /// block shifts together. With A=0, B=1, C=2 and A and B selected: A swaps with B (A=1,
        /// B=0), then B swaps with C (B=2, C=0), giving C, A, B.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<MoveExperimentScriptDownCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;

            Experiment? experimentDef = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            // A null id is reported as Guid.Empty in the not-found error.
            experimentDef.ThrowNotFoundForIdIfNull(request.ExperimentId ?? Guid.Empty);

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, experimentDef, _experimentRepository, _experimentScriptCrossDomainService, _experimentRepository, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(request.ExperimentId!.Value, request.ExperimentCellGroupId!.Value, transaction).ConfigureAwait(false);
            scripts = scripts
                .OrderBy(i => ((ExperimentScriptTarget)i.Target).Position)
                .ToArray();
            foreach (IScript script in scripts
                .Where(s => request.ExperimentScriptIds.Contains(s.Id)))
            {
                // The index is looked up in the array sorted once before the loop. The array is
                // not re-sorted after swaps, so indexes stay at the original order while positions
                // change.
                var indexOfScript = scripts.FindIndexOf(i => i.Id == script.Id);

                var scriptTarget = scripts[indexOfScript].Target.AsExperimentTarget();
                // Expects every selected script to have a successor in the sorted list.
                var nextScriptTarget = scripts[indexOfScript + 1].Target.AsExperimentTarget();
                var temp = scripts[indexOfScript + 1].Target.AsExperimentTarget().Position;
                var temp2 = scripts[indexOfScript].Target.AsExperimentTarget().Position;

                scriptTarget.Position = temp;
                nextScriptTarget.Position = temp2;

                // Both scripts are saved after every swap, so a script touched by two swaps is
                // written twice and keeps its last position.
                await _experimentScriptCrossDomainService.CreateOrUpdateScriptAsync(scripts[indexOfScript], transaction).ConfigureAwait(false);

                await _experimentScriptCrossDomainService.CreateOrUpdateScriptAsync(scripts[indexOfScript + 1], transaction).ConfigureAwait(false);
            }

            context.Notifications.AddEntityUpdate("Experiment", request.ExperimentId!.Value, nameof(MoveExperimentScriptDownCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Mirror of moving down. Selected scripts are handled from the highest position downward,
        /// and each swaps positions with the script before it. With A=0, B=1, C=2 and B and C
        /// selected: C swaps with B (C=1, B=2), then B swaps with A (B=0, A=2), giving B, C, A.
        /// Every selected script is expected to have a predecessor.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<MoveExperimentScriptUpCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;
            Experiment? experimentDef = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            experimentDef.ThrowNotFoundForIdIfNull(request.ExperimentId ?? Guid.Empty);

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, experimentDef, _experimentScriptCrossDomainService, _experimentRepository, _experimentScriptExecutionService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(request.ExperimentId!.Value, request.ExperimentCellGroupId!.Value, transaction).ConfigureAwait(false);
            scripts = scripts
                .OrderBy(i => ((ExperimentScriptTarget)i.Target).Position)
                .ToArray();
            foreach (IScript script in scripts
                .Where(s => request.ExperimentScriptIds.Contains(s.Id)).Reverse())
            {
                var indexOfScript = scripts.FindIndexOf(i => i.Id == script.Id);

                var scriptTarget = scripts[indexOfScript].Target.AsExperimentTarget();
                var previousScriptTarget = scripts[indexOfScript - 1].Target.AsExperimentTarget();
                var temp = scripts[indexOfScript - 1].Target.AsExperimentTarget().Position;
                var temp2 = scripts[indexOfScript].Target.AsExperimentTarget().Position;

                scriptTarget.Position = temp;
                previousScriptTarget.Position = temp2;

                await _experimentScriptCrossDomainService.CreateOrUpdateScriptAsync(scripts[indexOfScript], transaction).ConfigureAwait(false);

                await _experimentScriptCrossDomainService.CreateOrUpdateScriptAsync(scripts[indexOfScript - 1], transaction).ConfigureAwait(false);
            }

            context.Notifications.AddEntityUpdate("Experiment", request.ExperimentId!.Value, nameof(MoveExperimentScriptUpCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Sets or clears the start temperature on the selected scripts of one cell group. Channels
        /// are resolved only for test cells in that group that are not freed early, and they are
        /// passed to the validator together with the temperature controller service.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<SetExperimentScriptStartTemperatureCommand> context)
        {
            var transaction = context.Transaction;
            SetExperimentScriptStartTemperatureCommand request = context.Command;

            Experiment? experimentDef = await _experimentRepository.LoadAsync(request.ExperimentId, transaction).ConfigureAwait(false);
            experimentDef.ThrowNotFoundForIdIfNull(request.ExperimentId);

            IScript[] scripts = await _experimentScriptCrossDomainService.LoadAllAsync(request.ExperimentId, request.ExperimentCellGroupId, transaction).ConfigureAwait(false);

            ExperimentTestCell[] testCells = await _experimentTestCellService.LoadEntitiesByIdsAsync([experimentDef], transaction).ConfigureAwait(false);

            CellGroup? group = experimentDef.Groups.FirstOrDefault(i => i.Id == request.ExperimentCellGroupId);

            // An unknown group yields no ids, so no test cells and no channels are passed to
            // validation.
            IEnumerable<Guid>? relevantTestCellIds = group?.Cells.Where(i => i.FreedEarly == false).Select(c => c.TestCellId) ?? [];

            testCells = testCells.Where(i => relevantTestCellIds.Contains(i.Id)).ToArray();
            IDictionary<string, ChannelReferenceDto> channels = await _experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);

            // Scripts are ordered by position and then reduced to the selected ids; the loop below
            // writes them from last to first.
            scripts = scripts
                .OrderBy(i => ((ExperimentScriptTarget)i.Target).Position)
                .Where(s => request.ExperimentScriptIds.Contains(s.Id))
                .ToArray();

            ValidationResult validationResult = await _validator
                .ValidateAsync(request, [transaction, experimentDef, _experimentRepository, _experimentScriptExecutionService, channels, _experimentTemperatureControllerCrossDomainService], context.CancellationToken)
                .ConfigureAwait(false);

            context.CollectWarningsOrThrowOnError(validationResult.ToCommandResult());

            foreach (IScript script in scripts.Reverse())
            {
                ExperimentScriptTarget target = script.Target.AsExperimentTarget();

                // A null Start clears the start temperature; otherwise each script gets a new
                // object with the requested temperature and wait time.
                target.StartTemperature = request.Start != null
                    ? new ExperimentScriptStartTemperature { Temperature = request.Start.Temperature, WaitInMinutes = request.Start.WaitInMinutes }
                    : null;

                await _experimentScriptCrossDomainService.CreateOrUpdateScriptAsync(script, transaction).ConfigureAwait(false);
            }

            context.Notifications.AddEntityUpdate("Experiment", request.ExperimentId, nameof(SetExperimentScriptStartTemperatureCommand));

            // Returns the validation result instead of a plain success, so the warnings collected
            // above reach the caller.
            return validationResult.ToCommandResult();
        }

        /// <summary>
        /// Asks the repository for the experiment next to the given one, in the direction set by
        /// NextInOrder and filtered by WithExecutions. It returns Empty when there is none.
        /// </summary>
        public async Task<SingleResult<NeighbourExperimentDto>> HandleAsync(QueryContext<GetNeighbourExperimentIdQuery> context)
        {
            GetNeighbourExperimentIdQuery request = context.Query;
            var transaction = context.Transaction;

            Guid? neighbourExperimentId = await _experimentRepository
                .FindNeighbourExperimentAsync(request.ExperimentId, request.NextInOrder, request.WithExecutions, transaction)
                .ConfigureAwait(false);

            if (!neighbourExperimentId.HasValue)
            {
                return SingleResult<NeighbourExperimentDto>.Empty;
            }

            return new NeighbourExperimentDto
            {
                ExperimentId = neighbourExperimentId.Value
            };
        }
    }
}
