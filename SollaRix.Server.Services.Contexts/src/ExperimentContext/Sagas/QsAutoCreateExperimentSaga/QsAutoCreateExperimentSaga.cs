/*
 * Sets up a quality-assurance experiment automatically whenever a test cell with a QS dummy
 * capability is inserted, and keeps a QsAutoCreateExperiments read model in step with later
 * experiment and cell events. Every handler does nothing unless the QS setting is enabled. On
 * insertion it builds a numbered name, stores a read-model record, sends CreateExperiment, then
 * sends CreateCellGroup with the same correlation id, and finally uploads the stored QS scripts in
 * order. Each of these three steps runs only if the one before it succeeded. The read-model
 * records mark cells as occupied, so the stop, rename and delete events update or remove them.
 */
using static SollaRix.Server.Contract.Extentions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Import;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Capabilities;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.QsAutoCreateExperimentSaga;

public class QsAutoCreateExperimentSaga : SagaBase
{
    private readonly IHandleCommand<CreateExperiment> _createExperimentHandler;
    private readonly IHandleCommand<CreateCellGroup> _createExperimentCellGroup;
    /// <summary>
    /// Reader and writer of the same read model, whose records link an auto-created experiment id
    /// (ResponseId) and its name to the test cell it was made for.
    /// </summary>
    private readonly IReadModelReader<QsAutoCreateExperiments> _experimentReader;
    private readonly IReadModelWriter<QsAutoCreateExperiments> _experimentWriter;
    private readonly IHandleSingleQuery<GetNoSingleQuery, ExperimentName> _getExperimentName;
    private readonly IQsCustomScriptReader _scriptReader;
    private readonly IHandleCommand<UploadCustomScriptToExperiment> _uploadScriptToExperimentHandler;
    private readonly QualityAssuranceSetting _qsSetting;

    public QsAutoCreateExperimentSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<QsAutoCreateExperimentSaga> logger,
        IMediator mediator,
        SagaSettings settings,
        QualityAssuranceSetting qsSetting,
        IAggregatePositionRepository<QsAutoCreateExperiments> position,
        IReadModelReader<QsAutoCreateExperiments> experimentReader,
        IReadModelWriter<QsAutoCreateExperiments> experimentWriter,
        IHandleSingleQuery<GetNoSingleQuery, ExperimentName> getExperimentName,
        IHandleCommand<CreateExperiment> createExperimentHandler,
        IHandleCommand<CreateCellGroup> createExperimentCellGroup,
        IHandleCommand<UploadCustomScriptToExperiment> uploadScriptToExperimentHandler,
        IQsCustomScriptReader scriptReader)
        : base(subscription, logger, mediator, settings)
    {
        _qsSetting = qsSetting;
        _experimentReader = experimentReader;
        _experimentWriter = experimentWriter;
        _getExperimentName = getExperimentName;
        _createExperimentHandler = createExperimentHandler;
        _createExperimentCellGroup = createExperimentCellGroup;
        _uploadScriptToExperimentHandler = uploadScriptToExperimentHandler;
        _scriptReader = scriptReader;
        // Passes the position store and the three aggregate types whose events this saga follows
        // to the base registration; each event type is then bound to the HandleAsync overload that
        // takes it.
        Register(position,
            new ProjectionSettings(new List<Type>
                {typeof(ExperimentDefinitionAggregate), typeof(ChannelAggregate), typeof(TestCellAggregate)}, 
                GetType()));
        subscription.RegisterEventHandler<TestCellInserted>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(HandleAsync);
        subscription.RegisterEventHandler<TestCellExperimentStopped>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);
    }

    /// <summary>
    /// Experiments not recorded by this saga find no record, so their deletion is ignored here.
    /// </summary>
    private async Task HandleAsync(ExperimentDeleted @event)
    {
        if (!_qsSetting.Enabled)
        {
            return;
        }

        var read = _experimentReader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.AggregateId);
        if (read != null)
        {
            await _experimentWriter.DeleteAsync(read).ConfigureAwait(false);
        }
    }

    private async Task HandleAsync(TestCellExperimentStopped @event)
    {
        if (!_qsSetting.Enabled)
        {
            return;
        }

        var read = _experimentReader.Get()
            .SingleOrDefault(item => item.TestCellId == @event.AggregateId);
        if (read != null)
        {
            // Guid.Empty frees the cell, so the occupancy check in the TestCellInserted handler no
            // longer matches this record; the record itself stays, so its name still counts when
            // later names are numbered.
            read.TestCellId = Guid.Empty;
            await _experimentWriter.UpsertAsync(read).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Keeps the stored name and version current, so the prefix count used for numbering new names
    /// sees the experiment under its new name.
    /// </summary>
    private Task HandleAsync(ExperimentRenamed @event)
    {
        if (!_qsSetting.Enabled)
        {
            return Task.CompletedTask;
        }

        var read = _experimentReader.Get()
            .SingleOrDefault(item => item.ResponseId == @event.AggregateId);

        // An experiment this saga did not record has nothing to update.
        if (read == null)
        {
            return Task.CompletedTask;
        }

        read.ExperimentName = @event.Name;
        read.VersionNumber = @event.VersionNumber;
        return _experimentWriter.UpsertAsync(read);
    }

    private async Task HandleAsync(TestCellInserted @event)
    {
        if (!_qsSetting.Enabled)
        {
            return;
        }

        // SingleOrDefault throws if more than one record holds this cell id; records freed by a
        // stop event hold Guid.Empty and do not match.
        var existing = _experimentReader.Get()
            .SingleOrDefault(item => item.TestCellId == @event.AggregateId);

        if (existing != null && existing.TestCellId == @event.AggregateId)
        {
            Logger.LogWarning("Could not create Experiment due to Cell already occupied in other experiment");
            return;
        }

        // Only cells with exactly one QS dummy capability qualify; none gives a warning and no
        // experiment, while more than one makes SingleOrDefault throw.
        var qsCapability = @event.Capabilities
            .OfType<TestCellQsDummyCapability>()
            .SingleOrDefault();

        if (qsCapability is null)
        {
            Logger.LogWarning("Could not create Experiment due to missing QS-Dummy Capability");
            return;
        }

        // The experiment and the cell group share one correlation id; the new ids are chosen here
        // so that later steps can address the experiment and group without reading them back.
        var correlationId = Guid.NewGuid();
        var dummyName = ConvertDummyVariantToName(qsCapability.Variant);
        var experimentId = Guid.NewGuid();
        var cellGroupId = Guid.NewGuid();
        var result = await CreateExperimentAsync(@event, dummyName, experimentId, correlationId).ConfigureAwait(false);
        if (!result.IsSuccessful)
        {
            // Each validation result is written as Severity-ErrorCode -> Message, and all of them
            // are joined with commas into one log argument.
            Logger.LogError(
                "Creating Experiment not successful,Errors: {Errors} ",
                string.Join(',', result.ValidationResults.Select(item => $"{item.Severity}-{item.ErrorCode} -> {item.ErrorMessage}"))
            );
            return;
        }

        var cellGroupResult = await CreateCellGroupAsync(@event, experimentId, cellGroupId, correlationId)
            .ConfigureAwait(false);

        if (!cellGroupResult.IsSuccessful)
        {
            Logger.LogError(
                "Creating Group not successful. Errors: {Errors} ",
                string.Join(',', cellGroupResult.ValidationResults.Select(item => $"{item.Severity}-{item.ErrorCode} -> {item.ErrorMessage}")));
            return;
        }

        // Script failures are only logged, so the experiment and its group stay in place even if
        // no script is attached.
        await UploadCustomScriptToExperimentAsync(qsCapability, experimentId, cellGroupId).ConfigureAwait(false);
    }

    private async Task UploadCustomScriptToExperimentAsync(TestCellQsDummyCapability qsCapability, Guid experimentId, Guid cellGroupId)
    {
        // Scripts are looked up by the capability's cell type and variant and are uploaded in
        // ascending ScriptHeader.Order.
        var scripts = await _scriptReader.GetScriptForTestCellAsync(qsCapability.CellType, qsCapability.Variant)
            .ConfigureAwait(false);

        foreach (var script in scripts.OrderBy(item => item.ScriptHeader.Order))
        {
            Logger.LogInformation("Registering Script {ScriptName}", script.Name);
            // Body is the compressed script, while Hash is computed from the script text; each
            // upload gets fresh composer and correlation ids, targets the auto-created group and
            // skips the concurrency check.
            var uploadCustomScript = new UploadCustomScriptToExperiment
            {
                Body = script.Script.CompressScript(),
                Description = "QS-Script",
                Hash = script.Script.CalculateScriptHash(),
                Name = script.Name,
                AggregateId = experimentId,
                ComposerId = Guid.NewGuid(),
                CorrelationId = Guid.NewGuid(),
                CellGroupId = cellGroupId,
                GraphColumnTemplateId = script.ScriptHeader.TemplateId,
                IgnoreConcurrency = true
            };

            var addScriptResult = await _uploadScriptToExperimentHandler.HandleAsync(uploadCustomScript)
                .ConfigureAwait(false);
            // A failed upload is logged and the loop carries on with the next script.
            if (!addScriptResult.IsSuccessful)
            {
                Logger.LogError(
                    "Error in adding Script. Errors: {Errors} ",
                    string.Join(',', addScriptResult.ValidationResults.Select(item => $"{item.Severity}-{item.ErrorCode} -> {item.ErrorMessage}")));
            }
        }
    }

    private async Task<CommandResult> CreateExperimentAsync(TestCellInserted @event, string dummyName,
        Guid experimentId, Guid correlationId)
    {
        var createExperiment = await CreateExperimentCommandAsync(@event.ChannelName, @event.DeviceName,
                dummyName, experimentId, correlationId, @event.CellTag)
            .ConfigureAwait(false);
        // The record is written before the command is sent, so the cell already counts as occupied
        // while creation runs; if the command fails, the new record is deleted again.
        var record = new QsAutoCreateExperiments(
            createExperiment.AggregateId,
            createExperiment.VersionNumber,
            createExperiment.Name,
            @event.AggregateId);
        await _experimentWriter.UpsertAsync(record)
            .ConfigureAwait(false);
        var result = await _createExperimentHandler.HandleAsync(createExperiment).ConfigureAwait(false);
        if (!result.IsSuccessful)
        {
            await _experimentWriter.DeleteAsync(record).ConfigureAwait(false);
        }

        return result;
    }

    private async Task<CommandResult> CreateCellGroupAsync(TestCellInserted @event, Guid experimentId,
        Guid cellGroupId, Guid correlationId)
    {
        // A reusable cell ends up in ReusableTestCells with its id and hash; any other cell goes
        // into NewTestCells by id alone.
        var reusable = new List<Guid>();
        var newCells = new List<IdHash>();
        if (@event.IsReusableCell)
        {
            newCells.Add(new IdHash
            {
                Id = @event.AggregateId,
                Hash = @event.Hash
            });
        }
        else
        {
            reusable.Add(@event.AggregateId);
        }

        var createExperimentCellGroup = new CreateCellGroup
        {
            Name = "AutoGroup",
            AggregateId = experimentId,
            CellGroupId = cellGroupId,
            NewTestCells = reusable,
            ReusableTestCells = newCells,
            ControlTemperature = false,
            NominalTemperature = 0,
            CorrelationId = correlationId,
            IgnoreConcurrency = true
        };
        return await _createExperimentCellGroup.HandleAsync(createExperimentCellGroup).ConfigureAwait(false);
    }

    private async Task<CreateExperiment> CreateExperimentCommandAsync(
        string channelName,
        string deviceName,
        string dummyName,
        Guid experimentId,
        Guid correlationId,
        string cellTag)
    {
        // The name query is used only for its RefId, which is copied onto the new experiment.
        var experimentName =
            await _getExperimentName.HandleAsync(new GetNoSingleQuery(), CancellationToken.None).ConfigureAwait(false);
        // Names take the form QS-device-channel-dummy, and the count covers every stored name with
        // that prefix, including suffixed ones. Example: device D1, channel C2 and variant 1 give
        // QS-D1-C2-DA; if that name and QS-D1-C2-DA-R-1 are both stored, related is 2 and the new
        // name is QS-D1-C2-DA-R-2.
        var experimentNameString = $"QS-{deviceName}-{channelName}-{dummyName}";
        var related =
            _experimentReader.Get().Count(item => item.ExperimentName.StartsWith(experimentNameString));
        if (related > 0)
        {
            experimentNameString = $"{experimentNameString}-R-{related}";
        }

        // The description puts the cell tag, device and channel on separate lines, using the
        // platform newline.
        return new CreateExperiment
        {
            Name = experimentNameString,
            Description =
                $"Auto-created Experiment" + Environment.NewLine +
                "Cell-Id: " + cellTag + Environment.NewLine +
                "Device: " + deviceName + Environment.NewLine +
                "Channel: " + channelName,
            AggregateId = experimentId,
            CorrelationId = correlationId,
            RefId = experimentName.RefId,
        };
    }

    /// <summary>
    /// Variants 1 to 6 map to DA through DF, so 3 gives DC; any other value, such as 0 or 7, yields
    /// Unknown, which then appears in the experiment name.
    /// </summary>
    private static string ConvertDummyVariantToName(int variant) =>
        variant switch
        {
            1 => "DA",
            2 => "DB",
            3 => "DC",
            4 => "DD",
            5 => "DE",
            6 => "DF",
            _ => "Unknown"
        };
}
