/*
 * Declares no rules; a ScriptCopyAsyncFinish command gets only the checks that CommandValidator
 * defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class ScriptCopyAsyncFinishValidator : CommandValidator<ScriptCopyAsyncFinish>
{
}
