/*
 * Replays recorded composer events onto the aggregate's in-memory state: each private Hydrate
 * overload takes one event type and writes its data into _snapShot, or sets IsDeleted. Creation
 * events set the experiment, cell group and script. Step events add, remove, rename and reposition
 * entries in _snapShot.Steps, and the other events edit the limits, conditions or settings of a
 * single step found by ComposerStepId. Replay order matters because the step lookups use Single: a
 * step's created event must be applied before any event that names its id, or the lookup throws.
 */
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

public partial class ComposerAggregate : AggregateBase
{
    private void Hydrate(StandardComposerCreated @event)
    {
        _snapShot.IsExperimentComposer = @event.IsExperimentComposer;
        _snapShot.ExperimentId = @event.ExperimentId;
        _snapShot.CellGroupId = @event.CellGroupId;
        // The field list type is mapped two ways only: Input stays Input, and every other composer
        // field list type becomes Output. Field types go through ToDefaultFieldType.
        _snapShot.Script = new DefaultScript
        {
            Name = @event.Script.Name, VersionNumber = @event.Script.VersionNumber,
            Description = @event.Script.Description, ScriptId = @event.Script.ScriptId,
            GraphColumnId = @event.Script.GraphColumnId, IsCustomScript = false,
            FieldLists = @event.Script.FieldLists.Select(item => new DefaultFieldList
            {
                FieldListId = item.FieldListId,
                Name = item.Name,
                VersionNumber = item.VersionNumber,
                FieldListType = item.FieldListType is DefaultComposerFieldListType.Input ? DefaultfieldListType.Input : DefaultfieldListType.Output,
                Fields = item.Fields.Select(field => new DefaultField
                {
                    Name = field.Name,
                    FieldId = field.FieldId,
                    Unit = field.Unit,
                    FieldType = ToDefaultFieldType(field.FieldType)
                }).ToList()
            }).ToList()
        };
        // Each limit value is stored next to its own SI prefix, so a limit is read as the pair,
        // for example value 4.2 with its prefix, and not as a single scaled number.
        _snapShot.MaxLimitV12 = @event.MaxLimitV12;
        _snapShot.SiPrefixMaxLimitV12 = @event.SiPrefixMaxLimitV12;
        _snapShot.MinLimitV12 = @event.MinLimitV12;
        _snapShot.SiPrefixMinLimitV12 = @event.SiPrefixMinLimitV12;
        _snapShot.LimitI = @event.LimitI;
        _snapShot.SiPrefixLimitI = @event.SiPrefixLimitI;
        _snapShot.DelayCount = @event.DelayCount;
    }

    private void Hydrate(DefaultComposerCreated @event)
    {
        _snapShot.IsExperimentComposer = @event.IsExperimentComposer;
        _snapShot.ExperimentId = @event.ExperimentId;
        _snapShot.CellGroupId = @event.CellGroupId;
        // The custom script created here gets no field lists, unlike the standard creation path,
        // so this hydrator leaves its FieldLists unset.
        _snapShot.Script = new DefaultScript
        {
            Name = @event.Script.Name, VersionNumber = @event.Script.VersionNumber,
            Description = @event.Script.Description, ScriptId = @event.Script.ScriptId,
            GraphColumnId = @event.Script.GraphColumnId, IsCustomScript = true
        };
    }
    
    private void Hydrate(ComposerDeleted @event)
    {
        // Only the IsDeleted flag changes. The snapshot keeps its steps and script.
        IsDeleted = true;
    }

    private void Hydrate(ComposerStepCreated @event)
    {
        // ToStep picks the concrete step object from the event's StepType and gives it the event's
        // id. Name and position are set afterwards from the event.
        var step = ToStep(@event.StepType, @event.ComposerStepId);
        step.Name = @event.Name;
        step.PositionInList = @event.PositionInList;
        // There is no duplicate check here. A second created event with the same id would make
        // every later Single lookup for that id throw.
        _snapShot.Steps.Add(step);
    }

    private void Hydrate(ComposerStepDeleted @event)
    {
        // Single throws if no step, or more than one step, has this id, so an inconsistent stream
        // stops the replay instead of being skipped.
        var step = _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
        _snapShot.Steps.Remove(step);
    }

    private void Hydrate(ComposerStepRenamed @event)
    {
        var step = _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
        step.Name = @event.Name;
    }

    private void Hydrate(ComposerStepChangedPosition @event)
    {
        var step = _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
        // Only the named step's position is written. The positions of the other steps are not
        // shifted here, so a reorder shows up as separate events for each moved step.
        step.PositionInList = @event.PositionInList;
    }

    private void Hydrate(ComposerStartableChanged @event)
    {
        // Completeness needs both the startable flag and a script. For example, IsStartable true
        // with Script null gives IsComplete false.
        _snapShot.IsComplete = @event.IsStartable && _snapShot.Script is not null; 
    }

    private void Hydrate(LimitCreated @event)
    {
        // OfType keeps only steps that support limits. A step that exists but lacks
        // IComposerStepWithLimits is filtered out, and Single then throws.
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        // The field name and unit are resolved at replay time through GetField and copied into the
        // limit, so the limit carries them next to FieldId.
        var field = GetField(@event.FieldId);
        step.AddLimit(new Limit
        {
            LimitId = @event.LimitId,
            FieldId = @event.FieldId,
            FieldName = field.Name,
            FieldUnit = field.Unit,
            Operator = @event.Operator,
            SwitchNext = @event.SwitchNext,
            Value = @event.Value,
            Loops = @event.Loops,
            NextStepId = @event.NextStepId,
            SiPrefix = @event.SiPrefix
        });
    }

    private void Hydrate(LimitChanged @event)
    {
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        var field = GetField(@event.FieldId);
        // ChangeLimit gets a complete new Limit built from the event, not a partial update, so
        // every property is taken from this event.
        step.ChangeLimit(new Limit
        {
            LimitId = @event.LimitId,
            FieldId = @event.FieldId,
            FieldName = field.Name,
            FieldUnit = field.Unit,
            Operator = @event.Operator,
            SwitchNext = @event.SwitchNext,
            Loops = @event.Loops,
            Value = @event.Value,
            NextStepId = @event.NextStepId,
            SiPrefix = @event.SiPrefix
        });
    }

    private void Hydrate(LimitDeleted @event)
    {
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        // Only the LimitId is passed. Matching the limit inside the step is left to RemoveLimit.
        step.RemoveLimit(@event.LimitId);
    }

    private void Hydrate(LimitConditionCreated @event)
    {
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        var field = GetField(@event.FieldId);
        // The condition carries both its own LimitConditionId and the LimitId of the limit it
        // belongs to.
        step.AddLimitCondition(new LimitCondition
        {
            LimitId = @event.LimitId,
            LimitConditionId = @event.LimitConditionId,
            Condition = @event.Condition,
            FieldId = @event.FieldId,
            FieldName = field.Name,
            FieldUnit = field.Unit,
            Operator = @event.Operator,
            Value = @event.Value,
            SiPrefix = @event.SiPrefix
        });
    }
    private void Hydrate(LimitConditionChanged @event)
    {
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        var field = GetField(@event.FieldId);
        // As with limits, the changed condition is rebuilt completely, with field name and unit
        // looked up again.
        step.ChangeLimitCondition(new LimitCondition
        {
            LimitId = @event.LimitId,
            LimitConditionId = @event.LimitConditionId,
            Condition = @event.Condition,
            FieldId = @event.FieldId,
            FieldName = field.Name,
            FieldUnit = field.Unit,
            Operator = @event.Operator,
            Value = @event.Value,
            SiPrefix = @event.SiPrefix
        });
    }
    private void Hydrate(LimitConditionDeleted @event)
    {
        var step = _snapShot.Steps.OfType<IComposerStepWithLimits>().Single(item => item.ComposerStepId == @event.ComposerStepId);
        // Removal is keyed by LimitConditionId alone, within the step found by ComposerStepId.
        step.RemoveLimitCondition(@event.LimitConditionId);
    }

    private void Hydrate(ComposerStepValueChanged @event)
    {
        // A step that exists but is not value-based ignores the event without error. A missing or
        // duplicated id still throws in Single.
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithValueBase step)
            return;
        step.ValueSiPrefix = @event.SiPrefix;
        step.Value = @event.Value;
    }
    
    private void Hydrate(ComposerStepAmplitudeChanged @event)
    {
        // Amplitude, frequency, decade, magnitude and average events change only EIS-type steps.
        // Other step types return unchanged.
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        step.Amplitude = @event.Amplitude;
        step.AmplitudeSiPrefix = @event.SiPrefix;
    }
    
    private void Hydrate(ComposerStepToFrequencyChanged @event)
    {
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        // The To frequency and its SI prefix are stored as a pair, matching the From pair below.
        step.To = @event.Frequency;
        step.ToSiPrefix = @event.SiPrefix;
    }
    
    private void Hydrate(ComposerStepFrequenciesPerDecadeChanged @event)
    {
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        step.FrequenciesPerDecade = @event.FrequenciesPerDecade;
    }
    
    private void Hydrate(ComposerStepOrderMagnitudeChanged @event)
    {
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        step.OrderMagnitude = @event.OrderMagnitude;
    }
    
    private void Hydrate(ComposerStepAverageChanged @event)
    {
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        step.Average = @event.Average;
    }
    
    private void Hydrate(ComposerStepFromFequencyChanged @event)
    {
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepWithEisBase step)
            return;
        step.From = @event.Frequency;
        step.FromSiPrefix = @event.SiPrefix;
    }
    
    private void Hydrate(ComposerStepBandwidthChanged @event)
    {
        // Bandwidth has no type check and is written on whatever step matches the id.
        _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId).Bandwidth = @event.Bandwidth;
    }
    
    private void Hydrate(ComposerStepCurrentRangeChanged @event)
    {
        // The range is applied only to value-based steps. Other step types leave it unchanged,
        // with the same effect as the early returns above.
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is ComposerStepWithValueBase step)
        {
            step.Range = @event.Range;
        }
    }
    
    private void Hydrate(ComposerStepSlewRateChanged @event)
    {
        // The slew rate and its prefix apply only to voltage scan steps. Any other step type
        // returns without change.
        if (_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId) is not ComposerStepVoltageScan step)
            return;
        step.SlewRate = @event.SlewRate;
        step.SlewRateSiPrefix = @event.SiPrefix;
    }
}
