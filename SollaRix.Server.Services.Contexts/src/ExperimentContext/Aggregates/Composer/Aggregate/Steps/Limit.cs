/*
 * Describes a step limit: a field is compared by an operator against a value with an SI prefix,
 * with optional extra conditions and a target step. ScriptValue holds that value in base SI units.
 * Both the Value and SiPrefix setters recompute it, so the two can be set in either order and the
 * result matches the last pair.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps
{
    public class Limit
    {
        #region variables
        private SiPrefixEnum _siPrefix;
        private double _value;

        #endregion

        #region ctor
        public Limit()
        {
            // Starts with an empty list, so HasLimitConditions is false instead of failing on a
            // new instance.
            LimitConditions = new List<LimitCondition>();
        }
        #endregion

        #region properties
        public Guid LimitId { get; set; }

        public Guid FieldId { get; set; }

        public string? FieldName { get; set; }

        public string? FieldUnit { get; set; }

        public CompareEnum Operator { get; set; }

        /// <summary>
        /// Derived only. The private setter is used solely by the Value and SiPrefix setters.
        /// </summary>
        public decimal ScriptValue { get; private set; }

        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                ScriptValue = SiPrefix.CalculateToBaseSiUnit((decimal)value);
            }
        }

        public bool SwitchNext { get; set; }

        public Guid NextStepId { get; set; }

        public int Loops { get; set; }

        public SiPrefixEnum SiPrefix
        {
            get => _siPrefix;
            set
            {
                _siPrefix = value;
                ScriptValue = value.CalculateToBaseSiUnit((decimal)Value);
            }
        }

        /// <summary>
        /// Loops = 3 with SwitchNext false gives true. Loops = 0, or SwitchNext true, gives false.
        /// </summary>
        public bool IsLoopLimit => Loops != 0 && !SwitchNext;

        public bool HasLimitConditions => LimitConditions.Count > 0;

        public IList<LimitCondition> LimitConditions { get; set; }

        #endregion

    }
}
