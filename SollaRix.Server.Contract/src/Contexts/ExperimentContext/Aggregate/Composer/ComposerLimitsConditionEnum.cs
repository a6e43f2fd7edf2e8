/*
 * How limit conditions combine, with Or at 0 and And at 1.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer
{
    public enum ComposerLimitsConditionEnum
    {
        Or,
        And
    }
}
