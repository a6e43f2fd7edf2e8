/*
 * Holds one settable flag; as a record class, a change made through any reference is visible to
 * all holders.
 */
namespace SollaRix.Server.WebUi.Shared.Navigations;

public record ElNavigationContext
{
    public bool CancelNavigation { get; set; }
}
