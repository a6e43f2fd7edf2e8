/*
 * Drives the composer aggregate through a test kit. CreateComposerAsync builds a composer with one
 * output field list and saves it. Each test then sends step and limit commands through
 * kit.SendAsync, each paired with its validator, and checks the stored events and the snapshot of
 * the reloaded aggregate. Every command carries the VersionNumber returned by the previous save or
 * send, so commands are chained in order. One test loads an electrode state machine directly,
 * without the kit, to check what it restores from a saved state.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;

namespace SollaRix.Server.Tests.Experiment.Composer;

public class ComposerCommandTests
{
    /// <summary>
    /// Id of the only field, "t" in seconds, in the composer's output field list. Limits refer to
    /// it through FieldId.
    /// </summary>
    private static readonly Guid CurrentFieldId = Guid.Parse("07aea8e1-a913-4a90-a729-0a7dab0d808b");

    /// <summary>A composer created as the create-composer saga does it, saved to the store.</summary>
    internal static async Task<(Guid Id, long Version)> CreateComposerAsync(ExperimentTestKit kit)
    {
        // The name is padded with spaces. The creation event stores it trimmed as "Cycling", which
        // the first test checks.
        var create = new CreateStandardComposer
        {
            AggregateId = Guid.NewGuid(),
            CorrelationId = Guid.NewGuid(),
            Name = " Cycling ",
            Script = new AttachDefaultComposerScript
            {
                ScriptId = Guid.NewGuid(),
                Name = "Default",
                Body = new ushort[] { 1, 2 },
                FieldLists = new List<AttachDefaultComposerFieldList>
                {
                    new()
                    {
                        FieldListId = Guid.NewGuid(), Name = "Limits", FieldListType = AttachDefaultComposerFieldListType.Output,
                        Fields = new List<AttachDefaultComposerField>
                        {
                            new() { FieldId = CurrentFieldId, Name = "t", Unit = "s", FieldType = AttachDefaultComposerFieldType.Decimal }
                        }
                    }
                }
            }
        };
        // The aggregate is built straight from the command and saved through the kit's repository.
        // Its VersionNumber after the save is the version the first command must name.
        var composer = new ComposerAggregate(create, NullLogger.Instance);
        await composer.SaveAsync(kit.Repository);
        Assert.True(composer.IsPersisted);
        return (create.AggregateId, composer.VersionNumber);
    }

    [Fact]
    public async Task CreateScriptAddStepAndSetLimit_StoresTheEventsAndRebuildsTheStep()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);

        var stepId = Guid.NewGuid();
        // The step id is chosen by the caller so that later commands and assertions can refer to
        // the same step.
        var step = await kit.SendAsync(new CreateComposerStep
        {
            AggregateId = id, VersionNumber = version, CorrelationId = Guid.NewGuid(),
            ComposerStepId = stepId, StepType = ComposerStepTypeEnum.ConstantCurrent
        }, new CreateComposerStepValidator());
        // The failure message joins the validator's error messages so that a refused command shows
        // why it was refused.
        Assert.True(step.IsSuccessful, string.Join("; ", step.ValidationResults.Select(item => item.ErrorMessage)));

        var limitId = Guid.NewGuid();
        // The limit uses the step result's VersionNumber, not the composer's creation version,
        // because the step command has already moved the aggregate on.
        var limit = await kit.SendAsync(new CreateLimit
        {
            AggregateId = id, VersionNumber = step.VersionNumber, CorrelationId = Guid.NewGuid(),
            ComposerStepId = stepId, LimitId = limitId, FieldId = CurrentFieldId, Operator = CompareEnum.LessThan,
            Value = 2.5, SiPrefix = SiPrefixEnum.None, SwitchNext = true, Loops = 1
        }, new CreateLimitValidator());
        Assert.True(limit.IsSuccessful, string.Join("; ", limit.ValidationResults.Select(item => item.ErrorMessage)));

        // The events come back in stored order, so index 0 is the creation event.
        var events = await kit.Repository.GetEventsAsync<ComposerAggregate>(id);
        Assert.IsType<StandardComposerCreated>(events[0]);
        Assert.Contains(events, item => item is ComposerStepInitialized initialized && initialized.ComposerStepId == stepId);
        var created = events.OfType<LimitCreated>().Single(item => item.LimitId == limitId);
        Assert.Equal(CurrentFieldId, created.FieldId);
        Assert.Equal(CompareEnum.LessThan, created.Operator);

        var composer = await kit.LoadAsync<ComposerAggregate>(id);
        // The aggregate is reloaded from the store, and its snapshot must hold exactly one step of
        // the constant-current class, carrying the limit added by the second command.
        var stored = Assert.IsType<ComposerStepConstantCurrent>(Assert.Single(((ComposerSnapshot)composer.Snapshot).Steps));
        Assert.Equal("Cycling", events.OfType<StandardComposerCreated>().Single().Name);
        Assert.Contains(stored.Limits, item => item.LimitId == limitId && item.Value == 2.5);
        // The galvanostatic step starts connected 1vs2 (working on 1, counter on 2).
        Assert.Equal(ElectrodeModeEnum.WorkingElectrodeOn, stored.Connection.Electrode1);
        Assert.Equal(ElectrodeModeEnum.CounterElectrodeOn, stored.Connection.Electrode2);
    }

    [Fact]
    public async Task ChangeDifferentialCapacity_OfAConstantCurrentStep_IsStoredAndWrittenToTheScript()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);
        var stepId = Guid.NewGuid();
        var step = await kit.SendAsync(new CreateComposerStep { AggregateId = id, VersionNumber = version, ComposerStepId = stepId, StepType = ComposerStepTypeEnum.ConstantCurrent },
            new CreateComposerStepValidator());
        Assert.True(step.IsSuccessful, string.Join("; ", step.ValidationResults));

        // DifferentialCapacity 5 with the Milli prefix is 5 × 10^-3 = 0.005. The step keeps the
        // entered 5, while the script line gets the scaled 0.005.
        var result = await kit.SendAsync(new ChangeComposerStepDifferentialCapacity
        {
            AggregateId = id, VersionNumber = step.VersionNumber, ComposerStepId = stepId, DifferentialCapacity = 5, SiPrefix = SiPrefixEnum.Milli
        }, new ChangeComposerStepDifferntialCapacityValidator());

        Assert.True(result.IsSuccessful, string.Join("; ", result.ValidationResults));
        var stored = Assert.IsType<ComposerStepConstantCurrent>(Assert.Single(((ComposerSnapshot)(await kit.LoadAsync<ComposerAggregate>(id)).Snapshot).Steps));
        Assert.Equal(5, stored.DifferentialCapacity);
        Assert.Contains("diffcap_dV = 0.005,", stored.ScriptContent);
    }

    [Theory]
    [InlineData(ComposerStepTypeEnum.ConstantVoltage, typeof(ComposerStepConstantVoltage))]
    [InlineData(ComposerStepTypeEnum.OpenCircuitVoltage, typeof(ComposerStepOpenCircuitVoltage))]
    [InlineData(ComposerStepTypeEnum.VoltageScan, typeof(ComposerStepVoltageScan))]
    [InlineData(ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy, typeof(ComposerStepPeis))]
    [InlineData(ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy, typeof(ComposerStepGeis))]
    public async Task AddStep_OfEachKind_GetsItsDefaultsAndReplays(ComposerStepTypeEnum type, Type stepClass)
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);

        // Each step type in the rows must come back as the given class after the aggregate is
        // reloaded from its events.
        var result = await kit.SendAsync(new CreateComposerStep { AggregateId = id, VersionNumber = version, ComposerStepId = Guid.NewGuid(), StepType = type, CreateDefaultLimit = false },
            new CreateComposerStepValidator());

        Assert.True(result.IsSuccessful, string.Join("; ", result.ValidationResults));
        var step = Assert.Single(((ComposerSnapshot)(await kit.LoadAsync<ComposerAggregate>(id)).Snapshot).Steps);
        Assert.IsType(stepClass, step);
        // Only steps that implement IComposerStepWithElectrodes have a connection. Each of those
        // must start in the 1vs2 script connection.
        if (step is IComposerStepWithElectrodes withElectrodes)
            Assert.Equal("1vs2", withElectrodes.Connection.ScriptConnectionType);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoadState_OfASavedCompleteConnection_RestoresItsRolesLabelCompletenessAndNextRoles(bool potentiostatic)
    {
        // The state machine is used on its own, with no aggregate or store. A potentiostatic and a
        // galvanostatic machine are loaded with the same saved state.
        IStateMachineElectrodeConnection connection = potentiostatic
            ? new PotentioStaticStateMachine(NullLogger.Instance) : new GalvanoStaticStateMachine(NullLogger.Instance);
        // The flags are combined with OR: the potentiostatic counter electrode also carries the
        // reference role, while the galvanostatic one is only counter.
        var counter = potentiostatic ? ElectrodeModeEnum.ReferenceElectrodeOn | ElectrodeModeEnum.CounterElectrodeOn : ElectrodeModeEnum.CounterElectrodeOn;

        // The loaded state is electrode 1 working, electrode 2 counter and the reference electrode
        // off, with an empty history.
        connection.LoadState(new AsyncStateMachineLoader<ElectrodeState, ElectrodeTransition>
        {
            InitializableState = new ElectrodeState(ElectrodeModeEnum.WorkingElectrodeOn, counter, ElectrodeModeEnum.Off),
            HistoryStates = new List<KeyValuePair<ElectrodeState, ElectrodeState>>()
        });

        Assert.True(connection.IsComplete);
        Assert.Equal((ElectrodeModeEnum.WorkingElectrodeOn, counter, "1vs2"), (connection.Electrode1, connection.Electrode2, connection.ScriptConnectionType));
        // From a complete 1vs2 state, the roles offered next are WorkingElectrodeOff for electrode
        // 1 and Off for the reference electrode.
        Assert.Equal((ElectrodeModeEnum.WorkingElectrodeOff, ElectrodeModeEnum.Off),
            (connection.AcceptableTransitionsElectrode1, connection.AcceptableTransitionsElectrodeR));
    }

    [Fact]
    public async Task AddImpedanceStep_SweepsFromOneHundredKilohertzDownToATenthOfAHertz()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);

        var result = await kit.SendAsync(new CreateComposerStep
        {
            AggregateId = id, VersionNumber = version, ComposerStepId = Guid.NewGuid(),
            StepType = ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy, CreateDefaultLimit = false
        }, new CreateComposerStepValidator());

        Assert.True(result.IsSuccessful, string.Join("; ", result.ValidationResults));
        var step = Assert.IsType<ComposerStepPeis>(Assert.Single(((ComposerSnapshot)(await kit.LoadAsync<ComposerAggregate>(id)).Snapshot).Steps));
        // The sweep bounds are kept as script strings: "100000" Hz is 100 kHz and "0.1" Hz is a
        // tenth of a hertz.
        Assert.Equal("100000", step.ScriptFrom);
        Assert.Equal("0.1", step.ScriptTo);
    }

    [Fact]
    public async Task CreateStep_WithAnIdThatExists_IsRefusedAndStoresNothing()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);
        var command = new CreateComposerStep { AggregateId = id, VersionNumber = version, ComposerStepId = Guid.NewGuid(), StepType = ComposerStepTypeEnum.ConstantCurrent };
        var first = await kit.SendAsync(command, new CreateComposerStepValidator());
        Assert.True(first.IsSuccessful, string.Join("; ", first.ValidationResults));

        // The second command reuses the first step's id with the current version, so only the
        // duplicate id can cause the refusal.
        var again = await kit.SendAsync(new CreateComposerStep { AggregateId = id, VersionNumber = first.VersionNumber, ComposerStepId = command.ComposerStepId, StepType = ComposerStepTypeEnum.ConstantCurrent },
            new CreateComposerStepValidator());

        Assert.False(again.IsSuccessful);
        Assert.Contains(again.ValidationResults, item => item.ErrorCode == "ComposerAggregate_1");
        // The last stored version still equals the first command's result, which shows the refused
        // command appended no event.
        Assert.Equal(first.VersionNumber, await kit.Repository.LastVersionNumberAsync<ComposerAggregate>(id));
    }

    [Fact]
    public async Task CreateLimit_WithoutANextStepWhenNotSwitching_NeverReachesTheAggregate()
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await CreateComposerAsync(kit);

        // SwitchNext is false and no NextStepId is set. The step id is a fresh one that was never
        // created in this composer.
        var result = await kit.SendAsync(new CreateLimit
        {
            AggregateId = id, VersionNumber = version, ComposerStepId = Guid.NewGuid(), LimitId = Guid.NewGuid(),
            FieldId = CurrentFieldId, Operator = CompareEnum.BiggerThan, SiPrefix = SiPrefixEnum.Milli, SwitchNext = false, Loops = 0
        }, new CreateLimitValidator());

        Assert.False(result.IsSuccessful);
        // The refusal is matched by an error code that begins with NextStepId, not by one fixed
        // code.
        Assert.Contains(result.ValidationResults, item => item.ErrorCode?.StartsWith("NextStepId") == true);
    }
}
