/*
 * Describes a voltage-scan step whose script block carries a value v and a slope taken from the
 * slew rate. Setting the slew rate or its prefix rebuilds the formatted slope text and rechecks
 * completeness. The slew-rate setter also reruns the charge/discharge choice, which here depends
 * only on the rate's sign. ScriptContent combines these with the base class's connection, range,
 * bandwidth, record and limit strings on each read.
 */
using System.Globalization;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepVoltageScan
    : ComposerStepWithLimitAndValueBase
        , IComposerStepWithVoltageValueType
{
    private const string ValueFormat = "#0.#########";
    private decimal _slewRate;
    private SiPrefixEnum _slewRateSiPrefix;
    private VoltageValueTypeEnum _voltageValueType;

    public ComposerStepVoltageScan(Func<Guid, int> indexResolver, ILogger logger)
        : base(indexResolver, new PotentioStaticStateMachine(logger))
    {
    }

    /// <summary>
    /// Formatted slope text, rebuilt by both setters below; being publicly settable, any value
    /// assigned directly is replaced on the next setter call.
    /// </summary>
    public string ScriptSlewRate { get; set; }

    public decimal SlewRate
    {
        get => _slewRate;
        set
        {
            _slewRate = value;
            // Formatted with the invariant culture and up to nine decimals; e.g. a scaled value of
            // 0.050 prints as "0.05".
            ScriptSlewRate = SlewRateSiPrefix.CalculateToBaseSiUnit(SlewRate).ToString(ValueFormat, CultureInfo.InvariantCulture);
            // Direction follows the sign of the rate, so it is recomputed whenever the rate
            // changes.
            SetScriptChargeDischarge();
            CheckComplete();
        }
    }

    public SiPrefixEnum SlewRateSiPrefix
    {
        get => _slewRateSiPrefix;
        set
        {
            _slewRateSiPrefix = value;
            ScriptSlewRate = SlewRateSiPrefix.CalculateToBaseSiUnit(SlewRate).ToString(ValueFormat, CultureInfo.InvariantCulture);
            CheckComplete();
        }
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Potentiostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.VoltageScan;

    [Newtonsoft.Json.JsonIgnore] public override string ScriptChargeDischarge { get; protected set; }

    [Newtonsoft.Json.JsonIgnore] public override bool ScriptChargeDischargeSet { get; protected set; }

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            var relativeValue = Connection.ScriptConnectionType.ToRelativeSource(Mode, VoltageValueType);

            // Here diffcap_dV is a fixed literal rather than a property as in the constant-current
            // step, and slope sits right after v.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""VS"",
			v = "
                                + relativeValue
                                + ScriptValue + @",
			slope = "
                                + ScriptSlewRate + @",
			con = """
                                + Connection.ScriptConnectionType + @""",
			range = """
                                + ScriptRange + @""",
			diffcap_dV = 0.001,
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
        // Only feeds the prefix in ScriptContent; direction does not depend on it, so nothing is
        // rerun.
        set => _voltageValueType = value;
    }

    protected override bool CheckComplete()
    {
        IsStepComplete = base.CheckComplete();
        return IsStepComplete;
    }

    protected override void SetScriptChargeDischarge()
    {
        // Zero and negative rates both give "d"; e.g. 0.01 gives "c", while 0 and -0.01 give "d".
        if (SlewRate > 0)
        {
            ScriptChargeDischarge = "c";
        }
        else
        {
            ScriptChargeDischarge = "d";
        }

        base.SetScriptChargeDischarge();
    }
}
