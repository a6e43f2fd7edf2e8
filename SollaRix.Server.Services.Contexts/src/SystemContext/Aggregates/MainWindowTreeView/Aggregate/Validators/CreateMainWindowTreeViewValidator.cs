/*
 * Validator for CreateMainWindowTreeView with an empty constructor. Only rules inherited from
 * CommandValidator apply.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands;


namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators
{
    public class CreateMainWindowTreeViewValidator : CommandValidator<CreateMainWindowTreeView>
    {
        public CreateMainWindowTreeViewValidator() { }
    }
}
