/*
 * Empty capability class whose type alone marks the ability.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities
{
    public class ExecuteScriptCapability : ICapability
    {
    }
}
