/*
 * Holds the entity name that the experiment commands pass to their EntityInformation attribute,
 * keeping one shared string.
 */
namespace SollaRix.Server.Domain.Experiments.Contract;

public class ExperimentConstants
{
    public const string ExperimentEntityName = "Experiment";
}
