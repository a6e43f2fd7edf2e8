/*
 * Pairs a string key with a string value as one navigation datum, usable wherever INavigationData
 * entries are listed for tree navigation.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Navigation;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

public class NavigationParameterString : INavigationParameter<string>, INavigationData
{
    public NavigationParameterString(string key, string value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; set; }

    public string Value { get; set; }
}
