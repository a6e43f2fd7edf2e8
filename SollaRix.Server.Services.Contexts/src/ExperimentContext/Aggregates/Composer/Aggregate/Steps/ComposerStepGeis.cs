/*
 * Describes a galvanostatic impedance-spectroscopy step and renders it as a script text block. It
 * shares the current value type handling of the constant-current step: the setter picks a
 * per-electrode suffix and reruns the charge/discharge choice from the sign of Value.
 * ScriptContent writes the usual connection, range, bandwidth, record and limit lines. It adds the
 * EIS settings from the base class (amplitude, frequency span, frequencies per decade, order of
 * magnitude, averages) plus several fixed entries.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepGeis
    : ComposerStepWithEisBase
        , IComposerStepWithCurrentValueType
{
    private CurrentValueTypeEnum _currentValueType;
    /// <summary>
    /// Suffix written after the current value; empty for Absolute and Relative.
    /// </summary>
    private string _valueTypeExtention = string.Empty;

    /// <summary>
    /// Galvanostatic state machine, as for the constant-current step, but the base is the EIS base
    /// class instead of the limit-and-value base.
    /// </summary>
    public ComposerStepGeis(Func<Guid, int> indexResolver, ILogger logger)
        : base(indexResolver, new GalvanoStaticStateMachine(logger))
    {
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Galvanostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.GalvanostaticElectricalImpedanceSpectroscopy;

    [Newtonsoft.Json.JsonIgnore] public override string ScriptChargeDischarge { get; protected set; }

    [Newtonsoft.Json.JsonIgnore] public override bool ScriptChargeDischargeSet { get; protected set; }

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            var relativeValue = Connection.ScriptConnectionType.ToRelativeSource(Mode, CurrentValueType);

            // Unlike the constant-current block there is no diffcap_dV entry. The eis_* lines
            // follow bw, and geis_limit_V12_amplitude, eis_precycles,
            // eis_record_waveform_up_to_frequency and eis_apply_drift_correction are fixed
            // literals that no property changes.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""GEIS"",
"
                                + $"\t\t\ti = {relativeValue}{ScriptValue}{_valueTypeExtention}," + @"
			con = """
                                + Connection.ScriptConnectionType + @""",
			range = """
                                + ScriptRange + @""",
			bw = """
                                + ScriptBandwidth + @""","
                                + @"
			eis_amplitude = "
                                + ScriptAmplitude + @",
			geis_limit_V12_amplitude = 0.01,
			eis_fstart = "
                                + ScriptFrom + @",
			eis_fend = "
                                + ScriptTo + @",
			eis_fcount_per_ordermagnitude = "
                                + ScriptFrequenciesPerDecade + @",
			eis_ordermagnitude = "
                                + ScriptOrderMagnitude + @",
			eis_averages = "
                                + ScriptAverage + @",
			eis_precycles = 1,
			eis_record_waveform_up_to_frequency = 1,
			eis_apply_drift_correction = 1,"
                                ;

            // The cd entry appears only when the flag is set.
            if (ScriptChargeDischargeSet)
            {
                scriptContent += "\n" +
                                 @"			cd ="""
                                 + ScriptChargeDischarge + @""",";
            }

            scriptContent += "\n" +
                             "			" + ScriptRecordString + ",";

            // The limit string closes the field list with no trailing comma.
            scriptContent += "\n" +
                             "			" + ScriptLimitString;

            scriptContent += "\n" +
                             @"		}";
            return scriptContent;
        }
    }

    public CurrentValueTypeEnum CurrentValueType
    {
        get => _currentValueType;
        set
        {
            _currentValueType = value;
            // Cleared before the switch so a previous electrode suffix is dropped when switching
            // to Absolute or Relative.
            _valueTypeExtention = string.Empty;
            switch (_currentValueType)
            {
                case CurrentValueTypeEnum.Absolute:
                case CurrentValueTypeEnum.Relative:
                    break;
                case CurrentValueTypeEnum.RelativeElectrode1:
                    _valueTypeExtention = " / m1";
                    break;
                case CurrentValueTypeEnum.RelativeElectrode2:
                    _valueTypeExtention = " / m2";
                    break;
                default:
                    // Unnamed enum values throw after the field has been assigned.
                    throw new ArgumentOutOfRangeException();
            }

            // Keeps the cd entry in step with the new type.
            SetScriptChargeDischarge();
        }
    }

    protected override bool CheckComplete()
    {
        IsStepComplete = base.CheckComplete();
        return IsStepComplete;
    }

    protected override void SetScriptChargeDischarge()
    {
        // All four named types use the sign of Value: e.g. -1 gives "d", 2 gives "c" and 0 an
        // empty string.
        switch (CurrentValueType)
        {
            case CurrentValueTypeEnum.Absolute:
            case CurrentValueTypeEnum.Relative:
            case CurrentValueTypeEnum.RelativeElectrode1:
            case CurrentValueTypeEnum.RelativeElectrode2:
                if (Value < 0)
                {
                    ScriptChargeDischarge = "d";
                }
                else if (Value > 0)
                {
                    ScriptChargeDischarge = "c";
                }
                else if (Value == 0)
                {
                    ScriptChargeDischarge = string.Empty;
                }

                break;
            default: ScriptChargeDischarge = string.Empty; break;
        }

        // The base runs after the direction is assigned.
        base.SetScriptChargeDischarge();
    }
}
