/*
 * Pairs a string key with a list of Guids as one navigation datum; the constructor keeps the
 * caller's list reference, so later edits to that list show here.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Navigation;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

public class NavigationParameterListGuid : INavigationParameter<IList<Guid>>, INavigationData
{
    public NavigationParameterListGuid(string key, IList<Guid> value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; set; }

    public IList<Guid> Value { get; set; }
}
