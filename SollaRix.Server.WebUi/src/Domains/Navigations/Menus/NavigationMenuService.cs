/*
 * Builds the navigation menu on the first call and caches it on this service instance. The build
 * depends on the host operating system and the development flag. Later calls return the same list
 * object.
 */
using SollaRix.Server.WebUi.Shared.Menus;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.Services;

namespace SollaRix.Server.WebUi.Domains.Navigations.Menus;

public class NavigationMenuService
{
	private readonly HelperService _helperService;
	private List<MenuItem> _menuItems;

	public NavigationMenuService(
		HelperService helperService)
	{
		_helperService = helperService;
	}

	public async Task<List<MenuItem>> GetMenuItemsAsync()
	{
		if (_menuItems is null)
		{
			// The OS check runs only on the first call. Its result decides whether the System
			// group gets the Linux or the Windows update entries.
			var isLinux = await _helperService.IsLinuxAsync().ConfigureAwait(false);
			var isDevelopment = Program.IsDevelopment;
			_menuItems = NavigationStructure.GenerateNavMenuStructure(isLinux, isDevelopment);
		}
		return _menuItems;
	}
}
