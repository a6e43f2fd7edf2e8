/*
 * Adds a set value with an SI prefix and a current range to an electrode step and turns both into
 * script text. Value and ValueSiPrefix each recompute ScriptValue from both stored fields, then
 * call SetScriptChargeDischarge and CheckComplete in that order. Range maps to a fixed range
 * keyword and does not trigger the completion check.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepWithValueBase : ComposerStepWithElectrodesBase, IComposerStepWithValue
    {
        private const string ValueFormat = "#0.#########";
        private CurrentRangeEnum _range;
        private decimal _value;
        private SiPrefixEnum _valueSiPrefix;


        /// <summary>
        /// Empty by default; derived classes can override it or set it, and
        /// SetScriptChargeDischarge compares it with the empty string.
        /// </summary>
        [JsonIgnore]
        public virtual string ScriptChargeDischarge { get; protected set; } = string.Empty;

        protected ComposerStepWithValueBase(IStateMachineElectrodeConnection connection) : base(connection)
        {
        }

        [JsonIgnore] public virtual bool ScriptChargeDischargeSet { get; protected set; }
        [JsonIgnore] public string ScriptValue { get; private set; }

        [JsonIgnore] public string ScriptRange { get; private set; }

        public decimal Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ScriptValue = SiPrefixExtentions.CalculateToBaseSiUnit(ValueSiPrefix, _value)
                    .ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture);
                // Overrides of SetScriptChargeDischarge run here on every change of value or
                // prefix, before the completion check.
                SetScriptChargeDischarge();
                CheckComplete();
            }
        }

        public SiPrefixEnum ValueSiPrefix
        {
            get { return _valueSiPrefix; }
            set
            {
                _valueSiPrefix = value;
                ScriptValue = SiPrefixExtentions.CalculateToBaseSiUnit(ValueSiPrefix, _value)
                    .ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture);

                SetScriptChargeDischarge();
                CheckComplete();
            }
        }


        public CurrentRangeEnum Range
        {
            get { return _range; }
            // The field is stored before mapping, so an unknown enum value leaves _range set while
            // SetScriptRange throws and ScriptRange keeps its previous text; ScriptRange is null
            // until Range is first assigned.
            set
            {
                _range = value;
                SetScriptRange();
            }
        }

        private void SetScriptRange()
        {
            // For example, MilliAmpere10 gives "10mA" and AutoRange gives "auto".
            switch (_range)
            {
                case CurrentRangeEnum.AutoRange:
                    ScriptRange = "auto";
                    break;
                case CurrentRangeEnum.MicroAmpere100:
                    ScriptRange = "0.1mA";
                    break;
                case CurrentRangeEnum.MilliAmpere1:
                    ScriptRange = "1mA";
                    break;
                case CurrentRangeEnum.MilliAmpere10:
                    ScriptRange = "10mA";
                    break;
                case CurrentRangeEnum.MilliAmpere100:
                    ScriptRange = "100mA";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// The flag becomes true once ScriptChargeDischarge holds any non-empty text; a null text
        /// also counts as set, since only equality with the empty string is tested.
        /// </summary>
        protected virtual void SetScriptChargeDischarge()
        {
            ScriptChargeDischargeSet = ScriptChargeDischarge != string.Empty;
        }
    }
}
