/*
 * Keeps two read models current from a catch-up event subscription: experiment documents, each
 * with its cell groups, cells and scripts, and export templates built from stream export
 * definitions. Most handlers find the affected document by aggregate id, change it in memory and
 * upsert the whole document back through the matching writer. When a script execution reports
 * Stopped, it walks from the experiment to the group, the cell and the script in the read model,
 * and writes one indented JSON file for each template that has auto-export switched on. Handlers
 * rely on event order: an experiment must exist before its groups, groups before ExperimentStarted
 * adds cells, and cells with their scripts before a stop is exported. Every lookup uses Single, so
 * a missing or duplicated record throws.
 */
using System.Collections.Concurrent;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport;

public class ExperimentCellInfoExportSaga : SagaBase
{
    /// <summary>
    /// Each reader/writer pair serves one read model: handlers read a document, change it, then
    /// write all of it back.
    /// </summary>
    private readonly IReadModelReader<ExperimentCellInfo> _infoReader;
    private readonly IReadModelWriter<ExperimentCellInfo> _infoWriter;
    private readonly IReadModelReader<ExperimentCellTemplate> _templateReader;
    private readonly IReadModelWriter<ExperimentCellTemplate> _templateWriter;
    
    public ExperimentCellInfoExportSaga(
        IReadModelReader<ExperimentCellInfo> infoReader,
        IReadModelWriter<ExperimentCellInfo> infoWriter,
        IReadModelReader<ExperimentCellTemplate> templateReader,
        IReadModelWriter<ExperimentCellTemplate> templateWriter,
        ICatchupSubscriptionHandler subscription, 
        IAggregatePositionRepository<ExperimentCellInfoExportSaga> position,
        ILogger<ExperimentCellInfoExportSaga> logger, 
        IMediator mediator,
        SagaSettings settings) 
        : base(subscription, logger, mediator, settings)
    {
        _infoReader = infoReader;
        _infoWriter = infoWriter;
        _templateReader = templateReader;
        _templateWriter = templateWriter;
        
        // Registers the stored saga position along with the four aggregate types that raise the
        // events registered below.
        Register<ExperimentCellInfoExportSaga>(position, new ProjectionSettings(new List<Type>()
        {
            typeof(ExperimentDefinitionAggregate), 
            typeof(ExperimentExecutionChannelAggregate),
            typeof(StreamExportDefinitionAggregate),
            typeof(TestCellAggregate)
        }, typeof(ExperimentCellInfoExportSaga)));

        // Each registration is bound by overload resolution to the private HandleAsync whose
        // parameter is that event type.
        subscription.RegisterEventHandler<ExperimentCreated>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDescriptionChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRefIdChanged>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentDeleted>(HandleAsync);

        subscription.RegisterEventHandler<CellGroupCreated>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupRenamed>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
        
        subscription.RegisterEventHandler<CellsCompositionChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode1Changed>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrode2Changed>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrolyteChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionInsulationSleeveChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionLowerPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionSealingRingChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionUpperPlungerChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellsCompositionElectrolyteVolumeChanged>(HandleAsync);
        
        subscription.RegisterEventHandler<ExperimentStarted>(HandleAsync);
        
        subscription.RegisterEventHandler<StateChangedScriptExecution>(HandleAsync);
        
        subscription.RegisterEventHandler<StreamExportDefinitionCreated>(HandleAsync);
        subscription.RegisterEventHandler<StreamExportDefinitionDeleted>(HandleAsync);
        subscription.RegisterEventHandler<StreamExportDefinitionRenamed>(HandleAsync);
        subscription.RegisterEventHandler<AutoExportStreamActivated>(HandleAsync);
        subscription.RegisterEventHandler<AutoExportStreamDeactivated>(HandleAsync);
        subscription.RegisterEventHandler<ExportDestinationTemplateChanged>(HandleAsync);

        subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
    }

    private Task HandleAsync(StreamExportDefinitionRenamed @event)
    {
        // Templates are keyed by the export definition's aggregate id, so a rename that arrives
        // before the matching Created event makes Single throw.
        var target = _templateReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        target.ExportName = @event.ExportName;
        return _templateWriter.UpsertAsync(target);
    }
    
    private Task HandleAsync(StreamExportDefinitionCreated @event)
    {
        // The template takes the event's version number, and later handlers change its fields in
        // place.
        var target = new ExperimentCellTemplate(@event.AggregateId, @event.VersionNumber)
        {
            ExportName = @event.ExportName
        };
        return _templateWriter.UpsertAsync(target);
    }
    
    private Task HandleAsync(StreamExportDefinitionDeleted @event)
    {
        var target = _templateReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _templateWriter.DeleteAsync(target);
    }
    
    private Task HandleAsync(ExportDestinationTemplateChanged @event)
    {
        // Destination template and serialisation are always replaced together from the same event.
        var target = _templateReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        target.DestinationTemplate = @event.DestinationTemplate;
        target.ExportSerialisation = @event.ExportSerialisation;
        return _templateWriter.UpsertAsync(target);
    }    
    
    private Task HandleAsync(AutoExportStreamDeactivated @event)
    {
        var target = _templateReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Only this handler and the activation handler set the flag that decides whether a stopped
        // script is exported.
        target.AutoExportMeasurement = false;
        return _templateWriter.UpsertAsync(target);
    }
    
    private Task HandleAsync(AutoExportStreamActivated @event)
    {
        var target = _templateReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        target.AutoExportMeasurement = true;
        return _templateWriter.UpsertAsync(target);
    }

    private async Task HandleAsync(StateChangedScriptExecution @event)
    {
        // Every state other than Stopped is ignored, so files are only written once a script
        // execution has finished.
        if (@event.State != ScriptExecutionStatusEnum.Stopped) 
            return;

        // Templates are read once and then filtered, so every auto-export template is handled
        // against the same snapshot.
        var templates = _templateReader.Get();
        // The event's AggregateId is used as the experiment cell id; the cell and its script must
        // already have been added by ExperimentStarted, or Single throws before any file is
        // written.
        var (info, group, cell, script) = GetScript(@event.ExperimentExecutionId, @event.CellGroupId, @event.AggregateId, @event.ComposerId);
        
        var autoExports = templates.Where(item => item.AutoExportMeasurement);
        foreach (var autoExport in autoExports)
        {
            // Combines the group's materials and volume, the cell's weights and build number, the
            // script's composer name, the channel and device fields from the event, and the
            // template's destination into one export record.
            var txt = new CellsCompositionExport()
            {
                Electrode1 = group.Electrode1,
                Electrode2 = group.Electrode2,
                Electrolyte = group.Electrolyte,
                InsulationSleeve = group.InsulationSleeve,
                LowerPlunger = group.LowerPlunger,
                SealingRing = group.SealingRing,
                UpperPlunger = group.UpperPlunger,
                ElectrolyteVolume = group.ElectrolyteVolume,
                CellTag = @event.CellTag,
                ChannelId = @event.ChannelId,
                DeviceId = @event.DeviceId,
                ComposerId = @event.ComposerId,
                ComposerName = script.ComposerName,
                DestinationTemplate = autoExport.DestinationTemplate,
                ExperimentId = @event.ExperimentExecutionId,
                ExperimentName = info.ExperimentName,
                FileName = "info.json",
                CellGroupId = group.GroupId,
                CellGroupName = group.GroupName,
                ExperimentCellId = cell.ExperimentCellId,
                ExperimentDescription = info.Description,
                Electrode1Weight = cell.Electrode1Weight,
                Electrode2Weight = cell.Electrode2Weight,
                BuildNumber = cell.BuildNumber,
                ChannelName = @event.ChannelName,
                DeviceName = @event.DeviceName
            };

            // The export computes its destination URI and LocalPath turns it into a file system
            // path; with two auto-export templates, the same record is written twice, once for
            // each destination.
            var target = txt.GetDestination().LocalPath;
            var file = new FileInfo(target);
            // The parent folder is created when it is missing; Directory is null only when the
            // path has no parent.
            file.Directory?.Create();
            // A file from an earlier stop at the same path is replaced, not appended to.
            if (file.Exists)
                file.Delete();
            var json = JsonSerializer.Serialize(txt, new JsonSerializerOptions()
            {
                WriteIndented = true
            });
            // Files are written one after another, so a failure for one template stops the
            // templates after it.
            await File.WriteAllTextAsync(target, json).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Each group in the event must already exist from CellGroupCreated; this handler fills in its
    /// cells and their scripts.
    /// </summary>
    private async Task HandleAsync(ExperimentStarted @event)
    {
        foreach (var cGroup in @event.CellGroups)
        {
            var (info,target) = GetGroup(@event.AggregateId, cGroup.CellGroupId);
            foreach (var cell in cGroup.Cells)
            {
                // Cells are appended rather than replaced, so each cell id must reach this handler
                // only once; the Single lookups by cell id rely on that.
                var element = new ExperimentCellInfoCell(cell.ExperimentCellId)
                {
                    CellTag = cell.CellTag,
                    Electrode1Weight = cell.Electrode1Weight,
                    Electrode2Weight = cell.Electrode2Weight
                };
                target.Cells.Add(element);
                foreach (var script in cell.Scripts)
                {
                    element.Scripts.Add(new ExperimentCellInfoScript(script.ComposerId)
                    {
                        ComposerName = script.ComposerName
                    });
                }
            }
            // The whole experiment document is written once per group, after that group's cells
            // have been added.
            await _infoWriter.UpsertAsync(info).ConfigureAwait(false);
        }
    }
    
    private async Task HandleAsync(TestCellExperimentStarted @event)
    {
        // Sets the build number on a cell created by ExperimentStarted; the group element is not
        // needed here.
        var (info, _, cell) = GetCell(@event.ExperimentId, @event.CellGroupId, @event.ExperimentCellId);
        cell.BuildNumber = @event.BuildNumber;
        await _infoWriter.UpsertAsync(info).ConfigureAwait(false);
    }
    
    private Task HandleAsync(CellsCompositionElectrolyteVolumeChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        target.ElectrolyteVolume = @event.ElectrolyteVolume;
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(CellsCompositionUpperPlungerChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing material object in place, so UpperPlunger must already be non-null,
        // for example from an earlier CellsCompositionChanged.
        target.UpperPlunger.Name = @event.Name;
        target.UpperPlunger.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(CellsCompositionSealingRingChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // As with the upper plunger, only the name and material id of the existing object change.
        target.SealingRing.Name = @event.Name;
        target.SealingRing.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(CellsCompositionLowerPlungerChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing lower plunger in place; a null one throws.
        target.LowerPlunger.Name = @event.Name;
        target.LowerPlunger.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(CellsCompositionInsulationSleeveChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing insulation sleeve in place; a null one throws.
        target.InsulationSleeve.Name = @event.Name;
        target.InsulationSleeve.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(CellsCompositionElectrolyteChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing electrolyte material in place; the electrolyte volume has its own
        // event.
        target.Electrolyte.Name = @event.Name;
        target.Electrolyte.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(CellsCompositionElectrode2Changed @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing second electrode in place.
        target.Electrode2.Name = @event.Name;
        target.Electrode2.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(CellsCompositionElectrode1Changed @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Changes the existing first electrode in place.
        target.Electrode1.Name = @event.Name;
        target.Electrode1.MaterialId = @event.MaterialId;
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(CellsCompositionChanged @event)
    {
        var (info, target) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Unlike the single-component handlers, this one replaces all seven material objects with
        // new ones and sets the volume, so it can fill a group whose materials were still unset.
        target.Electrode1 = ConvertTo(@event.Electrode1Material);
        target.Electrode2 = ConvertTo(@event.Electrode2Material);
        target.Electrolyte = ConvertTo(@event.ElectrolyteMaterial);
        target.InsulationSleeve = ConvertTo(@event.InsulationSleeveMaterial);
        target.LowerPlunger = ConvertTo(@event.LowerPlungerMaterial);
        target.SealingRing = ConvertTo(@event.SealingRingMaterial);
        target.UpperPlunger = ConvertTo(@event.UpperPlungerMaterial);
        target.ElectrolyteVolume = @event.ElectrolyteVolume;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(CellGroupDeleted @event)
    {
        var (info, group) = GetGroup(@event.AggregateId, @event.CellGroupId);
        // Removes the group object found by GetGroup from the document's list and writes the
        // document back.
        info.Groups.Remove(group);
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(CellGroupRenamed @event)
    {
        var (info, group) = GetGroup(@event.AggregateId, @event.CellGroupId);
        group.GroupName = @event.Name;
        return _infoWriter.UpsertAsync(info);
    }
        
    private Task HandleAsync(CellGroupCreated @event)
    {
        var info = GetInfo(@event.AggregateId);
        // The new group carries only its id; its name, materials and cells come from later events.
        info.Groups.Add(new ExperimentCellInfoGroup(@event.CellGroupId));
        return _infoWriter.UpsertAsync(info);
    }
    
    private Task HandleAsync(ExperimentDeleted @event)
    {
        var info = GetInfo(@event.AggregateId);
        // Deletes the whole document, so any later event for this experiment fails in GetInfo.
        return _infoWriter.DeleteAsync(info);
    }

    private Task HandleAsync(ExperimentRenamed @event)
    {
        var info = GetInfo(@event.AggregateId);
        info.ExperimentName = @event.Name;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(ExperimentRefIdChanged @event)
    {
        var info = GetInfo(@event.AggregateId);
        info.RefId = @event.RefId;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(ExperimentDescriptionChanged @event)
    {
        var info = GetInfo(@event.AggregateId);
        info.Description = @event.Description;
        return _infoWriter.UpsertAsync(info);
    }

    private Task HandleAsync(ExperimentCreated @event)
    {
        // The experiment document starts with version number 0, not the event's version, and has
        // no groups yet.
        var info = new ExperimentCellInfo(@event.AggregateId, 0)
        {
            ExperimentName = @event.Name,
            Description = @event.Description,
            RefId = @event.RefId
        };
        
        return _infoWriter.UpsertAsync(info);
    }

    /// <summary>
    /// Matches on ResponseId, which holds the experiment's aggregate id; throws on none or on more
    /// than one.
    /// </summary>
    private ExperimentCellInfo GetInfo(Guid experimentId)
    {
        return _infoReader.Get().Single(item => item.ResponseId == experimentId);
    }
    
    /// <summary>
    /// Returns the containing document along with the group, so callers can change the group and
    /// then upsert the document that holds it.
    /// </summary>
    private (ExperimentCellInfo, ExperimentCellInfoGroup) GetGroup(Guid experimentId, Guid groupId)
    {
        var target = GetInfo(experimentId);
        var group = target.Groups.Single(item => item.GroupId == groupId);
        return (target, group);
    }
    
    /// <summary>
    /// Builds on GetGroup and then narrows to one cell by its experiment cell id.
    /// </summary>
    private (ExperimentCellInfo, ExperimentCellInfoGroup, ExperimentCellInfoCell) GetCell(Guid experimentId, Guid groupId, Guid experimentCellId)
    {
        var (info, group) = GetGroup(experimentId, groupId);
        var cell = group.Cells.Single(item => item.ExperimentCellId == experimentCellId);
        return (info, group, cell);
    }
    
    /// <summary>
    /// Last step of the lookup chain, finding the script by composer id; any missing level throws.
    /// </summary>
    private (ExperimentCellInfo, ExperimentCellInfoGroup, ExperimentCellInfoCell, ExperimentCellInfoScript) GetScript(Guid experimentId, Guid groupId, Guid experimentCellId, Guid composerId)
    {
        var (info, group, cell) = GetCell(experimentId, groupId, experimentCellId);
        var script = cell.Scripts.Single(item => item.ComposerId == composerId);
        return (info, group, cell, script);
    }

    /// <summary>
    /// Copies name and material id into a new export object, so the read model holds its own
    /// instance rather than the event's item.
    /// </summary>
    private CellsMaterialExport ConvertTo(Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition.CellsCompositionItem item)
    {
        return new CellsMaterialExport()
        {
            Name = item.Name,
            MaterialId = item.MaterialId
        };
    }
}
