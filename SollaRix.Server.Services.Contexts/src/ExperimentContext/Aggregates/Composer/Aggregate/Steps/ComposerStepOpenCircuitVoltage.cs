/*
 * Describes an open-circuit-voltage step that has no set value. It renders a script block with its
 * name and id, step_type, and the record and limit strings from the limit base class, and reports
 * completeness as the base class judges it.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepOpenCircuitVoltage
    : ComposerStepWithLimitBase
{
    public ComposerStepOpenCircuitVoltage(Func<Guid, int> indexResolver)
        : base(indexResolver)
    {
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Potentiostat;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.OpenCircuitVoltage;

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            // There are no connection, range or bandwidth lines, and the limit string comes last
            // with no trailing comma.
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""OCV"","
                                + @"
			" + ScriptRecordString + ","
                                + @"
			" + ScriptLimitString;

            scriptContent += "\n" +
                             @"		}";
            return scriptContent;
        }
    }

    protected override bool CheckComplete()
    {
        IsStepComplete = base.CheckComplete();
        return IsStepComplete;
    }
}
