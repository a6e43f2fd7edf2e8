using SollaRix.Server.WebUi.Domains.Navigations.Menus;
using SollaRix.Server.WebUi.Shared.Menus;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>The main navigation: what the host and build show, and which entry lights up for a page.</summary>
public class NavigationMenuRulesTests
{
    [Fact]
    public void Update_entry_follows_the_host_and_development_entries_show_only_in_development()
    {
        var linux = NavigationStructure.GenerateNavMenuStructure(isLinux: true, isDevelopment: false);
        var windowsDev = NavigationStructure.GenerateNavMenuStructure(isLinux: false, isDevelopment: true);

        var linuxUpdate = linux.Single(i => i.Text == "System").SubItems[1];
        Assert.Equal(["update/automatic", "update/manual"], linuxUpdate.SubItems.Select(i => i.Href));
        Assert.DoesNotContain(linux, i => i.Text == "Development");

        var windowsUpdate = windowsDev.Single(i => i.Text == "System").SubItems[1];
        Assert.Equal("update/windows", windowsUpdate.Href);
        Assert.Empty(windowsUpdate.SubItems);
        Assert.Equal("Development", windowsDev[^1].Text);
        Assert.Contains(windowsDev[^1].SubItems, i => i.Href == "/debugger/background-tasks");
    }

    [Theory]
    [InlineData("/script/lua/1f7a3c2e-0000-0000-0000-000000000001/experiment/1f7a3c2e-0000-0000-0000-000000000002", "Experiments")]
    [InlineData("/script/lua/1f7a3c2e-0000-0000-0000-000000000001", "Test Scripts")]
    [InlineData("/temperature-controllers", "Temperature Control")]
    [InlineData("/update/manual", "System")]
    public void A_page_lights_up_only_its_own_top_entry(string path, string expected)
    {
        var menu = NavigationStructure.GenerateNavMenuStructure(isLinux: true, isDevelopment: false);

        var active = menu.Where(i => i.IsActiveFor(new Uri(new Uri("http://ui.test"), path))).Select(i => i.Text);

        Assert.Equal([expected], active);
    }
}
