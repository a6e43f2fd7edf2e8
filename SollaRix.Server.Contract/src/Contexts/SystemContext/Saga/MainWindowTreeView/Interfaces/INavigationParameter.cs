/*
 * A keyed, typed navigation value that can be held as INavigationData.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces
{
    public interface INavigationParameter<T> : INavigationData
    {
        string Key { get; set; }
        T Value { get; set; }
    }
}
