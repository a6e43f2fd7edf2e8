/*
 * Defines two experiment states; Open is zero, so it is the default.
 */
namespace SollaRix.Server.Domain.Experiments.Definition.Models;

public enum ExperimentState
{
    Open,
    Deleting
}
