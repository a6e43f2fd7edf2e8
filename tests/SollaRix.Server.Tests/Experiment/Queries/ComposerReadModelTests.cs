/*
 * Drives composer events into two read models and checks what the composer pages would read. Each
 * test starts its own kit with a recording INotification and one read model builder, and starts
 * that builder before any event is written. The first test saves a new composer aggregate through
 * the repository and waits for its ScriptComposer row. It then sends a step command at the saved
 * version and waits for the row at the command's resulting version. The second test imports raw
 * events into the store: the composer is added to two cell groups, then one cell runs in the
 * second group.
 */
using Autofac;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Composers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentComposers;
using SollaRix.Server.Tests.Contexts;
using SollaRix.Server.Tests.Store;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using ComposerStepTypeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerStepTypeEnum;
using ElectrodeModeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ElectrodeModeEnum;

namespace SollaRix.Server.Tests.Experiment.Queries;

/// <summary>
/// The composer's events through ScriptComposerReadModelBuilder into the ScriptComposer read model
/// the composer page queries.
/// </summary>
public class ComposerReadModelTests
{
    /// <summary>
    /// Records every message the builder sends, without pushing it anywhere, so the test can assert
    /// on it afterwards.
    /// </summary>
    private sealed class Notifications : INotification
    {
        public List<IConcurrentSignalRMessage> Sent { get; } = new();
        /// <summary>
        /// Adds under a lock on the list itself; the assertion at the end of the first test takes
        /// the same lock, since the builder may notify while the test reads.
        /// </summary>
        public Task NotifyAsync(IConcurrentSignalRMessage message) { lock (Sent) Sent.Add(message); return Task.CompletedTask; }
        public Task StartSignalRMessageQueueAsync() => Task.CompletedTask;
    }

    [Fact]
    public async Task A_created_composer_and_its_new_step_reach_the_read_model_with_the_step_types_sections()
    {
        var notifications = new Notifications();
        // The kit is disposed when the test ends, so no builder or store outlives it.
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            // Registered as an instance so the builder resolves the very object the test later
            // inspects.
            builder.RegisterInstance(notifications).As<INotification>();
            builder.RegisterType<ScriptComposerReadModelBuilder>();
        });
        await kit.StartBuilderAsync<ScriptComposerReadModelBuilder>();

        // The create command carries a minimal default script: one body word and no field lists.
        var create = new CreateStandardComposer
        {
            AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Name = "Cycling",
            Script = new AttachDefaultComposerScript { ScriptId = Guid.NewGuid(), Name = "Default", Body = new ushort[] { 1 }, FieldLists = new List<AttachDefaultComposerFieldList>() }
        };
        // The aggregate is built from the command and saved straight through the repository rather
        // than sent with kit.SendAsync.
        var composer = new ComposerAggregate(create, NullLogger.Instance);
        await composer.SaveAsync(kit.Container.Resolve<IAggregateRepository>());
        // Waiting for the row first means the step's events below are applied to a composer that
        // already exists in the read model.
        await kit.WaitForAsync<ScriptComposer>(item => item.ResponseId == create.AggregateId);

        var stepId = Guid.NewGuid();
        // The command carries the composer's version after the save as its expected version.
        var step = ContextTestKit.Command<CreateComposerStep>(create.AggregateId, composer.VersionNumber);
        step.ComposerStepId = stepId;
        step.StepType = ComposerStepTypeEnum.ConstantCurrent;
        step.CreateDefaultLimit = false;
        var added = await kit.SendAsync(step);
        // On failure the message lists every validation error, joined with semicolons.
        Assert.True(added.IsSuccessful, string.Join("; ", added.ValidationResults.Select(item => item.ErrorMessage)));

        // Matching the command's resulting version, not just the id, waits until every event the
        // step command produced has been applied, including the electrode events that follow the
        // creation.
        var stored = await kit.WaitForAsync<ScriptComposer>(item => item.ResponseId == create.AggregateId
            && item.VersionNumber == added.VersionNumber);
        Assert.Equal("Cycling", stored.Name);
        // Exactly one step must exist; Single fails on zero or several.
        var readStep = Assert.Single(stored.Steps);
        Assert.Equal(stepId, readStep.ComposerStepId);
        // A constant current step shows limits and values and records by current, not by voltage.
        Assert.True(readStep.ShowLimits && readStep.ShowValue && readStep.RangesEnabled);
        Assert.True(readStep.DeltaCurrentEnabled);
        Assert.False(readStep.DeltaVoltsEnabled);
        // The electrode events that follow the creation connect working on 1 and counter on 2.
        Assert.Equal(ElectrodeModeEnum.WorkingElectrodeOn, readStep.Electrode1);
        Assert.Equal(ElectrodeModeEnum.CounterElectrodeOn, readStep.Electrode2);
        // Same lock as NotifyAsync, so the list is not read while it grows.
        lock (notifications.Sent)
            Assert.Contains(notifications.Sent, item => item is ComposerStepCreatedMessage created && created.ComposerStepId == stepId);
    }

    /// <summary>
    /// Each cell group gets its own ExperimentComposer row for the same composer, and a running
    /// cell marks only the row of the group it names.
    /// </summary>
    [Fact]
    public async Task A_running_cell_marks_its_composer_running_only_in_its_own_cell_group()
    {
        await using var kit = await ContextTestKit.StartAsync(builder =>
        {
            builder.RegisterInstance(new Notifications()).As<INotification>();
            builder.RegisterType<ExperimentComposersReadModelBuilder>();
        });
        await kit.StartBuilderAsync<ExperimentComposersReadModelBuilder>();
        var repository = kit.Container.Resolve<IAggregateRepository>();
        Guid experimentId = Guid.NewGuid(), composerId = Guid.NewGuid(), cellId = Guid.NewGuid();
        var groups = new[] { Guid.NewGuid(), Guid.NewGuid() };

        // One composer in two cell groups of the experiment.
        await repository.ImportEventsAsync(experimentId, groups.Select((group, index) => (IAggregateEvent)new ExperimentComposerAdded
        {
            // Versions 0 and 1 for the two groups, in order on the experiment's stream.
            Identification = new AggregateIdentification(experimentId, nameof(ExperimentDefinitionAggregate)), VersionNumber = index,
            CellGroupId = group, ComposerId = composerId, ComposerName = "Charge", ComposerDescription = ""
        }).ToList(), typeof(ExperimentDefinitionAggregate));
        // Both rows must exist before the cell's state change is imported, so the running flag has
        // a row to land on in either group.
        await StoreTestKit.WaitUntilAsync(() => kit.ReadModels<ExperimentComposer>().AsEnumerable().Count() == 2);
        await repository.ImportEventsAsync(cellId, new List<IAggregateEvent>
        {
            new StateChangedCellExecution
            {
                // The cell's events go on their own stream, keyed by the cell id, not the
                // experiment's.
                Identification = new AggregateIdentification(cellId, nameof(ExperimentExecutionChannelAggregate)),
                CellGroupId = groups[1], ExperimentExecutionId = experimentId, ComposerId = composerId, CellTag = "C1",
                State = CellExecutionStateEnum.ScriptRunning
            }
        }, typeof(ExperimentExecutionChannelAggregate));

        // Waits for whichever row turns running first; the asserts below then pin down which one
        // it is.
        var running = await kit.WaitForAsync<ExperimentComposer>(item => item.IsRunning);
        Assert.Equal(groups[1], running.CellGroupId);
        // The running row lists the cell's tag, here only C1.
        Assert.Equal(new[] { "C1" }, running.RunningCellTags);
        // The first group's row stays not running, although it holds the same composer.
        Assert.False(kit.ReadModels<ExperimentComposer>().AsEnumerable().Single(item => item.CellGroupId == groups[0]).IsRunning);
    }
}
