/*
 * Describes a constant-current step and renders it as a text block for a script. Setting the
 * current value type picks a per-electrode suffix and reruns the charge/discharge choice, which
 * reads the sign of Value. Setting the differential capacity or its prefix rebuilds a cached
 * formatted string. ScriptContent reads these cached strings, together with the base-class
 * connection, range, bandwidth, record and limit strings, on every read, so the setters must run
 * before the text is requested.
 */
using System.Globalization;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepConstantCurrent
    : ComposerStepWithLimitAndValueBase
        , IComposerStepWithDifferentialCapacity
        , IComposerStepWithCurrentValueType
{
    /// <summary>
    /// Custom .NET format with at least one integer digit and up to nine decimals, dropping
    /// trailing zeros; e.g. 1.50 prints as "1.5" and 0.0000000001 rounds to "0".
    /// </summary>
    private const string ValueFormat = "#0.#########";
    private CurrentValueTypeEnum _currentValueType;
    private decimal _differentialCapacity;
    private SiPrefixEnum _differentialCapacitySiPrefix;
    /// <summary>
    /// Cached text written after diffcap_dV, rebuilt by both setters below so it tracks whichever
    /// of the pair changed last.
    /// </summary>
    private string _scriptDifferentialCapacity;
    private string _valueTypeExtention = string.Empty;

    public ComposerStepConstantCurrent(Func<Guid, int> indexResolver, ILogger logger)
        : base(indexResolver, new GalvanoStaticStateMachine(logger))
    {
    }

    public decimal DifferentialCapacity
    {
        get => _differentialCapacity;
        set
        {
            _differentialCapacity = value;
            // The number and its prefix are combined here and in the prefix setter, and the result
            // is formatted with the invariant culture so the decimal separator is a dot whatever
            // the server locale.
            _scriptDifferentialCapacity =
                DifferentialCapacitySiPrefix.CalculateToBaseSiUnit(_differentialCapacity).ToString(ValueFormat, CultureInfo.InvariantCulture);
        }
    }

    public SiPrefixEnum DifferentialCapacitySiPrefix
    {
        get => _differentialCapacitySiPrefix;
        set
        {
            _differentialCapacitySiPrefix = value;
            _scriptDifferentialCapacity =
                DifferentialCapacitySiPrefix.CalculateToBaseSiUnit(_differentialCapacity).ToString(ValueFormat, CultureInfo.InvariantCulture);
        }
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Galvanostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.ConstantCurrent;

    [Newtonsoft.Json.JsonIgnore] public override string ScriptChargeDischarge { get; protected set; }

    [Newtonsoft.Json.JsonIgnore] public override bool ScriptChargeDischargeSet { get; protected set; }

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            // Prefix text from the connection type for this mode and value type; it is written
            // directly in front of ScriptValue.
            var relativeValue = Connection.ScriptConnectionType.ToRelativeSource(Mode, CurrentValueType);

            // Fields follow a fixed order, each tab-indented and ended by a comma, and the step
            // name and id share the opening brace's line after "--". With RelativeElectrode1 and a
            // ScriptValue of 0.5, the current line reads i = <prefix>0.5 / m1,.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""CC"",
"
                                + $"\t\t\ti = {relativeValue}{ScriptValue}{_valueTypeExtention}," + @"
			con = """
                                + Connection.ScriptConnectionType + @""",
			range = """
                                + ScriptRange + @""",
			diffcap_dV = "
                                + _scriptDifferentialCapacity + @",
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

            // The limit string is the last entry and, unlike the others, gets no trailing comma
            // before the closing brace.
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
            // Cleared first so an earlier " / m1" or " / m2" does not survive a change back to
            // Absolute or Relative.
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
                    // Values outside the four named members throw here, after the field has
                    // already been assigned.
                    throw new ArgumentOutOfRangeException();
            }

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
        // Every named current type uses the sign of Value: negative gives "d", positive "c" and
        // zero an empty string; e.g. Value -0.2 yields cd ="d" once the flag is set.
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

        base.SetScriptChargeDischarge();
    }
}
