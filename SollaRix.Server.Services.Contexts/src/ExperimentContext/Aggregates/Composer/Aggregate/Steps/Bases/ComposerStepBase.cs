/*
 * Holds the settings shared by every composer step and turns them into text for a measurement
 * script. Each magnitude and its SI prefix share one private script string. Whichever member of
 * the pair is set, the setter reconverts the stored magnitude with the stored prefix through
 * SiPrefixExtentions.CalculateToBaseSiUnit and formats the result with the invariant culture, so
 * the pair can be assigned in either order. ScriptRecordString joins the four delta strings into
 * one record clause for derived classes, and CheckComplete is the root of a completion check that
 * derived classes extend.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using Newtonsoft.Json;
using ComposerStepModeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerStepModeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepBase : IComposerStep
    {
        /// <summary>
        /// Prints at least one integer digit and at most nine decimals, dropping trailing zeros:
        /// 12.50 gives "12.5", 3 gives "3", and 0.0000000004 rounds to "0".
        /// </summary>
        private const string ValueFormat = "#0.#########";
      

        /// <summary>
        /// Raw magnitudes as entered, each paired with the prefix field that follows it; the
        /// base-unit text built from each pair lives in the matching private Script property.
        /// </summary>
        private decimal _deltaCurrentIMilliAmpere;
        private SiPrefixEnum _deltaCurrentIMilliAmperePrefix;
        private decimal _deltaVoltageV12;
        private SiPrefixEnum _deltaVoltageV12Prefix;
        private decimal _deltaVoltageV1R;
        private SiPrefixEnum _deltaVoltageV1RPrefix;
        private decimal _deltaVoltageV2R;
        private SiPrefixEnum _deltaVoltageV2RPrefix;
        public abstract ComposerStepModeEnum Mode { get; }

        public abstract ComposerStepTypeEnum StepType { get; }

        /// <summary>
        /// Excluded from JSON because it is built entirely from the delta strings; with
        /// ScriptDeltaV12 at "0.5" and the others at their initial "0" it reads "record = {V12 =
        /// 0.5, V1R = 0, V2R = 0, i = 0}".
        /// </summary>
        [JsonIgnore]
        protected string ScriptRecordString
        {
            get
            {
                return "record = {" +
                       "V12 = " + ScriptDeltaV12 + ", " +
                       "V1R = " + ScriptDeltaV1R + ", " +
                       "V2R = " + ScriptDeltaV2R + ", " +
                       "i = " + ScriptDeltaCurrent + "}";
            }
        }

        public abstract string ScriptContent { get; }


        /// <summary>
        /// Maps Bandwidth to the lowercase keyword written into the script; a value outside the
        /// three named members throws ArgumentOutOfRangeException when this is read, not when
        /// Bandwidth is assigned.
        /// </summary>
        [JsonIgnore]
        public string ScriptBandwidth
        {
            get
            {
                switch (Bandwidth)
                {
                    case BandwidthEnum.Slow:
                        return "slow";
                    case BandwidthEnum.Medium:
                        return "medium";
                    case BandwidthEnum.Fast:
                        return "fast";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public BandwidthEnum Bandwidth { get; set; }

        public Guid ComposerStepId { get; set; }
        public string Name { get; set; }
        public bool IsStepComplete { get; set; }
        public bool WasStepComplete { get; set; }

        public decimal DeltaVoltageV12
        {
            get { return _deltaVoltageV12; }
            // The value setter reads the stored prefix and the prefix setter reads the stored
            // value, so the script text is correct whichever of the two is assigned last; V1R, V2R
            // and the current repeat the same pattern.
            set
            {
                _deltaVoltageV12 = value;
                ScriptDeltaV12 = SiPrefixExtentions.CalculateToBaseSiUnit(DeltaVoltageV12Prefix, value)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public SiPrefixEnum DeltaVoltageV12Prefix
        {
            get { return _deltaVoltageV12Prefix; }
            set
            {
                _deltaVoltageV12Prefix = value;
                ScriptDeltaV12 = SiPrefixExtentions.CalculateToBaseSiUnit(value, DeltaVoltageV12)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public decimal DeltaVoltageV1R
        {
            get { return _deltaVoltageV1R; }
            set
            {
                _deltaVoltageV1R = value;
                ScriptDeltaV1R = SiPrefixExtentions.CalculateToBaseSiUnit(DeltaVoltageV1RPrefix, value)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public SiPrefixEnum DeltaVoltageV1RPrefix
        {
            get { return _deltaVoltageV1RPrefix; }
            set
            {
                _deltaVoltageV1RPrefix = value;
                ScriptDeltaV1R = SiPrefixExtentions.CalculateToBaseSiUnit(value, DeltaVoltageV1R)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public decimal DeltaVoltageV2R
        {
            get { return _deltaVoltageV2R; }
            set
            {
                _deltaVoltageV2R = value;
                ScriptDeltaV2R = SiPrefixExtentions.CalculateToBaseSiUnit(DeltaVoltageV2RPrefix, value)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public SiPrefixEnum DeltaVoltageV2RPrefix
        {
            get { return _deltaVoltageV2RPrefix; }
            set
            {
                _deltaVoltageV2RPrefix = value;
                ScriptDeltaV2R = SiPrefixExtentions.CalculateToBaseSiUnit(value, DeltaVoltageV2R)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Converted through DeltaCurrentIMilliAmperePrefix like the voltage pairs; the result
        /// becomes the i field of ScriptRecordString.
        /// </summary>
        public decimal DeltaCurrentIMilliAmpere
        {
            get { return _deltaCurrentIMilliAmpere; }
            set
            {
                _deltaCurrentIMilliAmpere = value;
                ScriptDeltaCurrent = SiPrefixExtentions.CalculateToBaseSiUnit(DeltaCurrentIMilliAmperePrefix, value)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public SiPrefixEnum DeltaCurrentIMilliAmperePrefix
        {
            get { return _deltaCurrentIMilliAmperePrefix; }
            set
            {
                _deltaCurrentIMilliAmperePrefix = value;
                ScriptDeltaCurrent = SiPrefixExtentions.CalculateToBaseSiUnit(value, DeltaCurrentIMilliAmpere)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        /// Has no prefix and no script string, and ScriptRecordString does not include it.
        /// </summary>
        public decimal DeltaTimeInSeconds { get; set; }

        /// <summary>
        /// These start as "0" so ScriptRecordString has numeric fields before any delta setter
        /// runs; being private, they are not serialized by Newtonsoft.Json by default and are
        /// rebuilt whenever the public setters are assigned.
        /// </summary>
        private string ScriptDeltaV12 { get; set; } = "0";

        private string ScriptDeltaV1R { get; set; } = "0";

        private string ScriptDeltaV2R { get; set; } = "0";

        private string ScriptDeltaCurrent { get; set; } = "0";

        public int PositionInList { get; set; }
        /// <summary>
        /// Root of the completion chain: each override ANDs its own condition with this result, so
        /// the root adds no requirement of its own.
        /// </summary>
        protected virtual bool CheckComplete()
        {
            return true;
        }
    }
}
