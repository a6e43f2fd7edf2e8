/*
 * Renders one potentiostatic impedance step as a brace-delimited block of script fields. Setting
 * VoltageValueType re-derives the charge/discharge direction, then hands off to the base
 * implementation. When the block is read, ScriptContent checks ScriptChargeDischargeSet to decide
 * whether a "cd" line appears. The value, range, bandwidth, sweep, record and limit texts come
 * from the base classes and are joined in a fixed order. The precycle, waveform and
 * drift-correction fields are always written as the constant 1.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

/// <summary>
/// Potentiostatic impedance step: a "PEIS" block combining a voltage set value with the EIS sweep
/// settings.
/// </summary>
public class ComposerStepPeis
    : ComposerStepWithEisBase
        , IComposerStepWithVoltageValueType
{
    private VoltageValueTypeEnum _voltageValueType;

    /// <summary>
    /// A new PotentioStaticStateMachine is built for each step instance. The logger reaches only
    /// that state machine.
    /// </summary>
    public ComposerStepPeis(Func<Guid, int> indexResolver, ILogger logger)
        : base(indexResolver, new PotentioStaticStateMachine(logger))
    {
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Potentiostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.PotentiostaticElectricalImpedanceSpectroscopy;

    [Newtonsoft.Json.JsonIgnore] public override string ScriptChargeDischarge { get; protected set; }

    [Newtonsoft.Json.JsonIgnore] public override bool ScriptChargeDischargeSet { get; protected set; }

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            // Resolved each render so a changed voltage value type or connection is reflected.
            var relativeValue = Connection.ScriptConnectionType.ToRelativeSource(Mode, VoltageValueType);

            // Every field line ends with a comma so that the optional cd line, the record line and
            // the limit line can follow. The limit string is the only entry written without a
            // trailing comma, just before the closing brace.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""PEIS"",
			v = "
                                + relativeValue
                                + ScriptValue + @",
			con = """
                                + Connection.ScriptConnectionType + @""",
			range = """
                                + ScriptRange + @""",
			bw = """
                                + ScriptBandwidth + @""","
                                + @"
			eis_amplitude = "
                                + ScriptAmplitude + @",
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

            // Written only when a direction exists; an absolute voltage never gives one.
            if (ScriptChargeDischargeSet)
            {
                // Starts with a newline because the fixed block ends right after a comma, with no
                // line break.
                scriptContent += "\n" +
                                 @"			cd ="""
                                 + ScriptChargeDischarge + @""",";
            }

            // The record line is always written, whatever the direction, and it keeps its own
            // trailing comma.
            scriptContent += "\n" +
                             "			" + ScriptRecordString + ",";

            scriptContent += "\n" +
                             "			" + ScriptLimitString;

            // The closing brace is indented one tab less than the field lines.
            scriptContent += "\n" +
                             @"		}";

            return scriptContent;
        }
    }

    public VoltageValueTypeEnum VoltageValueType
    {
        get => _voltageValueType;
        set
        {
            _voltageValueType = value;
            // Direction depends on the value type, so it is recomputed on every change.
            SetScriptChargeDischarge();
        }
    }

    protected override bool CheckComplete()
    {
        // The base result is stored in IsStepComplete, so the property and the return value always
        // agree.
        IsStepComplete = base.CheckComplete();
        return IsStepComplete;
    }

    /// <summary>
    /// Only a relative voltage derives direction from the sign: negative "d", positive "c", zero none.
    /// </summary>
    protected override void SetScriptChargeDischarge()
    {
        // Example: with Relative and a Value of -0.05, the direction is "d". With Absolute, the
        // direction is empty whatever the Value. Any other enum value also gives empty.
        switch (VoltageValueType)
        {
            case VoltageValueTypeEnum.Absolute:
                ScriptChargeDischarge = string.Empty;
                break;
            case VoltageValueTypeEnum.Relative:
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

        // The base call runs only after ScriptChargeDischarge has been assigned in every branch,
        // so it sees the fresh value.
        base.SetScriptChargeDischarge();
    }
}
