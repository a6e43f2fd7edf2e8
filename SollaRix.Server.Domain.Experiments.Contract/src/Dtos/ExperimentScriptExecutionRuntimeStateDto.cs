/*
 * Declares six script execution runtime states; ToExperimentDto maps each same-named source state
 * onto these.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public enum ExperimentScriptExecutionRuntimeStateDto
    {
        Exporting = 0,
        BrokenImport = 1,
        FullQueue = 2,
        FullStorage = 3,
        Deleting = 4,
        NoConnection = 5
    }
}
