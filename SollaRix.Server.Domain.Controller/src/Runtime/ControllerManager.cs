/*
 * Holds the running tester connections in one in-memory list and answers every tester command and
 * query against it. Startup loads all stored settings and starts one runtime controller per entry.
 * Connect, disconnect, settings and trust-renewal commands first validate and write the database
 * inside the command transaction, then return an accepted background operation that adds, replaces
 * or removes the runtime controller. Queries read the list, add test cell and open-experiment data
 * from cross-domain services, and map the result to DTOs. Script, data and temperature calls from
 * other domains find a controller by settings id and forward the call to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.BackgroundOperations.Extensions;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Controller.Configuration;
using SollaRix.Server.Domain.Controller.Discovery;
using SollaRix.Server.Domain.Controller.Runtime.Connection;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Controllers.Validators;
using SollaRix.Server.Domain.Controller.Other;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Utils.Server.StreamControl;

namespace SollaRix.Server.Domain.Controller.Runtime
{
    /// <summary>
    /// Each HandleAsync overload is chosen by its context type. Commands that change a tester's
    /// connection return an OperationCommand, so the slow work runs later as a background
    /// operation. Channel commands such as assigning a test cell call the tester directly and
    /// return its result.
    /// </summary>
    public class ControllerManager :
        IControllerManager,
        IAsyncDisposable,
        ICommandHandler<ConnectTesterCommand>,
        ICommandHandler<DisconnectTesterCommand>,
        ICommandHandler<RenewPatTesterCertificateTrustCommand>,
        ISingleQueryHandler<IsTesterNameAvailableQuery, IsTesterNameAvailableResult>,
        ISingleQueryHandler<IsTesterNetworkAddressAvailableQuery, IsTesterNetworkAddressAvailableResult>,
        ICommandHandler<UpdatePatTesterSettingsCommand>,
        IQueryHandler<ListController, ListResult<RuntimeControllerStateDto>>,
        IQueryHandler<GetController, SingleResult<RuntimeControllerStateDto>>,
        ICommandHandler<ResetChannelCommand>,
        ICommandHandler<AssignTestCellToChannelCommand>,
        ICommandHandler<UnassignTestCellFromChannelCommand>,
        ICommandHandler<ConfirmErrorsOnChannelsCommand>,
        ICommandHandler<SetBuildInChamberTemperatureCommand>,
        ICommandHandler<AssignTemperatureControllerToChannelCommand>,
        ICommandHandler<UnassignTemperatureControllerFromChannelCommand>,
        ICommandHandler<UnassignDeletedTemperatureControllerFromChannelsCommand>,
        ISingleQueryHandler<GetChannelForTestCellQuery, ChannelReferenceDto>,
        IListQueryHandler<ListUnassignedChannelsWithCells, UnassignedChannelWithCellResultDto>,
        ISingleQueryHandler<GetUnassignedChannelWithCell, UnassignedChannelWithCellResultDto>,
        ISingleQueryHandler<GetControllerChannelMultimeter, MultiMeterDto>
    {
        // Persists ControllerSettings. Every read and write here is given an explicit transaction,
        // either the command's own or one opened by this class.
        private readonly IControllerRepository _repository;
        private readonly ITransactionFactory _transactionFactory;
        // Produces a fresh RuntimeController. A disposed instance is never started again; every
        // restart path disposes the old one and asks the factory for a new one.
        private readonly IRuntimeControllerFactory _runtimeControllerFactory;
        private readonly INotificationService _notificationService;
        // Source of the target tester software version, used both for DTO enrichment and for the
        // address availability check.
        private readonly IControllerVersionNumbers _version;
        private readonly IControllerTestCellCrossDomainService _controllerTestCellCrossDomainService;
        // Validates the temperature-related commands; the extra context list passed to it differs
        // per handler.
        private readonly ControllerCommandValidatorCollection _validator;
        private readonly IControllerScriptExecutionCrossDomainService _controllerScriptExecutionCrossDomainService;
        private readonly IControllerTemperatureControllerCrossDomainService _temperatureControllerCrossDomainService;
        private readonly IControllerExperimentCrossDomainService _controllerExperimentCrossDomainService;
        // Used only by the network address availability query, for ping and status checks.
        private readonly IControllerDiscovery _controllerDiscovery;
        private readonly ILogger<ControllerManager> _logger;

        // The live runtime state. Entries are matched by ControllerSettings.Id and most lookups
        // take the first match. Most readers allow ControllerSettings to be null, and the connect
        // checks do not. Every path that removes an entry also disposes it.
        private readonly IList<RuntimeController> _controllers = new List<RuntimeController>();

        // Only stores the dependencies; no tester is contacted and the list stays empty until
        // StartAsync runs.
        public ControllerManager(
            IControllerRepository repository,
            ITransactionFactory transactionFactory,
            IRuntimeControllerFactory runtimeControllerFactory,
            INotificationService notificationService,
            IControllerVersionNumbers version,
            IControllerTestCellCrossDomainService controllerTestCellCrossDomainService,
            ControllerCommandValidatorCollection controllerCommandValidators,
            IControllerScriptExecutionCrossDomainService controllerScriptExecutionCrossDomainService,
            IControllerTemperatureControllerCrossDomainService temperatureControllerCrossDomainService,
            IControllerDiscovery controllerDiscovery,
            ILogger<ControllerManager> logger,
            IControllerExperimentCrossDomainService controllerExperimentCrossDomainService)
        {
            _repository = repository;
            _transactionFactory = transactionFactory;
            _runtimeControllerFactory = runtimeControllerFactory;
            _notificationService = notificationService;
            _version = version;
            _controllerTestCellCrossDomainService = controllerTestCellCrossDomainService;
            _validator = controllerCommandValidators;
            _controllerScriptExecutionCrossDomainService = controllerScriptExecutionCrossDomainService;
            _temperatureControllerCrossDomainService = temperatureControllerCrossDomainService;
            _controllerDiscovery = controllerDiscovery;
            _logger = logger;
            _controllerExperimentCrossDomainService = controllerExperimentCrossDomainService;
        }

        public async Task StartAsync()
        {
	        // Settings are loaded in a read transaction committed before any tester is started, so
	        // slow starts do not keep the transaction open.
	        using var transaction = _transactionFactory.CreateRead();

            // The stored rows are the only source for startup; testers added later arrive through
            // the connect command instead.
            var controllers = await _repository.LoadAllAsync(transaction).ConfigureAwait(false);
            transaction.Commit();

            // Testers are started one after another, so one slow tester delays the rest and the
            // final list notification.
            foreach (var controller in controllers)
            {
                // Each stored settings row gets its own new runtime controller from the factory.
                var runtimeController = await _runtimeControllerFactory.CreateAsync().ConfigureAwait(false);

                // The controller is added before starting; if StartAsync throws here, it is removed
                // and disposed again and startup continues with the remaining controllers.
                _controllers.Add(runtimeController);

                try
                {
                    // The local host name goes with the settings because the coupling is tied to
                    // the host.
                    await runtimeController.StartAsync(controller, GetHostName()).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // The failure is only logged; the tester is not retried and stays in the
                    // database, so it appears in GetAllControllerIdsFromDatabaseAsync but not in
                    // the runtime list.
                    _logger.LogError(e, "Failed to start tester {Name}", controller.Name);
                    _controllers.Remove(runtimeController);
                    await runtimeController.DisposeAsync().ConfigureAwait(false);
                }
            }

            // Sent once after all start attempts, including when every tester failed or none were
            // stored.
            await _notificationService.NotifyOnListChangeAsync("Controller", "controller manager started").ConfigureAwait(false);
        }

        // Returns the live list itself, not a copy, so callers see later additions and removals
        // made by background operations.
        public IList<RuntimeController> GetAllControllers()
        {
	        return _controllers;
        }

        // Unlike the connect check, this comparison is exact: it is case-sensitive and not
        // trimmed. It returns null when no entry matches or the match has no settings.
        public Guid? GetControllerIdByName(string name)
        {
	        return _controllers
				        .FirstOrDefault(c => c.ControllerSettings?.Name == name)
				        ?.ControllerSettings?.Id;
        }

        // Includes the state of entries without settings, and keeps the list order.
        public IList<ControllerState> GetControllerStates()
        {
	        return _controllers.Select(i => i.State).ToList();
        }

        // Gives the state of the first entry with that id, or the default value when no entry
        // matches.
        public ControllerState GetControllerState(Guid controllerId)
        {
	        return _controllers
		        .Where(i => i.ControllerSettings?.Id == controllerId)
		        .Select(i => i.State).FirstOrDefault();
        }

        // Reads the network flag of the first entry whose settings carry this id.
        public bool? IsControllerConnected(Guid controllerId)
        {
	        return _controllers
		        .Where(i => i.ControllerSettings?.Id == controllerId)
		        .Select(i => i.ConnectionState.IsNetworkConnected).FirstOrDefault();
        }

        // Reads the database rather than the runtime list, so testers whose start failed are
        // included. It opens a regular transaction, not the read transaction used at startup.
        public async Task<Guid[]> GetAllControllerIdsFromDatabaseAsync()
        {
			using var transaction = _transactionFactory.Create();
			var all = await _repository.LoadAllAsync(transaction).ConfigureAwait(false);
			transaction.Commit();

			return all.Select(c => c.Id).ToArray();
        }

        // Gathers cell tags, loads test cells and open experiments once for all controllers, maps
        // every controller with settings to a DTO, then filters, sorts by name and pages.
        public async Task<ListResult<RuntimeControllerStateDto>> HandleAsync(QueryContext<ListController> context)
        {
	        var request = context.Query;

            // Collects the cell tags of all channels so that test cells and open experiments are
            // loaded once for the whole list instead of per controller.
            // Taken from a copy: a connect or disconnect in the background changes the list meanwhile.
            var scriptExecutionIds = _controllers.ToArray()
                .Where(i => i.ControllerSettings is not null)
                .SelectMany(i => i.State.Channels?.Where(channelDto => channelDto.Cell?.CellTag is not null)
                    .Select(channelDto => channelDto.Cell?.CellTag)
                    .Where(tag => tag is not null) ?? Array.Empty<string?>())
                .ToArray();

            // The null-forgiving operator is only a type assertion; the Where above has already
            // dropped null tags.
            var testCells = await _controllerTestCellCrossDomainService.GetTestCellByTagsAsync(scriptExecutionIds!).ConfigureAwait(false);

            using var transaction2 = _transactionFactory.CreateRead();
            // Open experiments are found through the test cell ids that the tag lookup returned,
            // so a tag without a known test cell contributes nothing.
            var openExperiments = await _controllerExperimentCrossDomainService.GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(i=>i.TestCellId).ToArray(), transaction2).ConfigureAwait(false);
            transaction2.Commit();

            // A second copy of the list. A tester connected in between appears here but adds no
            // test cells, because its tags were not part of the first copy.
            var all = _controllers.ToArray()
                .Where(i => i.ControllerSettings is not null)
                .ToArray();

            // Search runs on name, display state and all network addresses before paging, so
            // TotalCount is the number of matches, not the number of controllers. Paging is
            // zero-based: page 2 with size 10 skips 20 items.
            var models = all
                .Select(i => ToControllerDto(i, testCells, openExperiments))
                .Where(item => new[] { item.Settings?.Name, item.Connection?.CalculatedDisplayState }
                    .Concat(item.Settings?.NetworkAddresses ?? Array.Empty<string>())
                    .ToArray()
                    .SimpleSearch(request.SearchString))
                .OrderBy(item => item.Settings?.Name)
                .ToArray();

            // Counted after the search filter and before paging, so it is the number of matching
            // controllers.
            var total = models.Count();
            // Example: 23 matches with page size 10. Page 0 gives items 1 to 10, page 2 skips 20
            // and gives the last 3, and page 3 gives an empty array while TotalCount is still 23.
            var paged = models.Skip(request.CurrentPage * request.PageSize).Take(request.PageSize).ToArray();

            // Each item carries the script execution ids of its channels as connected references;
            // channels without a cell or experiment contribute null entries.
            return new ListResult<RuntimeControllerStateDto>
            {
                ResultItems = paged
                    .Select(stateDto => stateDto.ToListResultItem()
                        .WithConnected("ScriptExecution", stateDto.State?.Channels?.Select(c => c.Cell?.Experiment?.ScriptExecutionId)))
                    .ToArray(),
                TotalCount = total
            };
        }

        // Dereferences ControllerSettings without a null check, so callers pass only entries with
        // settings. ListController filters them, and GetController finds its entry by settings id.
        private RuntimeControllerStateDto ToControllerDto(RuntimeController runtimeController, ControllerTestCell[] testCells, List<ControllerOpenExperiment> openExperiments)
        {
            var dto = new RuntimeControllerStateDto
            {
                State = runtimeController.State.ToDto(testCells, openExperiments),
                Settings = runtimeController.ControllerSettings.ToDto(),
                Connection = runtimeController.ConnectionState.ToDto(),
                Id = runtimeController.ControllerSettings.Id
            };

            // A controller without subscriptions keeps Subscriptions as null, not an empty array.
            dto.Subscriptions = runtimeController.Subscriptions?
                .Select(ToSubscriptionDto)
                .ToArray();

            // The available version has to be set before CreateCalculatedControllerValues runs,
            // because that method compares against it.
            if (dto.State?.EmbeddedComputer is not null)
            {
	            // Null when no target version is configured, and then the first update check in
	            // CreateCalculatedControllerValues is false.
	            dto.State.EmbeddedComputer.AvailableMidevioSoftwareVersion = _version.GetControllerTargetVersionNumber()?.ToString();
            }

            // Computed from the finished DTO rather than from the runtime controller, so it sees
            // the enriched state and the available version set above.
            dto.CalculatedControllerValuesDto = CreateCalculatedControllerValues(dto);

            // Empty string rather than null when the tester has no addresses.
            dto.Settings.CalculatedPrimaryNetworkAddress = dto.Settings.NetworkAddresses?.FirstOrDefault() ?? "";

            // The DTO is a new object per call; changing it never touches the runtime controller.
            return dto;
        }

        // Derives summary values for display from an already built DTO and does not query the
        // tester.
        private CalculatedControllerValuesDto CreateCalculatedControllerValues(RuntimeControllerStateDto dto)
        {
	        var state = dto.State;
	        var connection = dto.Connection;

			// An update is offered when the embedded computer version differs from the available
			// one, or when the connection reports a current version different from the target. If
			// no available version is known, only the connection check applies.
			var updatePossible = state?.EmbeddedComputer?.MidevioSoftwareVersion != state?.EmbeddedComputer?.AvailableMidevioSoftwareVersion &&
								 state?.EmbeddedComputer?.AvailableMidevioSoftwareVersion is not null;

			// Example: embedded 2.1 and available 2.2 sets the flag at once. With no available
			// version, a connection reporting current 2.0 and target 2.2 still sets it, and equal
			// current and target leaves it false.
			if (!updatePossible)
			{
				if (connection?.AvailableVersion is not null)
				{
					if (connection.AvailableVersion.CurrentVersion != connection.AvailableVersion.TargetVersion)
					{
						updatePossible = true;
					}
				}
			}

			// Only channels on a board typed "ChannelBoard" are counted. Example: 8 such channels,
			// 3 with a cell and 1 testing give 3 occupied, 1 testing and 8 total. A null
			// controller list makes IsTemperatureControlled false, and the == true turns a null
			// connection into false for RenewTrustNecessary.
			return new CalculatedControllerValuesDto
            {
	            NumberOfOccupiedChannels = state?.Channels?.Count(i => i.Board?.Type == "ChannelBoard" && i.Cell is not null) ?? 0,
                NumberOfChannelsTesting = state?.Channels?.Count(i => i.Board?.Type == "ChannelBoard" && i.IsTesting) ?? 0,
                NumberOfChannelsTotal = state?.Channels?.Count(i => i.Board?.Type == "ChannelBoard") ?? 0,
                IsTemperatureControlled = state?.TemperatureControllers?.Length > 0,
                UpdatePossible = updatePossible,
				RenewTrustNecessary = connection?.DisconnectionReasons.Contains(ControllerDisconnectionReasonsDto.UntrustedCertificate) == true,
            };
        }

        // Copies the request's script execution id, file name and queue progress into a flat DTO
        // for the controller view.
        public RuntimeControllerSubscriptionDto ToSubscriptionDto(IControllerConnectionSubscription subscription)
        {
            return new RuntimeControllerSubscriptionDto
            {
                ScriptExecutionId = subscription.Request.ScriptExecutionId.Id,
                FileName = subscription.Request.FileName,
                QueueSize = subscription.QueueSize,
                QueueCompletion = subscription.QueueCompletion
            };
        }

        // Returns Empty for an unknown id rather than failing. Entries without settings never
        // match here, because their id compares as null.
        public async Task<SingleResult<RuntimeControllerStateDto>> HandleAsync(QueryContext<GetController> context)
        {
			var request = context.Query;

			var controller = _controllers.FirstOrDefault(i =>  i.ControllerSettings?.Id == request.ControllerId);

            if (controller is null)
            {
                return SingleResult<RuntimeControllerStateDto>.Empty;
            }

            // Looks up only the tags of this controller's channels; with no channels an empty
            // array is passed.
            var testCells = await _controllerTestCellCrossDomainService.GetTestCellByTagsAsync(controller.State.Channels?.Select(i => i.Cell?.CellTag).Where(i => i is not null).Select(i => i!).ToArray() ?? Array.Empty<string>()).ConfigureAwait(false);
            using var transaction = _transactionFactory.CreateRead();
            var openExperiments = await _controllerExperimentCrossDomainService.GetExperimentsWithNonReleasedTestCellsAsync(testCells.Select(i => i.TestCellId).ToArray(), transaction).ConfigureAwait(false);
            transaction.Commit();


            // Test cells, experiments and script executions are attached as connected references,
            // so the result links to each entity shown on the channels.
            var dto = ToControllerDto(controller, testCells, openExperiments);
            return dto.ToSingleResult()
                .WithConnected("TestCell",dto.State?.Channels?.Select(channelDto => channelDto.Cell?.TestCellId))
                .WithConnected("Experiment", dto.State?.Channels?.Select(c => c.Cell?.Experiment?.ExperimentId))
                .WithConnected("ScriptExecution", dto.State?.Channels?.Select(c => c.Cell?.Experiment?.ScriptExecutionId));
        }

        // The checks run in order and the first failure returns a validation result: secure flag,
        // name, duplicate name, addresses, duplicate first address, duplicate id. Only after all
        // pass is the tester contacted to couple.
        public async Task<ICommandResult> HandleAsync(CommandContext<ConnectTesterCommand> context)
        {
            var request = context.Command;

            // An insecure request is rejected before any other check, even when the name and
            // addresses are missing.
            if (!request.SecureConnection)
            {
                return CommandResult.ValidationFailed("Only secured connections are allowed", nameof(ConnectTesterCommand), nameof(request.SecureConnection));
            }

            if (string.IsNullOrEmpty(request.Name))
            {
                return CommandResult.ValidationFailed("A Name must be supplied", nameof(ConnectTesterCommand), nameof(request.Name));
            }

            // Names are compared case-insensitively and trimmed, so "Tester1 " and "tester1"
            // collide. This assumes every listed controller has settings and a name, otherwise the
            // lambda throws.
            if (_controllers.Any(i => i.ControllerSettings.Name.ToLower().Trim() == request.Name.ToLower().Trim()))
            {
                return CommandResult.ValidationFailed("Name is already used", nameof(ConnectTesterCommand), nameof(request.Name));
            }

            // This check runs after the duplicate-name check, so a request with a used name and no
            // addresses reports only the name.
            if (request.NetworkAddresses is null || request.NetworkAddresses.Length == 0)
            {
                return CommandResult.ValidationFailed("At least one NetworkAddress must be supplied", nameof(ConnectTesterCommand), nameof(request.NetworkAddresses));
            }

            // Only the first address of each side is compared; a request whose second address
            // matches an existing tester's first address passes this check.
            if (_controllers.Any(i => i.ControllerSettings.NetworkAddresses[0].ToLower().Trim() == request.NetworkAddresses[0].ToLower().Trim()))
            {
                return CommandResult.ValidationFailed("Ip is already used", nameof(ConnectTesterCommand), nameof(request.NetworkAddresses));
            }

			// A new id is created later when the request id is empty, so this check applies only
			// to a supplied id.
			if (_controllers.Any(i => i.ControllerSettings.Id == request.ControllerId))
            {
                return CommandResult.ValidationFailed("PAT-Tester is already in use", nameof(ConnectTesterCommand), nameof(request.ControllerId));
            }

            // Created before coupling so that the coupling is made through it. The catch below
            // disposes it on any exception and rethrows, so the command fails with that exception.
            var runtimeController = await _runtimeControllerFactory.CreateAsync().ConfigureAwait(false);

            try
            {
				//Override hostname, for once because it can be filled bei the frontend and second because the coupling key is stored with the host
				var coupling = await runtimeController.CoupleAsync(request.NetworkAddresses[0], GetHostName()).ConfigureAwait(false);


				// The name is trimmed before storage, but the addresses are stored exactly as
				// supplied.
				var controller = new ControllerSettings
				{
					Id = request.ControllerId.OrNewIfIsNullOrEmpty(),
					NetworkAddresses = request.NetworkAddresses,
					Name = request.Name.Trim(),
					Coupling = coupling
				};

				// Uses the command transaction, so the stored settings share its commit with the
				// rest of the command.
				await _repository.CreateOrUpdateAsync(controller, context.Transaction).ConfigureAwait(false);

                // The list change is queued on the command context rather than sent immediately.
                context.Notifications.AddListChange("Controller", nameof(ConnectTesterCommand));

				// The runtime controller is not added to the list here; that happens in
				// OperationConnectTesterAsync, so until the background operation runs, duplicate
				// checks against the list do not see this tester.
				return AcceptedCommandResult.Accept(new OperationCommand<(RuntimeController runtimeController, ControllerSettings controller)>
                {
                    // The work delegate receives the coupled runtime controller and the stored
                    // settings as one tuple.
                    Description = "Connecting tester " + controller.Name,
                    Parameter = (runtimeController, controller),
                    Work = OperationConnectTesterAsync
                });
            }
            catch
            {
                // Coupling, building the settings or writing them failed; the unused runtime
                // controller must not stay alive.
                await runtimeController.DisposeAsync().ConfigureAwait(false);

                throw;
            }
        }

        // Answers from the runtime list only; a name stored in the database whose tester failed to
        // start counts as free.
        public Task<SingleResult<IsTesterNameAvailableResult>> HandleAsync(QueryContext<IsTesterNameAvailableQuery> context)
        {
            var request = context.Query;

            // The variable holds availability, not usage: true when no existing name matches. A
            // blank name is always reported as unavailable by the branch below.
            var nameIsUsed = _controllers.All(i => i.ControllerSettings?.Name.ToLower().Trim() != request.Name.ToLower().Trim());

            if (request.Name.IsNullOrWhiteSpace())
            {
	            nameIsUsed = false;
            }

            // Example: an existing tester " Tester1 " and a request for "tester1" give
            // NameIsAvailable false, and a request of "   " also gives false.
            return Task.FromResult(new IsTesterNameAvailableResult
            {
                NameIsAvailable = nameIsUsed
            }.ToSingleResult());
        }

        // Checks each requested address one after another. Every result records whether the
        // address is used, reachable, answering with status, decoupled, secure and up to date.
        public async Task<SingleResult<IsTesterNetworkAddressAvailableResult>> HandleAsync(QueryContext<IsTesterNetworkAddressAvailableQuery> context)
        {
            var request = context.Query;

            // The literal "simulated" as the first address short-circuits all network checks and
            // reports every check as passed, with no version information.
            if (request.NetworkAddresses.FirstOrDefault() == "simulated")
            {
	            return new IsTesterNetworkAddressAvailableResult
	            {
		            NetworkAddresses = new[]
		            {
			            new IsTesterNetworkAddressAvailableResultForNetworkAddress
			            {
				            NetworkAddress = "simulated",
				            IsDecoupled = true,
							IsNotInUse = true,
				            IsSecure = true,
				            IsUpToDate = true,
				            PingWorks = true,
				            StatusWorks = true,
				            TargetVersion = null,
				            CurrentVersion = null
			            }
		            }
	            }.ToSingleResult();
            }

			// One result per requested address, in request order; an empty request gives an empty
			// array.
			var resultItems = new List<IsTesterNetworkAddressAvailableResultForNetworkAddress>();

            foreach (var networkAddress in request.NetworkAddresses)
			{
				// Controllers without settings count as not using the address. Unlike the connect
				// check, every stored address of each controller is compared here.
				var notInUse = _controllers.All(controller => controller.ControllerSettings is null || controller.ControllerSettings.NetworkAddresses.Any(addr => addr.ToLower().Trim() == networkAddress.ToLower().Trim()) == false);
                // Stays false when the ping throws, so a failure reads the same as an unreachable
                // host.
                var pingWorks = false;

				// Ping and discovery failures are logged and turned into false or null, so one
				// unreachable address never fails the whole query.
				try
                {
	                pingWorks = await _controllerDiscovery.PingHostAsync(networkAddress).ConfigureAwait(false);
                }
                catch (Exception e)
                {
	                _logger.LogError(e, "Could not ping network address {NetworkAddress}", networkAddress);
                }

                // Stays null when discovery throws or finds nothing, which makes StatusWorks false
                // and IsDecoupled, IsSecure and CurrentVersion null.
                DiscoveredTester? tester = null;
				try
				{
					tester = await _controllerDiscovery.CheckByNetworkAddressAsync([networkAddress]).ConfigureAwait(false);
				}
				catch (Exception e)
				{
					tester = null;
                     _logger.LogError(e, "Unable to check discovery of network address {NetworkAddress}", networkAddress);
				}

				bool? isUpToDate = null;
				// The target version is read again for each address, and with no target configured
				// IsUpToDate stays null.
				var targetVersion = _version.GetControllerTargetVersionNumber();
                // Up-to-date stays null when either the tester could not be discovered or no
                // target version is known, so callers can tell "unknown" from "outdated".
                if (tester is not null && targetVersion is not null)
				{
                    // A tester version that does not parse becomes null and then compares unequal,
                    // so IsUpToDate is false rather than null.
                    isUpToDate = tester.Version.ToVersionOrNull() == targetVersion;
                }

                // The usage flag and the two reachability checks are independent, so an address
                // can be in use and also reachable.
                var result = new IsTesterNetworkAddressAvailableResultForNetworkAddress
                {
		            NetworkAddress = networkAddress,
		            IsNotInUse = notInUse,
		            PingWorks = pingWorks,
		            StatusWorks = tester is not null,
		        };

		        // A tester whose server name is empty or whitespace counts as decoupled; null
		        // means the tester could not be reached at all.
		        result.IsDecoupled = tester?.ServerName.IsNullOrWhiteSpace();
		        result.IsUpToDate = isUpToDate;
		        // Copied from the discovered tester and null when it was not found, so callers
		        // cannot tell an insecure tester from a missing one by this flag alone.
		        result.IsSecure = tester?.SecureConnection;
		        result.CurrentVersion = tester?.Version;
		        // Reported as a string; an unknown target gives null even when the tester was
		        // found.
		        result.TargetVersion = targetVersion?.ToString();

				resultItems.Add(result);
            }

			// The query always succeeds; per-address failures appear only in the flags.
			return new IsTesterNetworkAddressAvailableResult
			{
				NetworkAddresses = resultItems.ToArray()
			}.ToSingleResult();
        }

        // Fetches the certificate thumbprint from the running tester, stores it with the current
        // coupling key, then restarts the runtime controller in the background so the new trust is
        // used.
        public async Task<ICommandResult> HandleAsync(CommandContext<RenewPatTesterCertificateTrustCommand> context)
        {
			var request = context.Command;

			// First throws when the id is unknown, so this command fails with an exception rather
			// than a validation result.
			var oldRuntimeController = _controllers.First(i => i.ControllerSettings.Id == request.ControllerId);
			// Asks the currently running controller, so the tester has to be reachable for the
			// trust renewal to work.
			var thumbprint = await oldRuntimeController.GetCertificateThumbprintAsync().ConfigureAwait(false);

			// An empty thumbprint ends the command before anything is stored.
			if (thumbprint.IsNullOrWhiteSpace())
			{
				return CommandResult.CustomFail("Did not get certificate thumbprint from " + oldRuntimeController.ControllerSettings?.Name);
			}

			// This is the settings object of the running controller, so the new coupling is
			// visible on it before the restart.
			var dto = oldRuntimeController.ControllerSettings;

			// Only the thumbprint is replaced; the existing coupling key is kept, so the tester
			// does not need to be coupled again.
			dto.Coupling = new Coupling(dto.Coupling.Key, thumbprint!); //nullable is fine and checked enough

            // Written in the command transaction; the background restart then starts with this
            // same settings object.
            await _repository.CreateOrUpdateAsync(dto, context.Transaction).ConfigureAwait(false);
            context.Notifications.AddEntityUpdate("Controller", dto.Id, nameof(ConnectTesterCommand));

            // The settings are passed on so the restart uses the updated coupling without reading
            // the database again.
            return AcceptedCommandResult.Accept(new OperationCommand<ControllerSettings>
            {
                Description = "Renewing certificate trust for " + dto.Name,
                Parameter = dto,
                Work = OperationRenewPatTesterCertificateTrustAsync
            });
        }

        // Finds the tester in the runtime list, deletes its stored settings and temperature
        // controller link, and leaves decoupling and disposal to a background operation.
        public async Task<ICommandResult> HandleAsync(CommandContext<DisconnectTesterCommand> context)
        {
            var request = context.Command;

            // Entries without settings cannot match, so a tester whose start failed at startup
            // cannot be disconnected here.
            var runtimeController = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == request.Id);

            if (runtimeController is null)
            {
                // The same message wording as in the settings update, only with a different
                // property name.
                return CommandResult.ValidationFailed($"PAT-Testers with ID {request.Id} not found", nameof(DisconnectTesterCommand), nameof(request.Id));
            }

			// The database row and the temperature controller link are removed inside the command
			// transaction; the runtime controller itself is only decoupled and disposed later in
			// the background operation.
			await _repository.DeleteAsync(runtimeController.ControllerSettings.Id, context.Transaction).ConfigureAwait(false);

			//Unlink directly from associated temperature controller
			await _temperatureControllerCrossDomainService.EnsureTemperatureControllerDeletedAsync(runtimeController.ControllerSettings.Id, null, context).ConfigureAwait(false);

			// The command itself is the parameter; the operation looks up the controller by id
			// again when it runs.
			return AcceptedCommandResult.Accept(new OperationCommand<DisconnectTesterCommand>
            {
                Description = "Disconnecting PAT-Tester",
                Parameter = request,
                Work = OperationDisconnectTesterAsync
            });
        }

        // Changes stored name and addresses and restarts the tester in the background so the
        // running connection uses them.
        public async Task<ICommandResult> HandleAsync(CommandContext<UpdatePatTesterSettingsCommand> context)
        {
	        var request = context.Command;

            // SingleOrDefault throws when more than one entry carries this id.
            var runtimeController = _controllers.SingleOrDefault(item => item.ControllerSettings?.Id == request.ControllerId);
	        if (runtimeController is null)
	        {
		        return CommandResult.ValidationFailed($"PAT-Testers with ID {request.ControllerId} not found", nameof(UpdatePatTesterSettingsCommand), nameof(UpdatePatTesterSettingsCommand.ControllerId));
	        }

            if (string.IsNullOrEmpty(request.Name))
            {
                // The command is rejected only when both the name and the addresses are missing;
                // either one alone is enough.
                if (request.NetworkAddresses == null || request.NetworkAddresses.Length == 0)
                {
	                return new CommandResult
	                {
		                Reason = new Reason(
			                ReasonMessage.Validation("At least a Name or a NetworkAddresses must be supplied", nameof(request.Name)),
			                ReasonMessage.Validation("At least a Name or a NetworkAddresses must be supplied", nameof(request.NetworkAddresses))
		                )
	                };
                }
            }

			// The coupling stays the same and therefore the we don't have to check for hostname changes here

            var controllerSettings = await _repository.LoadAsync(request.ControllerId, context.Transaction).ConfigureAwait(false);
            // Throws when the database row is missing, even though the runtime list had the
            // tester.
            controllerSettings.ThrowNotFoundForIdIfNull(request.ControllerId);

            // A null field keeps the stored value, so a partial update changes only what was
            // supplied. An empty address array is not null and replaces the stored addresses.
            controllerSettings.NetworkAddresses = request.NetworkAddresses ?? controllerSettings.NetworkAddresses;
            // Example: a name of "  Bench 2 " is stored as "Bench 2", and a name of "   " keeps
            // the stored name while still letting the addresses change.
            controllerSettings.Name = string.IsNullOrWhiteSpace(request.Name) ? controllerSettings.Name : request.Name.Trim();

            // Saved in the command transaction before the restart is queued.
            await _repository.CreateOrUpdateAsync(controllerSettings, context.Transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("Controller", request.ControllerId, "update pat tester settings");

            // The settings loaded and changed above become the parameter, so the background
            // restart uses the values just written.
            return AcceptedCommandResult.Accept(new OperationCommand<ControllerSettings>
            {
                Description = "Applying PAT-Testers settings for " + controllerSettings.Name,
                Parameter = controllerSettings,
                Work = OperationUpdatePatTesterSettingsAsync
            });
        }

		// Completes immediately and disposes none of the runtime controllers in the list.
		public ValueTask DisposeAsync()
		{
			return ValueTask.CompletedTask;
		}

        // No validation runs here. The controller is looked up only when the operation runs, so an
        // unknown id fails the operation, not the command.
        public Task<ICommandResult> HandleAsync(CommandContext<ResetChannelCommand> context)
        {
            return Task.FromResult<ICommandResult>(AcceptedCommandResult.Accept(new OperationCommand<ResetChannelCommand>
            {
                Description = "Resetting channel",
                Parameter = context.Command,
                Work = OperationResetChannelAsync
            }));
        }

		private async Task<BackgroundOperationResult> OperationResetChannelAsync(IBackgroundOperationContext<ResetChannelCommand> context)
		{
			var request = context.Parameter;

			// Looked up at run time, so a tester removed after the command was accepted makes the
			// operation throw.
			var controller = GetControllerOrThrow(request.ControllerId);
			var result = await controller.ResetChannelAsync(request.ChannelIds).ConfigureAwait(false);
			// The reset result is passed on together with the message "Done".
			await context.LogOrThrowFromResultAsync(result, "Done").ConfigureAwait(false);

			return BackgroundOperationResult.Success();
		}

		// Runs synchronously rather than as a background operation, and the validators get an
		// empty context list, unlike the assign and unassign handlers that pass the transaction.
		public async Task<ICommandResult> HandleAsync(CommandContext<SetBuildInChamberTemperatureCommand> context)
		{
			var request = context.Command;

			// Warnings are collected and processing continues; any validation error throws here
			// before the tester is contacted.
			var valResult = await _validator.ValidateAsync(request, new List<object>(), context.CancellationToken).ConfigureAwait(false);
			context.CollectWarningsOrThrowOnError(valResult.ToCommandResult());

			// Throws for an unknown id after validation has passed.
			var controller = GetControllerOrThrow(request.ControllerId);
			var result = await controller.SetBuildInTemperatureControllerSetPointTemperatureAsync(request.TemperatureControllerId, request.Temperature, request.MaximumSlope).ConfigureAwait(false);
			// The tester's result becomes the command result directly.
			return result.ToCommandResult();
		}

        // Validation errors are returned as a failed result here, while the build-in temperature
        // handler throws on them.
        public async Task<ICommandResult> HandleAsync(CommandContext<AssignTemperatureControllerToChannelCommand> context)
        {
            var request = context.Command;

            // The transaction is passed as validation context so the validators can read state
            // inside the same transaction as the command.
            var valResult = await _validator.ValidateAsync(request, new List<object> { context.Transaction }, context.CancellationToken).ConfigureAwait(false);

            if (!valResult.IsValid)
            {
                return valResult.ToCommandResult();
            }

            // Only the validated command is queued; the controller lookup happens when the
            // operation runs.
            return AcceptedCommandResult.Accept(new OperationCommand<AssignTemperatureControllerToChannelCommand>
            {
                Parameter = request,
                Description = "Assign temperature controller to channel",
                Work = OperationAssignTemperatureControllerToChannelAsync
            });
        }

		#region Operations

		private async Task<BackgroundOperationResult> OperationConnectTesterAsync(
			IBackgroundOperationContext<(RuntimeController runtimeController, ControllerSettings controller)> context)
		{
			// The runtime controller was already coupled in the command handler; here it is only
			// started.
			var (runtimeController, controller) = context.Parameter;

			// Added before StartAsync so the tester is visible to queries while connecting; on
			// failure it is removed and disposed again, so the list never keeps a controller whose
			// start threw.
			_controllers.Add(runtimeController);

			try
			{
				await runtimeController.StartAsync(controller, GetHostName()).ConfigureAwait(false);
				// Logged before the state notification, so the log entry exists even if that
				// notification fails.
				context.Logger.LogInfo("Connected tester " + controller.Name);

                // Called on both the success and failure paths so listeners refresh the tester
                // list either way.
                await context.StateHasChangedAsync().ConfigureAwait(false);

				return BackgroundOperationResult.Success();
			}
			catch(Exception e)
			{
				context.Logger.LogError(e, "Failed to connect tester " + controller.Name);

				_controllers.Remove(runtimeController);

				await runtimeController.DisposeAsync().ConfigureAwait(false);

                await context.StateHasChangedAsync().ConfigureAwait(false);
                // The failure message carries no details; the exception itself goes only to the
                // operation log above.
                return BackgroundOperationResult.Fail("Failed to connect tester");
			}
		}

		// Restart pattern shared with settings update: the old runtime controller is removed and
		// disposed before a fresh one is created and started with the saved settings. On start
		// failure no controller for this id remains in the list.
		private async Task<BackgroundOperationResult> OperationRenewPatTesterCertificateTrustAsync(IBackgroundOperationContext<ControllerSettings> context)
		{
            // These are the settings stored by the command, including the new thumbprint.
            var settings = context.Parameter;

            // The id may already be gone, for example after a concurrent disconnect; the restart
            // then goes ahead anyway.
            var controller = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == settings.Id);

            if (controller is not null)
            {
            	// Removed before disposal, so no query finds a controller that is being disposed.
            	_controllers.Remove(controller);
            	await controller.DisposeAsync().ConfigureAwait(false);
            }
            

			// A fresh instance, because the old one has just been disposed.
			var runtimeController = await _runtimeControllerFactory.CreateAsync().ConfigureAwait(false);
			_controllers.Add(runtimeController);

			try
			{
				await runtimeController.StartAsync(settings, GetHostName()).ConfigureAwait(false);
				context.Logger.LogInfo("Renewed certificate trust for " + settings.Name);

                await context.StateHasChangedAsync().ConfigureAwait(false);

				return BackgroundOperationResult.Success();
			}
			catch (Exception e)
			{
				// After this failure the tester has stored settings but no runtime controller
				// until the next startup or settings update.
				context.Logger.LogError(e, "Failed to restart PAT-Testers " + settings.Name + " after certificate renewal");

				_controllers.Remove(runtimeController);

				await runtimeController.DisposeAsync().ConfigureAwait(false);

                await context.StateHasChangedAsync().ConfigureAwait(false);
				return BackgroundOperationResult.Fail("Failed to restart PAT-Testers after certificate renewal");
			}
		}

		// A missing runtime controller counts as success, so running the disconnect twice is
		// harmless.
		private async Task<BackgroundOperationResult> OperationDisconnectTesterAsync(IBackgroundOperationContext<DisconnectTesterCommand> context)
		{
		    // Matched by the command's id against the settings of the runtime entries.
		    var runtimeController = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == context.Parameter.Id);

			if (runtimeController is null)
			{
				context.Logger.LogWarning($"PAT-Testers {context.Parameter.Id} already removed from runtime state");
                await context.StateHasChangedAsync().ConfigureAwait(false);
                return BackgroundOperationResult.Success();
			}

			// Decoupling is attempted first, but the controller is disposed and removed whatever
			// the result, so a failed decouple still disconnects and only produces a warning.
			var decoupleResult = await runtimeController.DecoupleAsync().ConfigureAwait(false);
			// Disposed before removal; queries during this await may still find the entry while it
			// shuts down.
			await runtimeController.DisposeAsync().ConfigureAwait(false);
			_controllers.Remove(runtimeController);

			// Queued only when a runtime controller was really removed; the already-removed path
			// sends no list change.
			context.Notifications.AddListChange("Controller", nameof(DisconnectTesterCommand));

			// should not be necessary but we do it anyway
			await _controllerScriptExecutionCrossDomainService.HandleLostControllersAsync().ConfigureAwait(false);

			// The tester is already gone from the list at this point; the decoupling error only
			// downgrades success to a warning.
			if (decoupleResult.HasError)
			{
				context.Logger.LogWarning(
					$"Failed to decouple tester {runtimeController.ControllerSettings?.Name}. Manual decoupling may be required.");

                await context.StateHasChangedAsync().ConfigureAwait(false);
                // The decoupling error becomes warnings on a successful result rather than a
                // failure.
                return decoupleResult.ToSuccessResultWithWarnings();
			}

			context.Logger.LogInfo("Disconnected tester " + runtimeController.ControllerSettings?.Name);

            await context.StateHasChangedAsync().ConfigureAwait(false);
            return BackgroundOperationResult.Success();
		}

		// Restarts the tester with the settings stored by the update command, in the same way as
		// the trust renewal.
		private async Task<BackgroundOperationResult> OperationUpdatePatTesterSettingsAsync(IBackgroundOperationContext<ControllerSettings> context)
		{
            var settings = context.Parameter;

            var controller = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == settings.Id);

            if (controller is not null)
            {
	            // Removed and disposed before the new instance exists, so for a short time queries
	            // do not find this tester.
	            _controllers.Remove(controller);
                await controller.DisposeAsync().ConfigureAwait(false);
            }
            
            
            // The new instance starts with the updated addresses and name; the coupling in the
            // stored settings is kept.
            var runtimeController = await _runtimeControllerFactory.CreateAsync().ConfigureAwait(false);
			_controllers.Add(runtimeController);

			try
			{
				await runtimeController.StartAsync(settings, GetHostName()).ConfigureAwait(false);
				context.Logger.LogInfo("Applied settings for PAT-Testers " + settings.Name);

                await context.StateHasChangedAsync().ConfigureAwait(false);
				return BackgroundOperationResult.Success();
			}
			catch (Exception e)
			{
				// On failure the updated settings stay in the database while no runtime controller
				// runs for them.
				context.Logger.LogError(e, "Failed to apply settings for PAT-Testers " + settings.Name);

				_controllers.Remove(runtimeController);

				await runtimeController.DisposeAsync().ConfigureAwait(false);

                await context.StateHasChangedAsync().ConfigureAwait(false);
				return BackgroundOperationResult.Fail("Failed to apply PAT-Testers settings");
			}
		}

		// Looks up the controller when the operation runs and turns the tester's result into the
		// operation result.
		private async Task<BackgroundOperationResult> OperationAssignTemperatureControllerToChannelAsync(IBackgroundOperationContext<AssignTemperatureControllerToChannelCommand> context)
        {
            var request = context.Parameter;

            // Throws when the tester was removed after the command was accepted.
            var controller = GetControllerOrThrow(request.ControllerId);

            return BackgroundOperationResult.SimpleFrom(await controller.AssignTemperatureControllerToChannelAsync(request.ChannelId, request.TemperatureControllerId)
                .ConfigureAwait(false));
        }

		// Validated with the command transaction like the assign command; the queued work is
		// written inline and looks up the controller only when it runs.
		public async Task<ICommandResult> HandleAsync(CommandContext<UnassignTemperatureControllerFromChannelCommand> context)
        {
			var request = context.Command;

            var valResult = await _validator.ValidateAsync(request, new List<object> { context.Transaction }, context.CancellationToken).ConfigureAwait(false);

            if (!valResult.IsValid)
            {
                return valResult.ToCommandResult();
            }

            return AcceptedCommandResult.Accept(new OperationCommand<UnassignTemperatureControllerFromChannelCommand>
			{
				Parameter = context.Command,
                Description = "Unassign temperature controller from channel",
                Work = async c =>
				{
		            var controller = GetControllerOrThrow(c.Parameter.ControllerId);

		            return BackgroundOperationResult.SimpleFrom(
			            await controller.UnassignTemperatureControllerToChannelAsync(c.Parameter.ChannelId)
				            .ConfigureAwait(false));
				}
			});
        }

        // Runs synchronously over every controller, including entries without settings, and
        // unassigns each channel linked to the deleted temperature controller.
        public async Task<ICommandResult> HandleAsync(CommandContext<UnassignDeletedTemperatureControllerFromChannelsCommand> context)
		{
			var request = context.Command;

			// Unassigning continues over every matching channel even after an error; all error
			// messages are then merged into one result.
			var results = new List<Result<bool>>();
			// Example: two testers with 2 and 1 linked channels give three unassign calls. If one
			// fails, the result holds only that call's messages.
			foreach (var controller in _controllers)
			{
				var channelIds = controller.State.Channels?.Where(i => i.TemperatureController?.TemperatureControllerId == request.TemperatureControllerId)
					.Select(i => i.Id).ToArray() ?? Array.Empty<Guid>();

				foreach (var id in channelIds)
				{
					results.Add(await controller.UnassignTemperatureControllerToChannelAsync(id).ConfigureAwait(false));
				}
			}

			if (results.Any(i => i.HasError))
			{
				// The error messages of all failed calls are joined into one reason in the order
				// the calls ran.
				return new Result<bool>{Value = false, ErrorReason = new Reason(results.Where(i => i.ErrorReason is not null).SelectMany(i => i.ErrorReason!.Messages).ToArray())}.ToCommandResult();
			}
			
			// Also returned when no channel referenced this temperature controller.
			return CommandResult.Ok();
        }

		#endregion Operations

		#region ITestCellReferences

		// Scans controllers in list order and returns the first channel whose cell tag equals the
		// request tag, or Empty when none does.
		public Task<SingleResult<ChannelReferenceDto>> HandleAsync(QueryContext<GetChannelForTestCellQuery> context)
		{
			var request = context.Query;

			foreach (var controller in _controllers)
			{
				if (controller.ControllerSettings is null)
				{
					continue;
				}

				if (controller.State.Channels is null)
				{
					continue;
				}

				foreach (var channelDto in controller.State.Channels)
				{
					if (channelDto.Cell?.CellTag == request.CellTag)
					{
						return Task.FromResult(channelDto.ToReferenceDto(controller).ToSingleResult());
					}
				}
			}

			return Task.FromResult(SingleResult<ChannelReferenceDto>.Empty);
		}

		#endregion

		#region IUnusedChannels

		// Collects channels that hold a cell without a cell tag on controllers with settings, then
		// filters by name. The result is not paged.
		public Task<ListResult<UnassignedChannelWithCellResultDto>> HandleAsync(QueryContext<ListUnassignedChannelsWithCells> context)
		{
			var request = context.Query;

			var results = new List<UnassignedChannelWithCellResultDto>();
			foreach (var controller in _controllers)
			{
				if (controller.ControllerSettings is null)
				{
					continue;
				}

				if (controller.State.Channels is null)
				{
					continue;
				}

				foreach (var channelDto in controller.State.Channels)
				{
					if (channelDto.Cell is null)
					{
						continue;
					}

					// A channel with a cell but no cell tag counts as an unassigned channel with
					// cell; channels with a tag are skipped.
					if (channelDto.Cell.CellTag is not null)
					{
						continue; //No unused
					}

					results.Add(channelDto.ToUnassignedChannelDto(controller));
				}
			}

			// The filter runs after collection, so every channel is mapped even when most are then
			// dropped.
			return Task.FromResult(results
					.Where(dto => IsQueryMatch(request, dto))
					.ToArray()
					.ToListResult());
		}

		// A channel matches when its own name or its controller's name is Like the filter.
		private static bool IsQueryMatch(ListUnassignedChannelsWithCells request, UnassignedChannelWithCellResultDto dto)
		{
			return dto.Name.Like(request.Filter)
				|| dto.ControllerName.Like(request.Filter);
		}

		// Finds the channel by id on any controller with settings. It does not check whether the
		// channel holds an untagged cell.
		public Task<SingleResult<UnassignedChannelWithCellResultDto>> HandleAsync(QueryContext<GetUnassignedChannelWithCell> context)
		{
			var request = context.Query;

			foreach (var controller in _controllers)
			{
				if (controller.ControllerSettings is null)
				{
					continue;
				}

				if (controller.State.Channels is null)
				{
					continue;
				}

				foreach (var channelDto in controller.State.Channels)
				{
					if (channelDto.Id == request.ChannelId)
					{
						return Task.FromResult(channelDto.ToUnassignedChannelDto(controller).ToSingleResult());
					}
				}
			}

			return Task.FromResult(SingleResult<UnassignedChannelWithCellResultDto>.Empty);
		}

		#endregion

		#region ICommandHandler<AssignTestCellToChannelCommand>

		// Runs synchronously and passes the whole command context to the controller, which can
		// then use the transaction and notifications.
		public async Task<ICommandResult> HandleAsync(CommandContext<AssignTestCellToChannelCommand> context)
		{
			var request = context.Command;
			// An unknown controller id throws instead of giving a validation result.
			var controller = GetControllerOrThrow(request.ControllerId);
			var result = await controller.AssignTestCellToChannelAsync(request.ChannelId, request.TestCellId, context).ConfigureAwait(false);

			return result.ToCommandResult();
		}

		#endregion

		#region ICommandHandler<UnassignTestCellFromChannelCommand>

		// Runs synchronously; the controller id must be present in the runtime list.
		public async Task<ICommandResult> HandleAsync(CommandContext<UnassignTestCellFromChannelCommand> context)
		{
			var request = context.Command;
			var controller = GetControllerOrThrow(request.ControllerId);
			var result = await controller.UnassignTestCellToChannelAsync(request.ChannelId).ConfigureAwait(false);

			return result.ToCommandResult();
		}

		#endregion

		// Called by other domains. The methods in this group find the controller by id and pass a
		// failed result to ThrowOnError with a message.
		public async Task QueueScriptAsync(Guid controllerId, QueueScriptData data)
		{
			var controller = GetControllerOrThrow(controllerId);
			var result = await controller.QueueScriptAsync(data).ConfigureAwait(false);

			result.ThrowOnError("Queue script failed");
		}

		// The controller is taken from the id carried by the action.
		public async Task ExecuteScriptActionAsync(Common.Contract.ScriptExecutions.BaseScriptExecutionAction action)
		{
			var controller = GetControllerOrThrow(action.ControllerId);
			var result = await controller.ExecuteScriptActionAsync(action).ConfigureAwait(false);

			result.ThrowOnError("Stop script failed");
		}

		// The channel id is passed first to the controller, in a different order from this
		// method's own parameters.
		public async Task LiveUpdateScriptAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, Guid channelId, string lua)
		{
			var controller = GetControllerOrThrow(controllerId);
			var result = await controller.LiveUpdateScriptAsync(channelId, scriptExecutionId, scriptExecutionAttempt, lua).ConfigureAwait(false);

			result.ThrowOnError("Liva update script failed");
		}

		// The stream is returned as the controller creates it, without a result check.
		public async Task<IControlledStream> StartDataStreamAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target)
		{
			var controller = GetControllerOrThrow(request.ControllerId);
			return await controller.StreamDataAsync(request, target).ConfigureAwait(false);
		}

		// The line number is passed on unchanged; its meaning is decided by the controller.
		public async Task RequestDeleteDataUntilAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName, long untilLineNumber)
		{
			var controller = GetControllerOrThrow(controllerId);
			var result = await controller.RequestDeleteDataUntilAsync(scriptExecutionId, scriptExecutionAttempt, fileName, untilLineNumber).ConfigureAwait(false);

			result.ThrowOnError("Request delete data until failed");
		}

		// Passes the result to ThrowOnError and then returns the same result object.
		public async Task<Result<bool>> ConfirmErrorOnChannelAsync(Guid controllerId, Guid channelId)
		{
			var controller = GetControllerOrThrow(controllerId);
			var r =  await controller.ConfirmErrorOnChannelAsync(channelId).ConfigureAwait(false);

			r.ThrowOnError("Request confirm error on channel");

			return r;
		}

		// Always accepted; an unknown controller or channel shows only when the background
		// operation runs.
		public Task<ICommandResult> HandleAsync(CommandContext<ConfirmErrorsOnChannelsCommand> context)
		{
			var request = context.Command;

            return Task.FromResult<ICommandResult>(AcceptedCommandResult.Accept(new OperationCommand<ConfirmErrorsOnChannelsCommand>
            {
                Description = "Confirming errors on channels",
                Parameter = request,
                Work = OperationConfirmErrorsOnChannelsAsync
            }));
		}
        // Confirms errors channel by channel and fails the operation when any channel fails.
        private async Task<BackgroundOperationResult> OperationConfirmErrorsOnChannelsAsync(IBackgroundOperationContext<ConfirmErrorsOnChannelsCommand> context)
        {
			var request = context.Parameter;

			// Set by any failing channel and never reset, so one failure among many channels still
			// fails the operation.
			var hasErrors = false;
			foreach (var id in request.ChannelIds)
			{
				// The controller is looked up again for each channel, so a controller removed
				// meanwhile throws and ends the operation. Failures on single channels are logged
				// and the loop continues; one failure fails the whole operation.
				var result = await GetControllerOrThrow(request.ControllerId).ConfirmErrorOnChannelAsync(id).ConfigureAwait(false);
				if (result.ErrorReason is not null)
				{
					context.Logger.LogError(result.ErrorReason.GetReasonOverview());
				}

				if (result.HasError)
				{
					hasErrors = true;
				}
			}

			if (hasErrors)
			{
				// Which channels failed appears only in the operation log written inside the loop.
				return BackgroundOperationResult.Fail("Errors occured on one or more channels");
			}

            // Reached only when every channel succeeded, including when the request listed no
            // channels.
            context.Logger.LogInfo($"Confirmed errors");
            return BackgroundOperationResult.Success();
        }

		// Forwards a temperature update to each tester whose channels use this temperature
		// controller.
		public async Task SendTemperatureToScriptAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature, double? slope)
		{
			// Only controllers that have at least one channel linked to this temperature
			// controller receive the update.
			var controllers = _controllers
				.Where(c => c.State.Channels?.Any(ch => ch.TemperatureController?.TemperatureControllerId == temperatureControllerId) == true);

			// The calls run one after another, and an exception from one controller stops the
			// updates to the rest.
			foreach (var c in controllers)
			{
				await c.SetCurrentTemperatureControllerStateForChannelAndScriptAsync(temperatureControllerId, setPointTemperature, currentTemperature, slope)
					.ConfigureAwait(false);
			}
		}

		// Deletes a whole data file; RequestDeleteDataUntilAsync deletes only up to a line.
		public async Task RequestDeleteDataAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName)
		{
			var controller = GetControllerOrThrow(controllerId);
			var result = await controller.RequestDeleteDataAsync(scriptExecutionId, scriptExecutionAttempt, fileName).ConfigureAwait(false);

			result.ThrowOnError("Request delete data failed");
		}

		// Sends the server's disk usage to the testers one by one.
		public async Task SetServerDiskUsageAsync(double usage)
		{
			foreach (var controller in _controllers)
			{
				// A controller with no connection state is included as well as connected ones; the
				// first failing controller throws and stops updates to the rest.
				if (controller.ConnectionState is null || controller.ConnectionState.IsNetworkConnected)
				{
					var result = await controller.SetServerStorageCapacityUtilizationAsync(usage).ConfigureAwait(false);

					result.ThrowOnError("Set server disk usage failed");
				}
			}
		}

		// Only controllers with settings are found. An unknown id throws a plain Exception instead
		// of returning a validation result.
		private RuntimeController GetControllerOrThrow(Guid controllerId)
		{
			// Entries without settings cannot match, because their id compares as null.
			var controller = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == controllerId);

			if (controller is null)
			{
				throw new Exception($"PAT-Testers with id {controllerId} not found");
			}

			return controller;
		}

        // Unlike GetController, an unknown controller id throws rather than returning Empty.
        public Task<SingleResult<MultiMeterDto>> HandleAsync(QueryContext<GetControllerChannelMultimeter> context)
        {
            var request = context.Query;

            var controller = _controllers.FirstOrDefault(i => i.ControllerSettings?.Id == request.ControllerId);
            if (controller is null)
            {
	            throw new Exception($"PAT-Testers with id {request.ControllerId} not found");
            }

			// Empty is returned when the channel id is unknown or the channel has no multimeter
			// reading.
			var multiMeter = controller.State.Channels?.FirstOrDefault(i => i.Id == request.ChannelId)?.MultiMeter;

            if (multiMeter is null)
            {
                return Task.FromResult(SingleResult<MultiMeterDto>.Empty);
            }

            // The six electrical values are copied directly. Dilation, Force, Pressure and
            // Frequency are read by key from the extra data, with Frequency under the key "Freq",
            // so a missing key or a value that does not convert gives null.
            return Task.FromResult((new MultiMeterDto
            {
                Id = request.ChannelId,
                V12 = multiMeter.V12,
                V2R = multiMeter.V2R,
                V1R = multiMeter.V1R,
                I12 = multiMeter.I12,
                I1R = multiMeter.I1R,
                I2R = multiMeter.I2R,
                Dilation = multiMeter.AdditionalData.GetValueOrDefault("Dilation").ToDoubleOrNull(),
                Force = multiMeter.AdditionalData.GetValueOrDefault("Force").ToDoubleOrNull(),
                Pressure = multiMeter.AdditionalData.GetValueOrDefault("Pressure").ToDoubleOrNull(),
                Frequency = multiMeter.AdditionalData.GetValueOrDefault("Freq").ToDoubleOrNull(),
                UpdatedOn = multiMeter.UpdatedOn
            }).ToSingleResult());
        }

        // The host name is passed on every couple and start because the coupling key is stored
        // with the host; a different host name here means the tester sees a different server.
        private static string GetHostName()
        {
	        // Returns the local machine name from the .NET DNS API; no network lookup is needed
	        // for it.
	        return System.Net.Dns.GetHostName();
        }
	}
}
