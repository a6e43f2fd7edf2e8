/*
 * States of a script output import: in progress, done or canceled.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public enum IntegrationScriptExecutionOutputImportState
    {
        InProgress,
        Done,
        Canceled
    }
}
