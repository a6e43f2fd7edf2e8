/*
 * Command with no data and no aggregate attribute. It carries only what CommandBase provides.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands
{
    public class CreateMainWindowTreeView : CommandBase
    {
        public CreateMainWindowTreeView() { }
    }
}
