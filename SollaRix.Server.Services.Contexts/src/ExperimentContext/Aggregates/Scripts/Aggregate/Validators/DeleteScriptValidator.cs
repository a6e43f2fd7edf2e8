/*
 * Adds no rules, so DeleteScript is checked only by whatever CommandValidator itself defines.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class DeleteScriptValidator : CommandValidator<DeleteScript>
{
}
