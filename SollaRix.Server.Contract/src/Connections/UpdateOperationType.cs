/*
 * Firmware update operations Init, Erase and Write, numbered 0 to 2.
 */
namespace SollaRix.Server.Contract.Connections
{
    public enum UpdateOperationType
    {
        Init,
        Erase,
        Write,
    }
}
