/*
 * Numbers the experiment-related transition targets from 0 to 4, starting with Experiments and
 * ending with exports.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Sagas.MainWindowTreeView;

public enum ExperimentTransitionEnum
{
    Experiments = 0,
    ExperimentDetails = 1,
    CellGroupDescription = 2,
    ExperimentComposer = 3,
    ExperimentExports = 4

}
