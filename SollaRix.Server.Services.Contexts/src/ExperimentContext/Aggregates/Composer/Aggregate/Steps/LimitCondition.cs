/*
 * Holds one extra condition on a limit, tied to it by LimitId. It uses the same rule as Limit:
 * ScriptValue is recomputed in base SI units whenever Value or SiPrefix is set.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class LimitCondition
{
    public Guid LimitId { get; set; }

    public Guid LimitConditionId { get; set; }

    public ComposerLimitsConditionEnum Condition { get; set; }

    public Guid FieldId { get; set; }

    public string? FieldName { get; set; }

    public string? FieldUnit { get; set; }

    public CompareEnum Operator { get; set; }

    #region variables

    private SiPrefixEnum _siPrefix;
    private double _value;

    #endregion

    /// <summary>
    /// Private setter. It changes only through the two setters below.
    /// </summary>
    public decimal ScriptValue { get; private set; }

    public double Value
    {
        get => _value;
        set
        {
            _value = value;
            // Uses the prefix as it stands now. A later SiPrefix assignment recomputes it.
            ScriptValue = SiPrefix.CalculateToBaseSiUnit((decimal)value);
        }
    }

    public SiPrefixEnum SiPrefix
    {
        get => _siPrefix;
        set
        {
            _siPrefix = value;
            ScriptValue = value.CalculateToBaseSiUnit((decimal)Value);
        }
    }
}
