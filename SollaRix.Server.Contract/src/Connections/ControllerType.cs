/*
 * Controller model kinds, implicitly numbered with Unknown at 0.
 */
namespace SollaRix.Server.Contract.Connections
{
    public enum ControllerType
    {
        Unknown,
        I16,
        X,
        Test,
    }
}
