/*
 * Validator for CreateMainWindowTreeViewInternal that declares no rules of its own. The command's
 * item list is checked only by whatever the CommandValidator base does.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands;


namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators
{
    public class CreateMainWindowTreeViewInternalValidator : CommandValidator<CreateMainWindowTreeViewInternal>
    {
        public CreateMainWindowTreeViewInternalValidator() { }
    }
}
