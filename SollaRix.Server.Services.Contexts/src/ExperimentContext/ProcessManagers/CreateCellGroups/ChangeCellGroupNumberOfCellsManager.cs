/*
 * Turns a request to change the test cells of a cell group into an internal command, which is
 * passed on only when no check fails. HandleAsync compares the rows the available-cell read model
 * holds for this experiment and group with the requested lists, treating new cells (empty Hash)
 * and reusable cells (with a Hash) separately. Listed cells that the request no longer names are
 * marked for removal, and requested cells not yet listed go through the two helpers. The helpers
 * add each cell and its properties to the internal command and append errors to its
 * ValidationResult; materials and counts are filled in last, from those lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups
{
    /// <summary>
    /// Builds a ChangeCellGroupNumberOfCellsInternal from the public command and delegates to its
    /// handler; the three read models are only read here, never written.
    /// </summary>
    public class ChangeCellGroupNumberOfCellsManager : IHandleCommand<ChangeCellGroupNumberOfCells>
    {
        private readonly ILogger<ChangeCellGroupNumberOfCellsManager> _logger;
        /// <summary>
        /// Receives the filled internal command, and is called only when that command ends with no
        /// validation entries at all.
        /// </summary>
        private readonly IHandleCommand<ChangeCellGroupNumberOfCellsInternal>
            _changeNumberOfCellsHandler;

        /// <summary>
        /// Looked up by cell id to get the tag, electrode weights and materials of reusable cells.
        /// </summary>
        private readonly IReadModelReader<ReusableTestCell> _reusableTestCellReader;
        /// <summary>
        /// Gives each cell's allowed transitions, state, tag and capabilities; every cell being
        /// added must have exactly one row here or Single throws.
        /// </summary>
        private readonly IReadModelReader<TestCell> _testCellReader;
        /// <summary>
        /// Shows where each cell is currently placed, by experiment and cell group; it is used both
        /// to find the group's present cells and to detect cells already placed elsewhere.
        /// </summary>
        private readonly IReadModelReader<AvailableTestCell> _availableTestCellReader;

        public ChangeCellGroupNumberOfCellsManager(ILogger<ChangeCellGroupNumberOfCellsManager> logger,
            IHandleCommand<ChangeCellGroupNumberOfCellsInternal> changeNumberOfCellsHandler,
            IReadModelReader<ReusableTestCell> reusableTestCellReader, IReadModelReader<TestCell> testCellReader,
            IReadModelReader<AvailableTestCell> availableTestCellReader)
        {
            _logger = logger;
            _changeNumberOfCellsHandler = changeNumberOfCellsHandler;
            _reusableTestCellReader = reusableTestCellReader;
            _testCellReader = testCellReader;
            _availableTestCellReader = availableTestCellReader;
        }

        public Task<CommandResult> HandleAsync(ChangeCellGroupNumberOfCells command)
        {
            // Only Error severity stops the request here, before any read model is queried;
            // entries of lower severity let it continue.
            if (command.ValidationResult.Any(item =>
                item.Severity == ValidationErrorEnumeration.Error))
            {
                return Task.FromResult(command.ToUnsuccessfulCommandResult(_logger));
            }

            // @formatter:off
            var internalCommand = ((ICommunicationObject)command).ToCommand<ChangeCellGroupNumberOfCellsInternal>(this);
            // @formatter:on

            internalCommand.AggregateId = command.AggregateId;
            // Identity, concurrency and version fields are set explicitly on the internal command
            // so the inner handler targets the same aggregate, cell group and version.
            internalCommand.IgnoreConcurrency = command.IgnoreConcurrency;
            internalCommand.CorrelationId = command.CorrelationId;
            internalCommand.IsValidated = command.IsValidated;
            internalCommand.VersionNumber = command.VersionNumber;
            internalCommand.CellGroupId = command.CellGroupId;
            internalCommand.CopyExperimentFinish = command.CopyExperimentFinish;

            // Rows with a null or empty Hash are this group's new cells; ToList takes one snapshot
            // so the removal step and the helper see the same rows.
            var availableNewTestCells = _availableTestCellReader.Get()
                .Where(item => item.AvailableInExperimentId == command.AggregateId
                               && item.AvailableInCellGroupId == command.CellGroupId
                               && string.IsNullOrEmpty(item.Hash))
                .ToList();
            
            // Present cells that the request no longer names are marked for removal. Example: the
            // group holds A and B and the request names B and C, so A is removed, C is added by
            // the helper, and B is left alone.
            availableNewTestCells
                .Select(item => item.ResponseId)
                .Except(command.NewTestCells)
                .ForEachDo(item => { internalCommand.TestCellsToRemove.Add(item); });

            HandleNewTestCellsToAdd(command, availableNewTestCells, internalCommand);

            // Rows with a Hash are the group's reusable cells, read again with the opposite Hash
            // test.
            var availableReusableTestCells = _availableTestCellReader.Get()
                .Where(item => item.AvailableInExperimentId == command.AggregateId
                               && item.AvailableInCellGroupId == command.CellGroupId
                               && !string.IsNullOrEmpty(item.Hash))
                .ToList();
            
            // A present reusable cell is kept only if its Id and Hash pair matches a requested
            // pair under IdHash equality. When that equality compares both fields, a cell
            // requested with a different Hash is counted as removed here and as added by the
            // helper.
            availableReusableTestCells
                .Select(item => new IdHash { Id = item.ResponseId, Hash = item.Hash })
                .Except(command.ReusableTestCells)
                .Select(item => item.Id)
                .ForEachDo(item => { internalCommand.TestCellsToRemove.Add(item); });
            HandleReusableTestCellsToAdd(command, availableReusableTestCells, internalCommand);

            // Runs after both helpers because it checks the internal reusable list they filled.
            AddMaterialsToInternalCommand(command, internalCommand);

            // Counts are taken from the finished lists. For example, two removals plus one new and
            // one reusable cell in the lists give NumberOfCellsToRemove 2 and NumberOfCells 2.
            internalCommand.NumberOfCellsToRemove = internalCommand.TestCellsToRemove.Count;
            internalCommand.NumberOfCells = internalCommand.NewTestCells.Count + internalCommand.ReusableTestCells.Count;
            // Unlike the first check, an entry of any severity blocks dispatch. The helpers keep
            // going after an error, so by this point every failing cell has added its entry.
            if (!internalCommand.ValidationResult.Any())
            {
                return _changeNumberOfCellsHandler.HandleAsync(internalCommand);
            }

            return Task.FromResult(
                internalCommand.ToUnsuccessfulCommandResult(_logger));
        }


        /// <summary>
        /// Copies the seven material items and the electrolyte volume onto the internal command
        /// from the reusable-cell row of the first entry in the request's list. That entry may be a
        /// cell already in the group rather than one being added, and the command carries only this
        /// one material set.
        /// </summary>
        private void AddMaterialsToInternalCommand(IReusableTestCells command,
            ChangeCellGroupNumberOfCellsInternal internalCommand)
        {
            // When no reusable cell is being added, the material fields are left untouched.
            if (!internalCommand.ReusableTestCells.Any())
            {
                return;
            }

            // Single throws if the reusable-cell model has no row, or several rows, for that id.
            var model = _reusableTestCellReader.Get()
                .Single(item => item.ResponseId == command.ReusableTestCells.First().Id);

            internalCommand.Electrode1 = new CellsCompositionItem
            {
                MaterialId = model.Electrode1Material.MaterialId,
                Name = model.Electrode1Material.Name
            };
            internalCommand.Electrode2 = new CellsCompositionItem
            {
                MaterialId = model.Electrode2Material.MaterialId,
                Name = model.Electrode2Material.Name
            };
            internalCommand.Electrolyte = new CellsCompositionItem
            {
                MaterialId = model.ElectrolyteMaterial.MaterialId,
                Name = model.ElectrolyteMaterial.Name
            };
            internalCommand.ElectrolyteVolume = model.ElectrolyteVolume;

            internalCommand.UpperPlunger = new CellsCompositionItem
            {
                MaterialId = model.UpperPlungerMaterial.MaterialId,
                Name = model.UpperPlungerMaterial.Name
            };
            internalCommand.LowerPlunger = new CellsCompositionItem
            {
                MaterialId = model.LowerPlungerMaterial.MaterialId,
                Name = model.LowerPlungerMaterial.Name
            };
            internalCommand.SealingRing = new CellsCompositionItem
            {
                MaterialId = model.SealingRingMaterial.MaterialId,
                Name = model.SealingRingMaterial.Name
            };
            internalCommand.InsulationSleeve = new CellsCompositionItem
            {
                MaterialId = model.InsulationSleeveMaterial.MaterialId,
                Name = model.InsulationSleeveMaterial.Name
            };
        }

        /// <summary>
        /// For each requested reusable pair not already in the group, adds the pair to the internal
        /// list, records its properties including electrode weights, and appends error -18 if the
        /// cell does not allow being added to a group or error -16 if it is placed in another
        /// experiment or group. An error does not skip the cell, so it still lands in both lists.
        /// </summary>
        private void HandleReusableTestCellsToAdd(IReusableTestCells command,
            IEnumerable<AvailableTestCell> availableReusableTestCells,
            ChangeCellGroupNumberOfCellsInternal internalCommand)
        {
            command.ReusableTestCells.Except(availableReusableTestCells
                    .Select(item => new IdHash { Id = item.ResponseId, Hash = item.Hash }))
                .ForEachDo(kvp =>
                {
                    internalCommand.ReusableTestCells.Add(kvp);
                    // Both lookups use Single, so a cell id that is missing from either read
                    // model, or duplicated there, throws instead of producing a validation entry.
                    var reusableTestCell = _reusableTestCellReader.Get().Single(item => item.ResponseId == kvp.Id);

                    var testCell = _testCellReader.Get().Single(item => item.ResponseId == kvp.Id);
                    // HasFlag tests bits of a flags value; the check fails when the
                    // AddTestCellToCellGroup bit is clear.
                    if (!testCell.AcceptableTestCellTransitions
                            .HasFlag(AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup))
                    {
                        internalCommand.ValidationResult =
                            internalCommand.ValidationResult.Append(new ValidationResult
                            {
                                ErrorMessage =
                                    $"Invalid Transition {AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup}, acceptable transitions are: {testCell.AcceptableTestCellTransitions}, current state: {testCell.TestCellStateEnum}",
                                ErrorCode = "ChangeCellGroupNumberOfCellsManager-18",
                                Severity = ValidationErrorEnumeration.Error,
                                PropertyName = nameof(AcceptableTestCellTransitionsEnum)
                            });
                    }


                    // The entry is added even when the transition check above failed; a missing
                    // state is stored as the enum's default (zero) value.
                    internalCommand.TestCellsPropertiesList.Add(new TestCellPropertyEntity
                    {
                        TestCellId = kvp.Id,
                        TestCellTag = reusableTestCell.CellTag,
                        Electrode1Weight = reusableTestCell.Electrode1Weight,
                        Electrode2Weight = reusableTestCell.Electrode2Weight,
                        AcceptableTestCellTransitionsEnum = testCell.AcceptableTestCellTransitions,
                        TestCellStateEnum = testCell.TestCellStateEnum.GetValueOrDefault(),
                        HasPatButton = testCell.HasPatButton,
                        Capabilities = testCell.Capabilities
                    });

                    // Searched across every experiment and group except this one, whose rows may
                    // still hold the cell under an old Hash, so any match means it belongs elsewhere.
                    var model = _availableTestCellReader.Get().SingleOrDefault(item => item.ResponseId == kvp.Id
                        && !(item.AvailableInExperimentId == internalCommand.AggregateId
                             && item.AvailableInCellGroupId == internalCommand.CellGroupId));
                    // SingleOrDefault throws, rather than reporting an error, if the cell has more
                    // than one row outside this group.
                    if (model != null)
                    {
                        internalCommand.ValidationResult =
                            internalCommand.ValidationResult.Append(new ValidationResult
                            {
                                Severity = ValidationErrorEnumeration.Error,
                                ErrorCode = "ChangeCellGroupNumberOfCellsManager-16",
                                PropertyName = nameof(TestCell.CellTag),
                                ErrorMessage =
                                    $"TestCell {reusableTestCell.CellTag} is already used in {model.AvailableInExperimentName}, {model.AvailableInCellGroupName}"
                            });
                    }
                });
        }


        /// <summary>
        /// Does for new cells what HandleReusableTestCellsToAdd does for reusable ones, but
        /// compares by id only and records no electrode weights; a cell that is already placed
        /// yields error -17.
        /// </summary>
        private void HandleNewTestCellsToAdd(INewTestCells command,
            IEnumerable<AvailableTestCell> availableNewTestCells,
            ChangeCellGroupNumberOfCellsInternal internalCommand)
        {
            
            // Requested ids already among this group's empty-Hash rows are skipped, so only cells
            // joining the group are checked.
            command.NewTestCells.Except(availableNewTestCells.Select(item => item.ResponseId))
                .ForEachDo(newTestCellId =>
                {
                    internalCommand.NewTestCells.Add(newTestCellId);
                    var testCell = _testCellReader.Get().Single(item => item.ResponseId == newTestCellId);
                    if (!testCell.AcceptableTestCellTransitions
                            .HasFlag(AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup))
                    {
                        internalCommand.ValidationResult =
                            internalCommand.ValidationResult.Append(new ValidationResult
                            {
                                ErrorMessage =
                                    $"Invalid Transition {AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup}, acceptable transitions are: {testCell.AcceptableTestCellTransitions}, current state: {testCell.TestCellStateEnum}",
                                ErrorCode = "ChangeCellGroupNumberOfCellsManager-18",
                                Severity = ValidationErrorEnumeration.Error,
                                PropertyName = nameof(AcceptableTestCellTransitionsEnum)
                            });
                    }

                    internalCommand.TestCellsPropertiesList.Add(new TestCellPropertyEntity
                    {
                        TestCellId = newTestCellId,
                        TestCellTag = testCell.CellTag,
                        AcceptableTestCellTransitionsEnum = testCell.AcceptableTestCellTransitions,
                        TestCellStateEnum = testCell.TestCellStateEnum.GetValueOrDefault(),
                        HasPatButton = testCell.HasPatButton,
                        Capabilities = testCell.Capabilities
                    });
                    
                    // This search has no group filter, so a row for the cell anywhere, including a
                    // row with a Hash in this same group, yields error -17; more than one row
                    // makes SingleOrDefault throw.
                    var model = _availableTestCellReader.Get().SingleOrDefault(item => item.ResponseId == newTestCellId);
                    if (model != null)
                    {
                        internalCommand.ValidationResult =
                            internalCommand.ValidationResult.Append(new ValidationResult
                            {
                                Severity = ValidationErrorEnumeration.Error,
                                ErrorCode = "ChangeCellGroupNumberOfCellsManager-17",
                                PropertyName = nameof(TestCell.CellTag),
                                ErrorMessage =
                                    $"TestCell {testCell.CellTag} is already used in {model.AvailableInExperimentName}, {model.AvailableInCellGroupName}"
                            });
                    }
                });
        }
    }
}
