/*
 * A command type that adds no members to CommandBase.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs
{
    public class DeleteGraphColumnWithGraph : CommandBase
	{
    }
}
