/*
 * Declares two experiment states: Open at zero and Deleting at one.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public enum ExperimentStateDto
    {
        Open = 0,
        Deleting = 1
    }
}
