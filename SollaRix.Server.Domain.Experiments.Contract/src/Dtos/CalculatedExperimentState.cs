/*
 * Declares five experiment states with fixed integer values zero through four.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public enum CalculatedExperimentState
    {
        Creation = 0,
        Starting = 1,
        Running = 2,
        Finished = 3,
        Deleting = 4
    }
}
