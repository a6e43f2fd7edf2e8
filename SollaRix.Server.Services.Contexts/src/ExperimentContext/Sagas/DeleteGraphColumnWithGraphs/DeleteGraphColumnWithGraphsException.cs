/*
 * An exception type that adds nothing beyond Exception.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs
{
    public class DeleteGraphColumnWithGraphsException: Exception
	{
    }
}
