/*
 * Exposes stored script executions and their output files to an integration layer. Queries resolve
 * an execution through a shared reference lookup and pick the named output from those loaded for
 * it. Reads either return one page of lines with continuation flags, or stream every line into an
 * export writer chosen by the settings type. Imports create either a bare execution record or an
 * output record followed by its parsed lines. Deletion removes output data, then output records,
 * then the execution itself. Every repository call receives the transaction from the incoming
 * context, so each handler's steps share one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Export;
using SollaRix.Server.Domain.Integrations.Contract.Import;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration.Export;
using SollaRix.Server.Domain.Integrations.Integration.Import;
using SollaRix.Server.Domain.Integrations.Integration.Mapping;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Integrations.Integration
{
    /// <summary>
    /// One class serves three queries and three commands. The queries accept a four-part name or an
    /// id reference. The output-file import and delete commands accept only an id reference.
    /// </summary>
    public class ScriptExecutionIntegrationService :
        IScriptExecutionIntegrationService,
        ISingleQueryHandler<GetScriptExecutionIntegrationQuery, IntegrationScriptExecutionDto>,
        ISingleQueryHandler<GetScriptExecutionOutputLinesIntegrationQuery, IntegrationScriptExecutionOutputLinesDto>,
        ISingleQueryHandler<ExportScriptExecutionOutputLinesIntegrationQuery, FileQueryResult>,
        ICommandHandler<ImportScriptExecutionIntegrationCommand>,
        ICommandHandler<ImportScriptExecutionOutputFileIntegrationCommand>,
        ICommandHandler<DeleteScriptExecutionIntegrationCommand>
    {
        private readonly IScriptExecutionRepository _scriptExecutionRepository;
        private readonly IScriptExecutionOutputRepository _scriptExecutionOutputRepository;
        private readonly IExperimentRepository _experimentRepository;

        public ScriptExecutionIntegrationService(
            IScriptExecutionRepository scriptExecutionRepository,
            IScriptExecutionOutputRepository scriptExecutionOutputRepository,
            IExperimentRepository experimentRepository)
        {
            _scriptExecutionRepository = scriptExecutionRepository;
            _scriptExecutionOutputRepository = scriptExecutionOutputRepository;
            _experimentRepository = experimentRepository;
        }

        /// <summary>
        /// Returns Empty when the execution is missing or has no output whose Name exactly equals
        /// the requested file name; the first match wins. Otherwise it returns one page of lines
        /// plus the flags a caller needs to keep paging.
        /// </summary>
        public async Task<SingleResult<IntegrationScriptExecutionOutputLinesDto>> HandleAsync(
            QueryContext<GetScriptExecutionOutputLinesIntegrationQuery> context)
        {
            var request = context.Query;
            var transaction = context.Transaction;

            var scriptExecution = await LoadScriptExecutionByRefAsync(
                    request.Ref,
                    transaction)
                .ConfigureAwait(false);
            if (scriptExecution is null)
            {
                return SingleResult<IntegrationScriptExecutionOutputLinesDto>.Empty;
            }

            var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(
                    scriptExecution.Id,
                    transaction)
                .ConfigureAwait(false);

            var output = outputs.FirstOrDefault(o => o.Name == request.FileName);
            if (output is null)
            {
                return SingleResult<IntegrationScriptExecutionOutputLinesDto>.Empty;
            }

            var page = request.Page;
            // Clamps the start position so zero or negative values read from the first line; for
            // example, 0 or -5 both become 1.
            var fromLineNumber = Math.Max(1L, page.FromLineNumber);

            var lines = await _scriptExecutionOutputRepository.GetLinesOrderedByLineNumberAsync(
                    scriptExecution.Id,
                    request.FileName,
                    request.Fields,
                    fromLineNumber,
                    page.LimitLines,
                    null,
                    null,
                    transaction)
                .ConfigureAwait(false);

            // A canceled import is reported as broken and can never be reported as end of file,
            // even when a short page comes back.
            var isBrokenImport = output.ImportState == ScriptExecutionOutputImportState.Canceled;
            // A short page means end of file only once the import is Done. With a limit of 100 and
            // 40 lines returned, a Done output is at its end, while an output still importing may
            // gain more lines later.
            var isEndOfFile = !isBrokenImport
                              && output.ImportState == ScriptExecutionOutputImportState.Done
                              && lines.Length < page.LimitLines;

            var nextLineNumber = lines.Length > 0 ? lines[^1].LineNumber + 1L : fromLineNumber;
            // isEndOfFile needs a short page, so a full page always reports HasMore. If the file
            // ends exactly on a page boundary, the next call returns no lines and then reports end
            // of file. A short page during an import reports neither flag, which leaves the caller
            // to poll again.
            var hasMore = lines.Length == page.LimitLines && !isEndOfFile;

            return new IntegrationScriptExecutionOutputLinesDto
            {
                FileName = request.FileName,
                Lines = lines.Select(l => new IntegrationOutputLineDto
                    {
                        LineNumber = l.LineNumber,
                        Values = l.Values,
                        StoredAt = l.StoredAt
                    })
                    .ToArray(),
                NextLineNumber = nextLineNumber,
                HasMore = hasMore,
                IsEndOfFile = isEndOfFile,
                IsBrokenImport = isBrokenImport
            }.ToSingleResult();
        }

        /// <summary>
        /// Returns Empty for a missing execution or output. Otherwise it reads every line in
        /// fixed-size batches into a writer and returns the writer's stream under the requested
        /// file name.
        /// </summary>
        public async Task<SingleResult<FileQueryResult>> HandleAsync(
            QueryContext<ExportScriptExecutionOutputLinesIntegrationQuery> context)
        {
            var query = context.Query;
            var transaction = context.Transaction;

            var scriptExecution = await LoadScriptExecutionByRefAsync(
                    query.Ref,
                    transaction)
                .ConfigureAwait(false);
            if (scriptExecution is null)
            {
                return SingleResult<FileQueryResult>.Empty;
            }

            var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(
                    scriptExecution.Id,
                    transaction)
                .ConfigureAwait(false);
            var output = outputs.FirstOrDefault(o => o.Name == query.FileName);
            if (output is null)
            {
                return SingleResult<FileQueryResult>.Empty;
            }

            // A null or empty field list exports every field of the output, in its declared order.
            var fieldNames = query.Fields is { Length: > 0 }
                ? query.Fields
                : output.Fields.Select(f => f.Name).ToArray();
            // Units are looked up by field name and kept index-aligned with fieldNames; a name
            // with no matching field gets an empty unit instead of shifting the columns.
            var fieldUnits = fieldNames.Select(f => output.Fields.FirstOrDefault(x => x.Name == f)?.Unit ?? string.Empty)
                .ToArray();
            // Settings other than CSV throw NotSupportedException here, before any line is read.
            var exportWriter = CreateExportWriter(
                query.FileSettings,
                fieldNames,
                fieldUnits);

            long fromLineNumber = 1;
            // Line numbers start at 1, matching the 1-based numbering used when output lines are
            // imported.
            const long batchSize = 5000;

            while (true)
            {
                var lines = await _scriptExecutionOutputRepository.GetLinesOrderedByLineNumberAsync(
                        scriptExecution.Id,
                        query.FileName,
                        fieldNames,
                        fromLineNumber,
                        batchSize,
                        null,
                        null,
                        transaction)
                    .ConfigureAwait(false);

                // Stops when a batch is empty, which also covers an output with no lines at all.
                if (lines.Length == 0)
                {
                    break;
                }

                await exportWriter.WriteRowsAsync(lines.Select(l => l.Values))
                    .ConfigureAwait(false);

                fromLineNumber = lines[^1].LineNumber + 1;
                // A short batch means nothing remains, which saves one empty query. For example,
                // 12,300 lines are read as 5000, 5000 and 2300, and the third batch ends the loop.
                if (lines.Length < batchSize)
                {
                    break;
                }
            }

            // The stream is taken only after all rows are written, and the response uses the media
            // type the writer reports.
            var stream = await exportWriter.GetReadableStreamAsync()
                .ConfigureAwait(false);
            return new FileQueryResult(stream, query.FileName, exportWriter.MediaType).ToSingleResult();
        }

        /// <summary>
        /// Builds a new execution from the imported data. Every reference id (experiment, group,
        /// channel, test cell, script) is newly generated rather than looked up, so only the names
        /// supplied in the data describe its context.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(
            CommandContext<ImportScriptExecutionIntegrationCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;
            var data = request.Execution;

            // An unmapped state throws before anything is created.
            var state = ToModelState(data.State);
            var scriptExecution = new ScriptExecution(
                state,
                new ScriptExecutionExperimentReference(
                    Guid.NewGuid(),
                    data.ExperimentName,
                    Guid.NewGuid(),
                    data.GroupName),
                new ScriptExecutionChannelReference(
                    Domain.Common.Contract.Controllers.TesterType.Other,
                    Guid.NewGuid(),
                    string.Empty,
                    Guid.NewGuid(),
                    string.Empty,
                    string.Empty,
                    string.Empty),
                new ScriptExecutionTestCellReference(
                    Guid.NewGuid(),
                    data.TestCellTag,
                    Domain.Common.Contract.TestCells.TestCellPatCellType.Other),
                new ScriptExecutionScriptReference(
                    Domain.Common.Contract.Scripts.ScriptType.DataExportScript,
                    Guid.NewGuid(),
                    data.ScriptName),
                TemperatureController: null!,
                Position: 0)
            {
                // The execution gets a new id, and CreatedOn falls back to the current UTC time
                // when the data omits it.
                Id = Guid.NewGuid(),
                Attempt = data.Attempt,
                CreatedOn = data.CreatedOn ?? DateTimeOffset.UtcNow,
                StartedExecutionServerInfoOn = data.StartedExecutionServerInfoOn,
                FinishedExecutionServerInfoOn = data.FinishedExecutionServerInfoOn,
                DataCollectedOn = data.DataCollectedOn,
                RelativeExportPath = data.RelativeExportPath
            };

            await _scriptExecutionRepository.CreateAsync(scriptExecution, transaction)
                .ConfigureAwait(false);

            // The returned id is what later output-file import and delete commands must pass as an
            // IdRef.
            return EntityCommandResult.Ok(scriptExecution.Id);
        }

        public async Task<ICommandResult> HandleAsync(
            CommandContext<ImportScriptExecutionOutputFileIntegrationCommand> context)
        {
            var command = context.Command;
            var transaction = context.Transaction;
            // Only an IdRef is accepted here; any other reference type throws instead of being
            // resolved by names.
            var scriptExecution = command.Ref switch
            {
                IdRef idRef => await _scriptExecutionRepository.LoadAsync(idRef.Value, transaction)
                    .ConfigureAwait(false),
                _ => throw new NotSupportedException(
                    $"Unsupported reference type: {command.Ref.GetType().Name} for ImportScriptExecutionOutputFileIntegrationCommand")
            };

            if (scriptExecution is null)
            {
                // A missing execution is reported as a failure, unlike the delete handler, which
                // treats it as success.
                return CommandResult.CustomFail($"Script execution '{command.Ref}' not found.");
            }

            // Parsing is chosen by the settings type. Units are read as units[i] for each field
            // name, so both arrays must have the same length and order.
            var (fieldNames, units, rows) = ParseFile(command.Content, command.FileSettings);

            // The output record is marked Done as soon as it is created, so the paging query
            // treats a short page as end of file for imported files.
            var output = new ScriptExecutionOutput(
                scriptExecution.Id,
                command.FileName,
                fieldNames.Select(
                        (name, i) => new OutputField(
                            name,
                            units[i],
                            string.Empty))
                    .ToArray())
            {
                Id = Guid.NewGuid(),
                ImportState = ScriptExecutionOutputImportState.Done
            };

            // The output record is stored before its lines, in the same transaction.
            await _scriptExecutionOutputRepository.CreateAsync(output, transaction)
                .ConfigureAwait(false);

            // Rows become lines numbered from 1 in row order. Each line maps every header field to
            // the value at the same column index. A row shorter than the header gets null for the
            // missing columns and extra values are dropped: header A,B,C with row [1,2] gives
            // {A:1, B:2, C:null}. Repeated field names make ToDictionary throw.
            var lineModels = rows.Select(
                    (row, index) => new ScriptExecutionOutputLine
                    {
                        ScriptExecutionId = scriptExecution.Id,
                        FileName = command.FileName,
                        LineNumber = index + 1,
                        Values = fieldNames.Select(
                                (name, i) => (name, i < row.Length ? row[i] : (string?)null))
                            .ToDictionary(x => x.name, x => x.Item2!),
                        StoredAt = DateTimeOffset.UtcNow
                    })
                .ToList();

            // All lines are written in a single repository call.
            await _scriptExecutionOutputRepository.CreateLinesAsync(lineModels, transaction)
                .ConfigureAwait(false);

            return new CommandResult();
        }

        /// <summary>
        /// Deleting an execution that cannot be found returns success, so repeating a delete does
        /// not fail.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(
            CommandContext<DeleteScriptExecutionIntegrationCommand> context)
        {
            var transaction = context.Transaction;
            var scriptExecution = context.Command.Ref switch
            {
                IdRef idRef => await _scriptExecutionRepository.LoadAsync(idRef.Value, transaction)
                    .ConfigureAwait(false),
                _ => throw new NotSupportedException(
                    $"Unsupported reference type: {context.Command.Ref.GetType().Name} for DeleteScriptExecutionIntegrationCommand")
            };

            if (scriptExecution is null)
            {
                return new CommandResult();
            }

            // Clears the output data keyed by the execution id first; the output records
            // themselves are then loaded and deleted one by one.
            await _scriptExecutionOutputRepository.DeleteByExecutionIdAsync(
                    scriptExecution.Id,
                    transaction)
                .ConfigureAwait(false);

            var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(
                    scriptExecution.Id,
                    transaction)
                .ConfigureAwait(false);
            foreach (var output in outputs)
            {
                await _scriptExecutionOutputRepository.DeleteAsync(output.Id, transaction)
                    .ConfigureAwait(false);
            }

            // The execution is deleted only after all of its outputs.
            await _scriptExecutionRepository.DeleteAsync(scriptExecution.Id, transaction)
                .ConfigureAwait(false);

            return new CommandResult();
        }

        /// <summary>
        /// Maps each integration state to the model state of the same name; any other value throws
        /// NotSupportedException.
        /// </summary>
        private static ScriptExecutionState ToModelState(
            IntegrationScriptExecutionState state)
        {
            return state switch
            {
                IntegrationScriptExecutionState.Waiting => ScriptExecutionState.Waiting,
                IntegrationScriptExecutionState.WaitingForLogin => ScriptExecutionState.WaitingForLogin,
                IntegrationScriptExecutionState.Running => ScriptExecutionState.Running,
                IntegrationScriptExecutionState.WaitingForStop => ScriptExecutionState.WaitingForStop,
                IntegrationScriptExecutionState.FinishedWithError => ScriptExecutionState.FinishedWithError,
                IntegrationScriptExecutionState.FinishedSuccessfully => ScriptExecutionState.FinishedSuccessfully,
                IntegrationScriptExecutionState.Stopped => ScriptExecutionState.Stopped,
                _ => throw new NotSupportedException($"Unsupported state: {state}")
            };
        }

        /// <summary>
        /// Only CSV export settings are supported; any other settings type throws, naming that
        /// type.
        /// </summary>
        private static Export.IExportWriter CreateExportWriter(
            IExportFileSettings settings,
            string[] fieldNames,
            string[] units)
        {
            return settings switch
            {
                CsvExportFileSettings csvSettings => new CsvExportWriter(
                    csvSettings,
                    fieldNames,
                    units),
                _ => throw new NotSupportedException(
                    $"Unsupported export file settings type: {settings.GetType().Name}")
            };
        }

        /// <summary>
        /// Returns index-aligned field names and units plus the data rows. Only CSV settings are
        /// accepted; other types throw.
        /// </summary>
        private static (string[] fieldNames, string[] units, List<string[]> rows) ParseFile(
            string content,
            IImportFileSettings settings)
        {
            return settings switch
            {
                CsvImportFileSettings csvSettings => IntegrationCsvReader.Parse(content, csvSettings),
                _ => throw new NotSupportedException(
                    $"Unsupported import file settings type: {settings.GetType().Name}")
            };
        }

        /// <summary>
        /// Returns Empty for a missing execution; otherwise it builds the DTO from the execution
        /// together with all of its outputs.
        /// </summary>
        public async Task<SingleResult<IntegrationScriptExecutionDto>> HandleAsync(
            QueryContext<GetScriptExecutionIntegrationQuery> context)
        {
            var request = context.Query;
            var transaction = context.Transaction;
            var scriptExecution = await LoadScriptExecutionByRefAsync(request.Ref, transaction)
                .ConfigureAwait(false);
            if (scriptExecution is null)
            {
                return SingleResult<IntegrationScriptExecutionDto>.Empty;
            }

            var outputs = await _scriptExecutionOutputRepository.LoadAllByScriptExecutionAsync(
                    scriptExecution.Id,
                    transaction)
                .ConfigureAwait(false);
            return scriptExecution.ToIntegrationDto(outputs)
                .ToSingleResult();
        }

        /// <summary>
        /// An IdRef loads by id. A NameRef searches only the first 100 results of a name lookup and
        /// returns the first exact name match. A NewRef yields null and any other type throws.
        /// </summary>
        private async Task<Experiments.Definition.Models.Experiment?> LoadExperimentByRefAsync(
            Ref experimentRef,
            SharedTransaction transaction)
        {
            return experimentRef switch
            {
                IdRef idRef => await _experimentRepository.LoadAsync(idRef.Value, transaction)
                    .ConfigureAwait(false),
                NameRef nameRef => (await _experimentRepository.LoadAllPagedAsync(
                            nameRef.Value,
                            0,
                            100,
                            transaction)
                        .ConfigureAwait(false))
                    .FirstOrDefault(e => e.Name == nameRef.Value),
                NewRef => null,
                _ => throw new NotSupportedException($"Unsupported reference type: {experimentRef.GetType().Name}")
            };
        }

        /// <summary>
        /// A ComplexNameRef must hold exactly four values in the order experiment, group, script,
        /// test cell; any other length throws ArgumentException. An IdRef loads by id, and other
        /// reference types throw NotSupportedException. The result is null when nothing matches.
        /// </summary>
        private async Task<ScriptExecution?> LoadScriptExecutionByRefAsync(
            Ref scriptExecutionRef,
            SharedTransaction transaction)
        {
            return scriptExecutionRef switch
            {
                ComplexNameRef { Value: [var experimentName, var groupName, var scriptName, var testCellName] } =>
                    await _scriptExecutionRepository.LoadByNamesAsync(
                            experimentName,
                            groupName,
                            scriptName,
                            testCellName,
                            transaction)
                        .ConfigureAwait(false),
                ComplexNameRef => throw new ArgumentException(
                    "ComplexNameRef for script execution must contain exactly 4 elements: [ExperimentName, GroupName, ScriptName, TestCellName]"),
                IdRef idRef => await _scriptExecutionRepository.LoadAsync(idRef.Value, transaction)
                    .ConfigureAwait(false),
                _ => throw new NotSupportedException(
                    $"Unsupported reference type: {scriptExecutionRef.GetType().Name} for LoadScriptExecutionByRefAsync")
            };
        }
    }
}
