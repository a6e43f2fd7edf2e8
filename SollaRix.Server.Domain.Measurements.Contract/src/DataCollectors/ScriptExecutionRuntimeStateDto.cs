/*
 * Names six script execution runtime states, numbered implicitly from 0.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

public enum ScriptExecutionRuntimeStateDto
{
    Exporting,
    BrokenImport,
    FullQueue,
    FullStorage,
    Deleting,
    NoConnection,
}
