/*
 * Builds the executable scripts that run an experiment's scripts on its test cells, and prepares
 * change notifications for an experiment and its test cells. Both executable-building methods load
 * the experiment, its test cells, the controller channels for those cells keyed by cell tag, the
 * experiment's scripts and a shared base script, then pass one group, cell, channel and script at
 * a time to CreateExecutableScript. The helper services are obtained from factory delegates on
 * each call, while the experiment repository is used directly. Deletion support finds experiments
 * whose state is Deleting and hands the deletion to the experiment service.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Experiments.Definition.Cross;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

using static SollaRix.Server.Domain.Common.Contract.Controllers.ControllersMappingExtension;
using static SollaRix.Server.Domain.Common.Contract.Scripts.ScriptExtensions;

namespace SollaRix.Server.Domain.CrossDomain
{
    public class ScriptExecutionExperimentCrossDomainService
        : IScriptExecutionExperimentCrossDomainService
    {
        private readonly IExperimentRepository _experimentRepository;
        /// <summary>
        /// These factories are invoked inside each public method rather than in the constructor, so
        /// every call asks the delegate for its service again.
        /// </summary>
        private readonly Func<IExperimentTestCellCrossDomainService> _experimentTestCellCrossDomainServiceFactory;
        private readonly Func<IExperimentControllerCrossDomainService> _experimentControllerServiceFactory;
        private readonly Func<IExperimentScriptCrossDomainService> _experimentScriptServiceFactory;
        private readonly Func<IComposerBaseScriptRepository> _composerBaseScriptRepository;
        private readonly Func<IExperimentService> _experimentServiceFactory;

        /// <summary>
        /// Same text as the entity name put into the experiment notifications below.
        /// </summary>
        public string ExperimentEntityName => "Experiment";

        public ScriptExecutionExperimentCrossDomainService(
            IExperimentRepository experimentRepository,
            Func<IExperimentTestCellCrossDomainService> experimentTestCellCrossDomainServiceFactory,
            Func<IExperimentControllerCrossDomainService> experimentControllerServiceFactory,
            Func<IExperimentScriptCrossDomainService> experimentScriptServiceFactory,
            Func<IComposerBaseScriptRepository> composerBaseScriptRepository,
            Func<IExperimentService> experimentServiceFactory)
        {
            _experimentRepository = experimentRepository;
            _experimentTestCellCrossDomainServiceFactory = experimentTestCellCrossDomainServiceFactory;
            _experimentControllerServiceFactory = experimentControllerServiceFactory;
            _experimentScriptServiceFactory = experimentScriptServiceFactory;
            _composerBaseScriptRepository = composerBaseScriptRepository;
            _experimentServiceFactory = experimentServiceFactory;
        }

        /// <summary>
        /// Produces one notification per cell reference in every group, then one for the experiment
        /// itself, so the experiment entry is always last. For example, groups with 2 and 3 cells
        /// give 6 entries. A test cell listed in two groups is reported twice, because there is no
        /// de-duplication. An unknown experiment gives an empty list, not an error.
        /// </summary>
        public async ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellsAsync(Guid experimentId, SharedTransaction transaction)
        {
            var result = new List<NotificationObject?>();
            var experiment = await _experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);
            if (experiment is null)
            {
                return result;
            }

            var testCellIds = experiment.Groups.SelectMany(i => i.Cells).Select(i => i.TestCellId);
            foreach (var testCellId in testCellIds)
            {
                result.Add(new NotificationObject("TestCell", testCellId, nameof(PrepareNotifyExperimentAndTestCellsAsync)));
            }

            result.Add(new NotificationObject("Experiment", experimentId, nameof(PrepareNotifyExperimentAndTestCellsAsync)));
            return result;
        }

        /// <summary>
        /// Reads nothing from storage and always returns exactly two entries, test cell first and
        /// experiment second.
        /// </summary>
        public ValueTask<IList<NotificationObject?>> PrepareNotifyExperimentAndTestCellAsync(Guid experimentId, Guid scriptExecutionId, Guid testCellId)
        {
            return ValueTask.FromResult<IList<NotificationObject?>>([
                new("TestCell", testCellId, nameof(PrepareNotifyExperimentAndTestCellAsync)),
                new("Experiment", experimentId, nameof(PrepareNotifyExperimentAndTestCellAsync))]);
        }

        /// <summary>
        /// Returns null when the group, script or cell is not found, or when there is no channel
        /// and includeNotStartable is false. It throws when the experiment or the loaded test cell
        /// entity is missing. With includeNotStartable set, freed-early cells and cells without a
        /// channel are still returned, with a null channel reference.
        /// </summary>
        public async Task<ExecutableScript?> GetSpecificExecutableAsync(
            Guid experimentId,
            Guid cellGroupId,
            Guid scriptId,
            Guid testCellId,
            bool includeNotStartable,
            SharedTransaction transaction)
        {
            var experimentRepository = _experimentRepository;
            var experimentTestCellService = _experimentTestCellCrossDomainServiceFactory();
            var experimentControllerService = _experimentControllerServiceFactory();
            var experimentScriptService = _experimentScriptServiceFactory();
            var baseScriptRepository = _composerBaseScriptRepository();

            // A missing experiment is an exception here, while a missing group only yields null.
            var experiment = await experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false)
                ?? throw new Exception($"Experiment with id {experimentId} not found");

            var group = experiment.Groups.FirstOrDefault(g => g.Id == cellGroupId);
            if (group is null)
            {
                return null;
            }

            // Test cells must be loaded first because the channel lookup takes them as input. All
            // of this loading happens before the script and cell are looked up, even when those
            // lookups then return null.
            var testCells = await experimentTestCellService.LoadEntitiesByIdsAsync([experiment], transaction).ConfigureAwait(false);
            var channels = await experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);
            var scripts = await experimentScriptService.LoadAllAsync([experiment], true, transaction).ConfigureAwait(false);
            var baseScript = await baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);

            // Find the specific script by its id
            var script = scripts.FirstOrDefault(s => s.Id == scriptId);
            if (script is null)
            {
                return null;
            }

            // Find the specific test cell
            var cell = group.Cells
                .Where(c => c.TestCellId == testCellId)
                .FirstOrDefault(c => !c.FreedEarly || includeNotStartable);

            // This also catches a cell that was freed early when includeNotStartable is false,
            // because the filter above skips it.
            if (cell is null) // test cell not affected by requested script/groupId
            {
                return null;
            }

            // The group refers to the cell, but the test cell service must also have returned it;
            // otherwise this is treated as an error rather than a null result.
            var foundTestCell = testCells.FirstOrDefault(tc => tc.Id == cell.TestCellId)
                ?? throw new Exception($"Test cell {cell.TestCellId} not found for executable script creation");

            // Channels are keyed by the cell's tag, not its id; a tag with no channel gives null.
            var channel = channels.TryGetValueOrDefault(cell.TestCellTag, null);

            if (channel is null && !includeNotStartable)
            {
                return null;
            }

            return CreateExecutableScript(experiment, group, cell, foundTestCell, channel, script, baseScript);
        }

        /// <summary>
        /// Yields one executable per group, per cell that was not freed early and has a channel,
        /// per script targeting that group. The order is group, then cell, then ascending script
        /// Position. For example, a group with 2 startable cells and scripts at positions 2, 1 and
        /// 3 gives 6 entries: positions 1, 2, 3 for the first cell, then the same for the second.
        /// </summary>
        public async Task<ExecutableScript[]> GetExecutableAsync(Guid experimentId, SharedTransaction transaction)
        {
            var experimentRepository = _experimentRepository;
            var experimentTestCellService = _experimentTestCellCrossDomainServiceFactory();
            var experimentControllerService = _experimentControllerServiceFactory();
            var experimentScriptService = _experimentScriptServiceFactory();
            var baseScriptRepository = _composerBaseScriptRepository();

            var experiment = await experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false)
                ?? throw new Exception($"Experiment with id {experimentId} not found");

            var testCells = await experimentTestCellService.LoadEntitiesByIdsAsync([experiment], transaction).ConfigureAwait(false);
            var channels = await experimentControllerService.LoadChannelsAsync(testCells).ConfigureAwait(false);

            // Load all scripts of the experiment
            var scripts = await experimentScriptService.LoadAllAsync([experiment], true, transaction).ConfigureAwait(false);

            // The base script is loaded once and shared by every executable built below.
            var baseScript = await baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);
            var result = new List<ExecutableScript>();

            foreach (var group in experiment.Groups)
            {
                // Get all scripts that are experiment targets for this group
                var allGroupScripts = scripts
                    .Where(i => i.Target.AsExperimentTarget() is not null &&
                               i.Target.AsExperimentTarget()!.ExperimentId == experimentId &&
                               i.Target.AsExperimentTarget()!.ExperimentCellGroupId == group.Id)
                    .ToArray();

                // Freed-early cells are skipped entirely here; there is no flag to include them,
                // unlike in GetSpecificExecutableAsync.
                foreach (var cell in group.Cells.Where(i => !i.FreedEarly))
                {
                    var foundTestCell = testCells.FirstOrDefault(i => i.Id == cell.TestCellId)
                        ?? throw new Exception($"Test cell not found for executable script creation with id {cell.TestCellId}");

                    // A cell without a channel is skipped silently, while a cell missing from the
                    // loaded test cells throws above.
                    var channel = channels.TryGetValueOrDefault(cell.TestCellTag, null);

                    if (channel is null)
                    {
                        continue;
                    }

                    // Create an executable script for every script of the group on this test cell
                    foreach (var npScript in allGroupScripts
                        .OrderBy(i => i.Target.AsExperimentTarget()!.Position))
                    {
                        // Each call gives the script record a new Guid, so the same script on two
                        // cells yields distinct records.
                        var executableScript = CreateExecutableScript(experiment, group, cell, foundTestCell, channel, npScript, baseScript);

                        result.Add(executableScript);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// The script content is converted to Lua with the base script, and the weight section is
        /// filled from the test cell's build fields. The remaining data is copied into execution
        /// records for the experiment, test cell, channel, script and temperature controller. A
        /// null channel leads to null channel and temperature controller references.
        /// </summary>
        private ExecutableScript CreateExecutableScript(
            Domain.Experiments.Definition.Models.Experiment experiment,
            Domain.Experiments.Definition.Models.CellGroup group,
            Domain.Experiments.Definition.Models.TestCellReference cell,
            Domain.Experiments.Definition.Cross.ExperimentTestCell foundTestCell,
            Domain.Common.Contract.TestCells.ChannelReferenceDto? channel,
            Domain.Common.Contract.Scripts.IScript npScript,
            string baseScript)
        {
            // The weight section is replaced on the converted Lua text, so the replacement must
            // come after the conversion.
            var scriptContents = ScriptConversionHelper.ConvertToLua(baseScript, npScript.Content)
                .ReplaceWeightSection(foundTestCell.CellBuild.Fields);

            // The null-forgiving operator relies on the script targeting an experiment;
            // GetExecutableAsync only passes scripts that meet this.
            var m = npScript.Target.AsExperimentTarget()!;

            // A start temperature is only carried over when the script target defines one;
            // otherwise it stays null.
            ScriptExecutionScriptStartTemperature? startTemperature = null;
            if (m.StartTemperature is not null)
            {
                startTemperature = new ScriptExecutionScriptStartTemperature
                {
                    Temperature = m.StartTemperature.Temperature,
                    WaitInMinutes = m.StartTemperature.WaitInMinutes,
                };
            }

            // This combines the experiment's cell reference (id, tag, build, freed flag) with the
            // cell type and build fields of the loaded test cell entity.
            var testCell = new ExecutableScriptTestCell(
                new ScriptExecutionTestCellReference(cell.TestCellId, cell.TestCellTag, foundTestCell.TestCellPatCellType),
                cell.TestCellBuild,
                cell.FreedEarly,
                new ScriptExecutionComposition(foundTestCell.CellBuild.Fields));

            // Missing names, board id and serial number become empty strings, but a missing
            // channel leaves the whole reference null.
            ScriptExecutionChannelReference? reference = null;
            if (channel is not null)
            {
                reference = new ScriptExecutionChannelReference(
                                    channel.ControllerType.ToModel(),
                                    channel.ControllerId,
                                    channel.ControllerName ?? string.Empty,
                                    channel.ChannelId,
                                    channel.ChannelName ?? string.Empty,
                                    channel.ChannelBoardId ?? string.Empty,
                                    channel.ChannelBoardSerialNumber ?? string.Empty);
            }

            var experimentReference = new ScriptExecutionExperimentReference(experiment.Id, experiment.Name, group.Id, group.Name);

            // The original content is kept only when it is composer content; other content types
            // store null there. The converted Lua is always stored separately.
            var savedRealScript = new ScriptExecutionScript(npScript.Content.ToType(), npScript.Id, npScript.Version, npScript.Name,
                npScript.Description, m.Position, m.TemplateTarget, startTemperature, npScript.Content as ComposerScriptContent,
                new Common.Contract.LuaContents.Models.LuaScriptContent(scriptContents))
            {
                Id = Guid.NewGuid(),
            };

            // The temperature controller reference is only set when a channel exists and carries a
            // temperature controller.
            return new ExecutableScript(
                    experimentReference,
                    reference,
                    testCell,
                    savedRealScript,
                    channel?.TemperatureController is null ? null : new ScriptExecutionTemperatureControllerReference(channel.TemperatureController.TemperatureControllerId, channel.TemperatureController.TemperatureControllerName)
                    );
        }

        /// <summary>
        /// Returns an empty array when no experiment is in the Deleting state.
        /// </summary>
        public async Task<Guid[]> GetExperimentIdsMarkedForDeletionAsync(SharedTransaction transaction)
        {
            // Experiments are matched by the string form of the Deleting state in the
            // "State" field.
            var experiments = await _experimentRepository
                .LoadAllByFieldValueAsync("State", Domain.Experiments.Definition.Models.ExperimentState.Deleting.ToString(), transaction)
                .ConfigureAwait(false);

            return experiments.Select(i => i.Id).ToArray();
        }

        /// <summary>
        /// The single id is wrapped in an array, because the experiment service takes a batch of
        /// ids.
        /// </summary>
        public async Task DeleteExperimentIfAlreadyRequestedAsync(Guid experimentId)
        {
            await _experimentServiceFactory().DeleteExperimentIfAlreadyRequestedAsync([experimentId]).ConfigureAwait(false);
        }
    }
}
