/*
 * Describes a constant-voltage step and renders it as a script text block. Its value type feeds
 * both the prefix placed before the voltage and the charge/discharge choice, and changing it
 * reruns that choice. ScriptContent then combines these with the connection, range, bandwidth,
 * record and limit strings from the base classes on every read.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepConstantVoltage
    : ComposerStepWithLimitAndValueBase
        , IComposerStepWithVoltageValueType
{
    private VoltageValueTypeEnum _voltageValueType;

    /// <summary>
    /// Uses a potentiostatic state machine, unlike the current-controlled steps.
    /// </summary>
    public ComposerStepConstantVoltage(Func<Guid, int> indexResolver, ILogger logger)
        : base(indexResolver, new PotentioStaticStateMachine(logger))
    {
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Potentiostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.ConstantVoltage;

    [Newtonsoft.Json.JsonIgnore] public override string ScriptChargeDischarge { get; protected set; }

    [Newtonsoft.Json.JsonIgnore] public override bool ScriptChargeDischargeSet { get; protected set; }

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            // Prefix chosen from the connection type for potentiostat mode and this voltage type;
            // unlike the current steps, no per-electrode suffix follows the value.
            var relativeValue = Connection.ScriptConnectionType.ToRelativeSource(Mode, VoltageValueType);

            // Same field order as the constant-current step but without diffcap_dV; e.g. a
            // ScriptValue of 3.2 produces v = <prefix>3.2,.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""CV"",
			v = "
                                + relativeValue
                                + ScriptValue
                                + @",
			con = """
                                + Connection.ScriptConnectionType + @""",
			range = """
                                + ScriptRange + @""",
			bw = """
                                + ScriptBandwidth + @""","
                                ;

            if (ScriptChargeDischargeSet)
            {
                scriptContent += "\n" +
                                 @"			cd ="""
                                 + ScriptChargeDischarge + @""",";
            }

            scriptContent += "\n" +
                             "			" + ScriptRecordString + ",";

            // Last entry, written without a trailing comma.
            scriptContent += "\n" +
                             "			" + ScriptLimitString;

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
            // Rerun because the direction rule depends on the value type.
            SetScriptChargeDischarge();
        }
    }

    protected override bool CheckComplete()
    {
        IsStepComplete = base.CheckComplete();
        return IsStepComplete;
    }

    /// <summary>
    /// Only a relative voltage carries a direction from its sign; an absolute one never writes
    /// one.
    /// </summary>
    protected override void SetScriptChargeDischarge()
    {
        switch (VoltageValueType)
        {
            case VoltageValueTypeEnum.Absolute:
                ScriptChargeDischarge = string.Empty;
                break;
            // Value 0.1 gives "c", -0.1 gives "d" and 0 an empty string.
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
            // Types not named above get no direction.
            default: ScriptChargeDischarge = string.Empty; break;
        }

        // Called last so the base sees the freshly assigned direction.
        base.SetScriptChargeDischarge();
    }
}
