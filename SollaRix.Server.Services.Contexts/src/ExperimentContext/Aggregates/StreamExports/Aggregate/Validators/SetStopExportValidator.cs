/*
 * Validator for SetStopExport that declares no rules, leaving only what the CommandValidator base
 * defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate.Validators
{
    public class SetStopExportValidator
        : CommandValidator<SetStopExport>
    {
        public SetStopExportValidator()
        {
        }
    }
}
