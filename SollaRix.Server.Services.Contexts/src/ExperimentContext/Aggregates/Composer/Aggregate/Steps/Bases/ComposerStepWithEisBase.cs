/*
 * Adds sweep settings (amplitude, a From–To span, frequencies per decade, average and order of
 * magnitude) to a step that already has electrodes, a value and limits. Amplitude, From and To
 * each pair a magnitude with an SI prefix, and like the delta pairs of ComposerStepBase they
 * reconvert from both stored fields on every assignment. FrequenciesPerDecade, Average and
 * OrderMagnitude are only formatted, with no prefix conversion. Every setter ends by calling
 * CheckComplete, which runs the overridden chain through the limits, the electrode connection and
 * the root check.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepWithEisBase : ComposerStepWithLimitAndValueBase,
        IComposerStepWithEis
    {
        /// <summary>
        /// Declared again here because the private constant of ComposerStepBase is not visible in
        /// derived classes; keeping the two equal keeps all script numbers in one format.
        /// </summary>
        private const string ValueFormat = "#0.#########";
        private decimal _amplitude;
        private SiPrefixEnum _amplitudeSiPrefix;
        private decimal _average;
        private decimal _from;
        private SiPrefixEnum _fromSiPrefix;
        private decimal _orderMagnitude;
        private int _frequenciesPerDecade;

        private decimal _to;
        private SiPrefixEnum _toSiPrefix;

       

        /// <summary>
        /// Passes the index resolver on to the limit handling and the connection on to the
        /// electrode base; no sweep field is set here, so the Script strings stay null until their
        /// setters run.
        /// </summary>
        protected ComposerStepWithEisBase(Func<Guid, int> indexResolver,
            IStateMachineElectrodeConnection connection) : base(indexResolver, connection)
        {
        }

        /// <summary>
        /// The script strings have public setters, so a direct assignment stands only until the
        /// matching property setter runs again and overwrites it.
        /// </summary>
        [JsonIgnore] public string ScriptAmplitude { get; set; }


        [JsonIgnore] public string ScriptFrom { get; set; }


        [JsonIgnore] public string ScriptTo { get; set; }

       
        [JsonIgnore] public string ScriptFrequenciesPerDecade { get; set; }
       
      
        [JsonIgnore] public string ScriptAverage { get; set; }
        [JsonIgnore] public string ScriptOrderMagnitude { get; set; }

        public decimal Amplitude
        {
            get { return _amplitude; }
            set
            {
                _amplitude = value;
                // Reads AmplitudeSiPrefix, so assigning the prefix afterwards reconverts the same
                // magnitude; From and To follow the same pattern with their own prefixes.
                ScriptAmplitude = SiPrefixExtentions.CalculateToBaseSiUnit(AmplitudeSiPrefix, Amplitude)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public SiPrefixEnum AmplitudeSiPrefix
        {
            get { return _amplitudeSiPrefix; }
            set
            {
                _amplitudeSiPrefix = value;
                ScriptAmplitude =
                    SiPrefixExtentions.CalculateToBaseSiUnit(AmplitudeSiPrefix, Amplitude)
                        .ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public decimal From
        {
            get { return _from; }
            set
            {
                _from = value;
                ScriptFrom = SiPrefixExtentions.CalculateToBaseSiUnit(FromSiPrefix, From)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public SiPrefixEnum FromSiPrefix
        {
            get { return _fromSiPrefix; }
            set
            {
                _fromSiPrefix = value;
                ScriptFrom = SiPrefixExtentions.CalculateToBaseSiUnit(FromSiPrefix, From)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public decimal To
        {
            get { return _to; }
            set
            {
                _to = value;
                ScriptTo = SiPrefixExtentions.CalculateToBaseSiUnit(ToSiPrefix, To)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public SiPrefixEnum ToSiPrefix
        {
            get { return _toSiPrefix; }
            set
            {
                _toSiPrefix = value;
                ScriptTo = SiPrefixExtentions.CalculateToBaseSiUnit(ToSiPrefix, To)
                    .ToString(ValueFormat,
                        System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public int FrequenciesPerDecade
        {
            get { return _frequenciesPerDecade; }
            set
            {
                _frequenciesPerDecade = value;
                // The int is formatted with the decimal pattern, which for a whole number gives
                // plain digits: 10 gives "10".
                ScriptFrequenciesPerDecade = FrequenciesPerDecade.ToString(ValueFormat,
                    System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public decimal Average
        {
            get { return _average; }
            set
            {
                _average = value;
                // Formatted straight from the stored number with no prefix conversion, so 1.50
                // becomes "1.5"; OrderMagnitude is handled the same way.
                ScriptAverage = Average.ToString(ValueFormat, System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }

        public decimal OrderMagnitude
        {
            get { return _orderMagnitude; }
            set
            {
                _orderMagnitude = value;
                ScriptOrderMagnitude = OrderMagnitude.ToString(ValueFormat,
                    System.Globalization.CultureInfo.InvariantCulture);
                CheckComplete();
            }
        }
    }
}
