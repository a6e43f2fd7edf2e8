/*
 * Handles CreateCellGroup by building a CreateCellGroupInternal command and passing it to the
 * internal handler only when no validation entry has been collected. HandleAsync stops early if
 * the incoming command already holds Error-severity results, then copies the fields across.
 * HandleNewTestCells runs first and adds one property entry per new cell. If reusable cells exist,
 * HandleReusableTestCells does the same for them, takes the materials from the first reusable cell
 * and dispatches itself. Otherwise the materials come from the single composition template. Every
 * step appends to the same ValidationResult and TestCellsPropertiesList on the internal command,
 * so an error from any step blocks the final dispatch.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CompositionTemplates;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using static SollaRix.Server.Contract.Extentions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups
{
    public class CreateCellGroupManager : IHandleCommand<CreateCellGroup>
    {
        private readonly ILogger<CreateCellGroupManager> _logger;

        /// <summary>
        /// Receives the fully built internal command. Each HandleAsync call invokes it at most
        /// once, from either the reusable-cell path or the template path.
        /// </summary>
        private readonly IHandleCommand<CreateCellGroupInternal> _createCellGroupHandler;

        /// <summary>
        /// Read model for reusable cells. It supplies cell tags, electrode weights and the per-cell
        /// materials used by AddMaterialsToInternalCommand.
        /// </summary>
        private readonly IReadModelReader<ReusableTestCell> _reusableTestCellReader;

        /// <summary>
        /// Read model queried for every cell, new or reusable. It supplies allowed transitions,
        /// state, PAT button flag and capabilities.
        /// </summary>
        private readonly IReadModelReader<TestCell> _testCellReader;

        /// <summary>
        /// A matching entry here for a cell id is reported as the cell already being used in
        /// another experiment and cell group.
        /// </summary>
        private readonly IReadModelReader<AvailableTestCell> _availableTestCellReader;

        /// <summary>
        /// Used only when the command has no reusable cells, and it must hold exactly one template.
        /// </summary>
        private readonly IReadModelReader<CompositionTemplate> _compositionTemplateReader;

        public CreateCellGroupManager(
            ILogger<CreateCellGroupManager> logger,
            IHandleCommand<CreateCellGroupInternal> createCellGroupHandler,
            IReadModelReader<ReusableTestCell> reusableTestCellReader,
            IReadModelReader<TestCell> testCellReader,
            IReadModelReader<AvailableTestCell> availableTestCellReader,
            IReadModelReader<CompositionTemplate> compositionTemplateReader)
        {
            _logger = logger;
            _createCellGroupHandler = createCellGroupHandler;
            _reusableTestCellReader = reusableTestCellReader;
            _testCellReader = testCellReader;
            _availableTestCellReader = availableTestCellReader;
            _compositionTemplateReader = compositionTemplateReader;
        }

        /// <summary>
        /// Only Error-severity entries on the incoming command stop processing here. Later checks
        /// on the internal command reject on entries of any severity.
        /// </summary>
        public Task<CommandResult> HandleAsync(CreateCellGroup command)
        {
            if (command.ValidationResult.Any(item =>
                     item.Severity == ValidationErrorEnumeration.Error))
            {
                return Task.FromResult(command.ToUnsuccessfulCommandResult(_logger));
            }

            var internalCommand = command.ToCommand<CreateCellGroupInternal>(this);

            internalCommand.AggregateId = command.AggregateId;
            internalCommand.CellGroupId = command.CellGroupId;
            internalCommand.ControlTemperature = command.ControlTemperature;
            internalCommand.CorrelationId = command.CorrelationId;
            internalCommand.Description = command.Description;
            internalCommand.IgnoreConcurrency = command.IgnoreConcurrency;
            internalCommand.IsValidated = command.IsValidated;
            internalCommand.Name = command.Name;
            internalCommand.NominalTemperature = command.NominalTemperature;
            // The count is the sum of both lists. For example, 2 reusable cells plus 3 new cells
            // gives NumberOfCells = 5.
            internalCommand.NumberOfCells = command.ReusableTestCells.Count + command.NewTestCells.Count;
            internalCommand.VersionNumber = command.VersionNumber;
            internalCommand.ReusableTestCells = command.ReusableTestCells;
            internalCommand.NewTestCells = command.NewTestCells;

            // New cells are processed before reusable ones, so their errors are already in
            // ValidationResult when the reusable path decides whether to dispatch.
            HandleNewTestCells(command, internalCommand);

            // A true result means the reusable path has already produced the final task, either a
            // failure result or the handler's result. The template below is then never read.
            if (HandleReusableTestCells(command, internalCommand, out var handleAsync))
            {
                return handleAsync;
            }

            // LINQ Single throws InvalidOperationException if the template read model has zero
            // entries or more than one.
            var compositionTemplate = _compositionTemplateReader.Get().Single();

            internalCommand.Electrode1 = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.Electrode1.MaterialId,
                Name = compositionTemplate.Electrode1.Name
            };
            internalCommand.Electrode2 = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.Electrode2.MaterialId,
                Name = compositionTemplate.Electrode2.Name
            };
            internalCommand.Electrolyte = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.Electrolyte.MaterialId,
                Name = compositionTemplate.Electrolyte.Name
            };
            internalCommand.ElectrolyteVolume = compositionTemplate.ElectrolyteVolume;
            internalCommand.LowerPlunger = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.LowerPlunger.MaterialId,
                Name = compositionTemplate.LowerPlunger.Name
            };
            internalCommand.SealingRing = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.SealingRing.MaterialId,
                Name = compositionTemplate.SealingRing.Name
            };
            // InsulationSleeve is filled from the template's Seperator entry. The reusable-cell
            // path instead uses the cell's InsulationSleeveMaterial.
            internalCommand.InsulationSleeve = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.Seperator.MaterialId,
                Name = compositionTemplate.Seperator.Name
            };
            internalCommand.UpperPlunger = new CellsCompositionItem()
            {
                MaterialId = compositionTemplate.UpperPlunger.MaterialId,
                Name = compositionTemplate.UpperPlunger.Name
            };

            // Any entry blocks dispatch here, including warnings added by HandleNewTestCells or
            // copied onto the internal command.
            if (!internalCommand.ValidationResult.Any())
            {
                return _createCellGroupHandler.HandleAsync(internalCommand);
            }

            return Task.FromResult(internalCommand.ToUnsuccessfulCommandResult(_logger));
        }

        /// <summary>
        /// Returns false with a null task when there are no reusable cells. Otherwise it builds the
        /// whole rest of the command, sets the out task, and returns true.
        /// </summary>
        private bool HandleReusableTestCells(
            IReusableTestCells command,
            CreateCellGroupInternal internalCommand,
            out Task<CommandResult> handleAsync)
        {
            if (command.ReusableTestCells.Any())
            {
                foreach (var testCellHash in command.ReusableTestCells)
                {
                    // Single throws if the id is missing from the read model or appears there more
                    // than once. The same holds for the TestCell lookup below.
                    var availableTestCell = _reusableTestCellReader.Get()
                        .Single(item => item.ResponseId == testCellHash.Id);

                    var testCell = _testCellReader.Get().Single(item => item.ResponseId == testCellHash.Id);

                    // A forbidden transition appends an error but does not skip the cell. The loop
                    // still adds its property entry, so every problem across all cells is reported
                    // in one result.
                    if (!testCell.AcceptableTestCellTransitions
                            .HasFlag(AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup))
                    {
                        internalCommand.ValidationResult = internalCommand.ValidationResult.Append(
                            new ValidationResult
                            {
                                ErrorMessage = $"Invalid Transition {AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup}, acceptable transitions are: {testCell.AcceptableTestCellTransitions}, current state: {testCell.TestCellStateEnum}",
                                ErrorCode = $"{nameof(CreateCellGroupManager)}-18",
                                Severity = ValidationErrorEnumeration.Error,
                                PropertyName = nameof(ITestCellPropertyEntity
                                    .AcceptableTestCellTransitionsEnum)
                            });
                    }

                    internalCommand.TestCellsPropertiesList.Add(new TestCellPropertyEntity()
                        {
                            TestCellId = testCellHash.Id,
                            TestCellTag = availableTestCell.CellTag,
                            Electrode1Weight = availableTestCell.Electrode1Weight,
                            Electrode2Weight = availableTestCell.Electrode2Weight,
                            AcceptableTestCellTransitionsEnum = testCell.AcceptableTestCellTransitions,
                            TestCellStateEnum = testCell.TestCellStateEnum ?? 0,
                            HasPatButton = testCell.HasPatButton,
                            Capabilities = testCell.Capabilities
                        }
                    );

                    // SingleOrDefault returns null when the cell is not in use elsewhere, but
                    // still throws if the id appears more than once. This check uses error code
                    // -16, while the same check for new cells uses -17.
                    var availableInOtherExperiment = _availableTestCellReader.Get().SingleOrDefault(item => item.ResponseId == testCellHash.Id);
                    if (availableInOtherExperiment != null)
                    {
                        internalCommand.ValidationResult = internalCommand.ValidationResult.Append(
                            new ValidationResult
                            {
                                Severity = ValidationErrorEnumeration.Error,
                                ErrorCode = $"{nameof(CreateCellGroupManager)}-16",
                                PropertyName = nameof(availableTestCell.CellTag),
                                ErrorMessage =
                                    $"TestCell {availableTestCell.CellTag} is already used in {availableInOtherExperiment.AvailableInExperimentName}, {availableInOtherExperiment.AvailableInCellGroupName}"
                            });
                    }
                }
                // Materials are taken from the first reusable cell only, and this runs even when
                // errors were collected above.
                AddMaterialsToInternalCommand(command, internalCommand);

                // The composition is complete at this point, so this path dispatches on its own.
                // It fails instead if any entry exists from either the new-cell or the
                // reusable-cell step.
                handleAsync = internalCommand.ValidationResult.Any()
                    ? Task.FromResult(internalCommand.ToUnsuccessfulCommandResult(_logger))
                    : _createCellGroupHandler.HandleAsync(internalCommand);
                return true;
            }

            handleAsync = null;
            return false;
        }

        private void AddMaterialsToInternalCommand(IReusableTestCells command, ICellsCompositionInternal internalCommand)
        {
            // First() cannot fail here, because the caller only reaches this method after checking
            // ReusableTestCells.Any(). Single throws as in the loop if the id is absent or
            // duplicated.
            var availableTestCell = _reusableTestCellReader.Get()
                .Single(item => item.ResponseId == command.ReusableTestCells.First().Id);

            // The ! operators only silence nullability warnings. A null material on the read model
            // entry would throw NullReferenceException at this point.
            internalCommand.Electrode1 = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.Electrode1Material!.MaterialId,
                Name = availableTestCell.Electrode1Material!.Name
            };
            internalCommand.Electrode2 = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.Electrode2Material!.MaterialId,
                Name = availableTestCell.Electrode2Material!.Name
            };
            internalCommand.Electrolyte = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.ElectrolyteMaterial!.MaterialId,
                Name = availableTestCell.ElectrolyteMaterial!.Name
            };
            internalCommand.ElectrolyteVolume = availableTestCell.ElectrolyteVolume;
                            internalCommand.UpperPlunger = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.UpperPlungerMaterial!.MaterialId,
                Name = availableTestCell.UpperPlungerMaterial!.Name
            };
            internalCommand.LowerPlunger = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.LowerPlungerMaterial!.MaterialId,
                Name = availableTestCell.LowerPlungerMaterial!.Name
            };
            internalCommand.SealingRing = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.SealingRingMaterial!.MaterialId,
                Name = availableTestCell.SealingRingMaterial!.Name
            };
            internalCommand.InsulationSleeve = new CellsCompositionItem()
            {
                MaterialId = availableTestCell.InsulationSleeveMaterial!.MaterialId,
                Name = availableTestCell.InsulationSleeveMaterial!.Name
            };
        }

        /// <summary>
        /// Works through the INewTestCells and ITestCellsPropertiesList views of the commands.
        /// NewTestCells holds bare ids, compared directly with ResponseId.
        /// </summary>
        private void HandleNewTestCells(INewTestCells command, ITestCellsPropertiesList internalCommand)
        {
            foreach (var newTestCellId in command.NewTestCells)
            {
                // Single throws if the new cell id is absent from the TestCell read model or
                // appears there more than once.
                var testCell = _testCellReader.Get().Single(item => item.ResponseId == newTestCellId);

                if (!testCell.AcceptableTestCellTransitions
                        .HasFlag(AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup))
                {
                    internalCommand.ValidationResult = internalCommand.ValidationResult.Append(
                        new ValidationResult
                        {
                            ErrorMessage = $"Invalid Transition {AcceptableTestCellTransitionsEnum.AddTestCellToCellGroup}, acceptable transitions are: {testCell.AcceptableTestCellTransitions}, current state: {testCell.TestCellStateEnum}",
                            ErrorCode = $"{nameof(CreateCellGroupManager)}-18",
                            Severity = ValidationErrorEnumeration.Error,
                            PropertyName = nameof(ITestCellPropertyEntity.AcceptableTestCellTransitionsEnum)
                        }
                    );
                }

                // New cells get no electrode weights, unlike reusable cells. Their tag comes from
                // the TestCell read model rather than the reusable-cell model.
                internalCommand.TestCellsPropertiesList.Add(new TestCellPropertyEntity
                    {
                        TestCellId = newTestCellId,
                        TestCellTag = testCell.CellTag,
                        AcceptableTestCellTransitionsEnum = testCell.AcceptableTestCellTransitions,
                        TestCellStateEnum = testCell.TestCellStateEnum ?? 0,
                        HasPatButton = testCell.HasPatButton,
                        Capabilities = testCell.Capabilities
                    }
                );

                var availableInOtherExperiment =
                    _availableTestCellReader.Get().SingleOrDefault(item =>
                        item.ResponseId == newTestCellId);
                // The cell is still listed in TestCellsPropertiesList. Only the error added here
                // stops the command from being dispatched.
                if (availableInOtherExperiment != null)
                {
                    internalCommand.ValidationResult = internalCommand.ValidationResult.Append(
                        new ValidationResult
                        {
                            Severity = ValidationErrorEnumeration.Error,
                            ErrorCode = $"{nameof(CreateCellGroupManager)}-17",
                            PropertyName = nameof(testCell.CellTag),
                            ErrorMessage =
                                $"TestCell {testCell.CellTag} is already used in {availableInOtherExperiment.AvailableInExperimentName}, {availableInOtherExperiment.AvailableInCellGroupName}"
                        });
                }
            }
        }
    }
}
