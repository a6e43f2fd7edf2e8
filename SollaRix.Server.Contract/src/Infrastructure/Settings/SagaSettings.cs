/*
 * Saga settings; SagaBase uses RestoreRequired as its starting RestoreRunning value.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings;

public class SagaSettings
{
    public bool RestoreRequired { get; set; }
}
