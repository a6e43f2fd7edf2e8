/*
 * Two script kinds, Composer (0) and CustomScript (1); ExperimentExecutions declares an identical
 * enum.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions;

public enum ScriptTypeEnum
{
    Composer,
    CustomScript
}
