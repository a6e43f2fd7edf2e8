/*
 * Handles a CreateTestCellInExperiment request in three stages: validation against the test cell
 * read model, then name lookups in the experiment and cell group read models, then delegation to
 * the CreateTestCellInExperimentInternal handler. A validation error returns early, so no lookup
 * runs and nothing is delegated. Otherwise the resolved names travel in the internal command
 * alongside the caller's fields. The delegated handler's result is returned unchanged. The test
 * cell reader serves only the validator, and the other two readers serve only the name lookups.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators;
using Microsoft.Extensions.Logging;
using FluentValidation;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;




namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments
{
   
    /// <summary>
    /// Each dependency comes in through the constructor and is held read-only, so an instance keeps
    /// no state between calls.
    /// </summary>
    public class CreateTestCellInExperimentManager: IHandleCommand<CreateTestCellInExperiment>
    {
        /// <summary>
        /// HandleAsync never queries this reader itself; it only passes it to the validator.
        /// </summary>
        private readonly IReadModelReader<TestCell> _testCellReader;
        /// <summary>
        /// Queried once per successful validation to turn ExperimentId into the experiment's name.
        /// </summary>
        private readonly IReadModelReader<Experiment> _experimentReader;
        /// <summary>
        /// Queried once per successful validation to turn CellGroupId into the cell group's name.
        /// </summary>
        private readonly IReadModelReader<CellGroup> _cellGroupReader;
        /// <summary>
        /// Receives the enriched internal command. On the success path, its result is the result of
        /// this handler.
        /// </summary>
        private readonly IHandleCommand<CreateTestCellInExperimentInternal> _createTestCellInExperimentHandler;

        public CreateTestCellInExperimentManager(
            IReadModelReader<TestCell> testCellReader,
            IReadModelReader<Experiment> experimentReader,
            IReadModelReader<CellGroup> cellGroupReader,

            IHandleCommand<CreateTestCellInExperimentInternal> createTestCellInExperimentHandler
            )
        {
            _testCellReader = testCellReader;
            _experimentReader = experimentReader;
            _cellGroupReader = cellGroupReader;
            _createTestCellInExperimentHandler = createTestCellInExperimentHandler;
        }

        /// <summary>
        /// Validates on its own with a validator that reads test cells, then resolves the
        /// experiment and cell group names and forwards them in an internal command.
        /// </summary>
        public async Task<CommandResult> HandleAsync(CreateTestCellInExperiment command)
        {
            // Stays empty on the success path; it is filled only when validation reports an error.
            var errors = new List<ValidationResult>();

            // Built per call because it needs the test cell reader.
            var validator = new CreateTestCellInExperimentValidator(_testCellReader);

            var validationResult = await validator.ValidateAsync(command).ConfigureAwait(false);
            // Only Error severity stops the request. If every entry is a warning or informational,
            // processing continues to the lookups, and those entries are not passed on anywhere.
            if (validationResult.Errors.Any(item => item.Severity == Severity.Error))
            {
                // Once any error is present, every entry is converted, warnings included, because
                // this call does not filter by severity.
                errors.AddRange(validationResult.Errors
                    .Select(item => item.ToValidationResult()));

                // The failure result echoes the caller's VersionNumber, and the initializer does
                // not set AggregateId.
                return new CommandResult()
                {
                    IsSuccessful = false,
                    ValidationResults = errors,
                    VersionNumber = command.VersionNumber
                };
            }

            // Single throws if the experiment or cell group read model is missing or duplicated,
            // so a stale read model surfaces as an exception rather than a failed result.
            var response = _experimentReader.Get()
                .Single(item => item.ResponseId == command.ExperimentId);
            // Only the name is kept from the experiment response.
            var experimentName = response.Name;

            var cellGroupResponse = _cellGroupReader.Get()
                .Single(item => item.ResponseId == command.CellGroupId);
            // Only the name is kept from the cell group response, and it becomes CellGroupName in
            // the internal command.
            var cellGroup = cellGroupResponse.Name;


            // AggregateId and CorrelationId come from the caller and the two names come from the
            // read models. VersionNumber is fixed at -1 with IgnoreConcurrency set, so the
            // caller's VersionNumber is not passed on.
            var createTestCellInExperimentCommand = new CreateTestCellInExperimentInternal()
            {
                AggregateId = command.AggregateId,
                ExperimentId = command.ExperimentId,
                CellGroupId = command.CellGroupId,
                ExperimentCellId = command.ExperimentCellId,
                CellGroupName = cellGroup,
                ExperimentName = experimentName,
                CellTag = command.CellTag,



                EepromContent = command.EepromContent,
                Electrode1Weight = command.Electrode1Weight,
                Electrode2Weight = command.Electrode2Weight,

                VersionNumber = -1,
                IgnoreConcurrency = true,
                CorrelationId = command.CorrelationId
            };

            // Whatever the internal handler returns, success or failure, is handed back as is. The
            // version in it is therefore the one that handler reports, not the caller's.
            return await _createTestCellInExperimentHandler.HandleAsync(createTestCellInExperimentCommand).ConfigureAwait(false);

        }

        /// <summary>
        /// Builds a single failure result reported against the Hash property.
        /// </summary>
        private Task<CommandResult> GetErrorResultAsync(ICommand command, string errorCode, string errorMessage)
        {
            var result = new CommandResult()
            {
                AggregateId = command.AggregateId,
                VersionNumber = command.VersionNumber,
                IsSuccessful = false,
                ValidationResults = new List<ValidationResult>()
                {
                    new ()
                    {
                        ErrorCode = errorCode,
                        Severity = ValidationErrorEnumeration.Error,
                        ErrorMessage = errorMessage,
                        PropertyName = "Hash"

                    }
                }
            };

            return new Task<CommandResult>(() => result);
        }
    }

}
