/*
 * Describes a step with mode and type Off: it has no settings, counts as complete from
 * construction and renders a script block holding only its name, id and step_type.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;

public class ComposerStepOff
    : ComposerStepBase
{
    public ComposerStepOff()
    {
        // With no values to fill in, the step starts complete; a later CheckComplete call replaces
        // this with the base result.
        IsStepComplete = true;
    }

    public override ComposerStepModeEnum Mode => ComposerStepModeEnum.Off;

    public override ComposerStepTypeEnum StepType => ComposerStepTypeEnum.Off;

    [Newtonsoft.Json.JsonIgnore]
    public override string ScriptContent
    {
        get
        {
            var scriptContent = "{"
                                + $"	-- Stepname: {Name}, Id: {ComposerStepId}"
                                + @"
			step_type = ""OFF""";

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
