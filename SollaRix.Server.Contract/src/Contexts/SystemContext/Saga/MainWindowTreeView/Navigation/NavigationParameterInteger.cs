/*
 * Pairs a string key with an int value as one navigation datum, usable wherever INavigationData
 * entries are listed for tree navigation.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Navigation;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

public class NavigationParameterInteger : INavigationParameter<int>, INavigationData
{
    public NavigationParameterInteger(string key, int value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; set; }

    public int Value { get; set; }
}
