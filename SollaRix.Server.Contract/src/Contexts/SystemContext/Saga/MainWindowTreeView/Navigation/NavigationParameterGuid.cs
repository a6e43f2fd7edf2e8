/*
 * Pairs a string key with a Guid value as one navigation datum, usable wherever INavigationData
 * entries are listed for tree navigation.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Navigation;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

public class NavigationParameterGuid : INavigationParameter<Guid>, INavigationData
{
    public NavigationParameterGuid(string key, Guid value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; set; }

    public Guid Value { get; set; }
}
