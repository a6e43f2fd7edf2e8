/*
 * Builds the application's side menu as a new list of MenuItem objects on every call. The list
 * holds fixed top-level sections, then a System group whose Update entries depend on isLinux, then
 * a Development group only when isDevelopment is true. Entries with IsActive carry a predicate
 * over the current URI and the item, which matches by path prefix or substring. Most Href values
 * have no leading slash, while the predicates test PathAndQuery, which does.
 */
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Menus;
using SollaRix.Server.WebUi.Shared.Navigations;

namespace SollaRix.Server.WebUi.Domains.Navigations.Menus;

public static class NavigationStructure
{
	public static List<MenuItem> GenerateNavMenuStructure(bool isLinux, bool isDevelopment)
	{
		List<MenuItem> menuItems =
		[
			new MenuItem
			{
				// Only the first five top-level entries get hotkeys "1" to "5". Prefix tests are
				// deliberately loose: "/controller" matches both "/controllers" and
				// "/controller/7". The Experiments and Test Scripts predicates split "/script"
				// pages between them. For example, "/script/4/experiment/9" contains
				// "/experiment/", so it marks Experiments and not Test Scripts, while "/script/4"
				// marks only Test Scripts. "/data-view" pages also count as Experiments. Test
				// Cells covers both "/testcell" and "/cellbuild" paths.
				Text = "Dashboard",
				Href = "dashboard",
				Hotkey = "1",
				Icon = FontAwesomeIcon.GaugeHigh,
				IsActive = (uri, item) => item.Href is not null && uri.PathAndQuery.StartsWith("/dashboard"),
			},
			new MenuItem
			{
				Text = "PAT-Testers",
				Href = "controllers",
				Hotkey = "2",
				Icon = FontAwesomeIcon.TachographDigital,
				IsActive = (uri, item) => item.Href is not null && uri.PathAndQuery.StartsWith("/controller"),
			},
			new MenuItem
			{
				Text = "Experiments",
				Href = "experiments",
				Hotkey = "3",
				CssClass = "experiment",
				Icon = FontAwesomeIcon.Flask,
				IsActive = (uri, item) =>
					item.Href is not null && (uri.PathAndQuery.StartsWith("/experiment")
					                          || uri.PathAndQuery.StartsWith("/data-view")
					                          || (uri.PathAndQuery.StartsWith("/script") && uri.PathAndQuery.Contains("/experiment/"))
					                         ),
			},
			new MenuItem
			{
				HasGapBefore = true,
				Text = "Test Scripts",
				Href = "scripts",
				Hotkey = "4",
				Icon = FontAwesomeIcon.Scroll,
				IsActive = (uri, item) => item.Href is not null && uri.PathAndQuery.StartsWith("/script") && (!uri.PathAndQuery.Contains("/experiment/")),
			},
			new MenuItem
			{
				Text = "Test Cells",
				Href = "testcells",
				Hotkey = "5",
				Icon = FontAwesomeIcon.BatteryEmpty,
				IsActive = (uri, item) => item.Href is not null && (uri.PathAndQuery.StartsWith("/testcell") || uri.PathAndQuery.StartsWith("/cellbuild"))
			},
			new MenuItem
			{
				HasGapBefore = true,
				Text = "Inventory",
				Icon = FontAwesomeIcon.Shelves,
				SubItems =
				[
					new()
					{
						// The Inventory parent has no Href and only groups these seven links. They
						// share one icon and set no IsActive of their own.
						Text = "Electrodes",
						Href = "electrodes",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Electrolytes",
						Href = "electrolytes",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Sealing Ring",
						Href = "sealingrings",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Insulation Sleeve",
						Href = "insulationsleeves",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Lower Plunger",
						Href = "lowerplungers",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Upper Plunger",
						Href = "upperplungers",
						Icon = FontAwesomeIcon.LayerGroup,
					},
					new()
					{
						Text = "Material",
						Href = "materials",
						Icon = FontAwesomeIcon.LayerGroup,
					},
				]
			},
			new MenuItem
			{
				Text = "Temperature Control",
				Icon = FontAwesomeIcon.TemperatureList,
				SubItems =
				[
					new()
					{
						// The two prefixes never overlap. "/temperature-control-scripts" does not
						// start with "/temperature-controller", and "/temperature-controllers"
						// does not start with "/temperature-control-script". So only one of these
						// entries matches a given page.
						Text = "T Controllers",
						Href = "temperature-controllers",
						Icon = FontAwesomeIcon.OilTemperature,
						IsActive = (uri, item) => item.Href is not null && uri.PathAndQuery.StartsWith("/temperature-controller"),
					},
					new()
					{
						Text = "T Controller Scripts",
						Href = "temperature-control-scripts",
						Icon = FontAwesomeIcon.OilTemperature,
						IsActive = (uri, item) => item.Href is not null && uri.PathAndQuery.StartsWith("/temperature-control-script"),
					},
				]
			},
			new MenuItem()
			{
				HasGapBefore = true,
				Text = "User Manual",
				Href = "user-manual",
				Icon = FontAwesomeIcon.Book,
			},
		];
		// System is built as a separate variable so its SubItems can be extended by the platform
		// branch below before it is appended to the menu.
		var systemMenuItem = new MenuItem()
			                     {
				                     Text = "System",
				                     Icon = FontAwesomeIcon.Gear,
				                     SubItems =
				                     [
					                     new()
					                     {
						                     // Exports is always the first System entry on both
						                     // platforms.
						                     Text = "Exports",
						                     Href = "exports",
						                     Icon = FontAwesomeIcon.CloudArrowDown,
					                     },
				                     ]
			                     };
		// On Linux, Update becomes a nested group with Automatic and Manual links. Otherwise it is
		// a single link to the Windows update page.
		if (isLinux)
		{
			systemMenuItem.SubItems.Add(new()
			                            {
				                            Text = "Update",
				                            Icon = FontAwesomeIcon.CircleArrowUp,
				                            SubItems =
				                            [
					                            new()
					                            {
						                            // This gives three menu levels: System, then Update,
						                            // then these two links, both under the "update/"
						                            // path.
						                            Text = "Automatic",
						                            Href = "update/automatic",
						                            Icon = FontAwesomeIcon.CircleArrowUp
					                            },
					                            new()
					                            {
						                            Text = "Manual",
						                            Href = "update/manual",
						                            Icon = FontAwesomeIcon.CircleArrowUp
					                            }
				                            ]
			                            });
		}
		else
		{
			// The non-Linux branch adds one Update link with no sub-items.
			systemMenuItem.SubItems.Add(new()
			                            {
				                            Text = "Update",
				                            Icon = FontAwesomeIcon.CircleArrowUp,
				                            Href = "update/windows"
			                            });
		}
		// AddRange appends after the Update entry. The final System order is Exports, Update,
		// Certificates, Server Restart, Factory Reset, then a gap, then Logs and Information.
		systemMenuItem.SubItems.AddRange(
		                                 [
			                                 new()
			                                 {
				                                 // HasGapBefore on Logs visually separates the
				                                 // maintenance actions from the informational pages.
				                                 Text = "Certificates",
				                                 Href = "certificates",
				                                 Icon = FontAwesomeIcon.FileCertificate
			                                 },
			                                 new()
			                                 {
				                                 Text = "Server Restart",
				                                 Href = "serverRestart",
				                                 Icon = FontAwesomeIcon.PowerOff
			                                 },
			                                 new()
			                                 {
				                                 Text = "Factory Reset",
				                                 Href = "factoryReset",
				                                 Icon = FontAwesomeIcon.TriangleExclamation
			                                 },
			                                 new()
			                                 {
				                                 HasGapBefore = true,
				                                 Text = "Logs",
				                                 Href = "logs",
				                                 Icon = FontAwesomeIcon.FileLines
			                                 },
			                                 new()
			                                 {
				                                 Text = "Information",
				                                 Href = "information",
				                                 Icon = FontAwesomeIcon.CircleInfo
			                                 },
		                                 ]);
		// System is added after User Manual and before the optional Development group, so
		// Development, when present, is always last.
		menuItems.Add(systemMenuItem);
		if(isDevelopment)
		{
			// This group is added only when isDevelopment is true, with a gap setting it apart
			// from System.
			menuItems.Add(new()
			              {
				              HasGapBefore = true,
				              Text = "Development",
				              Icon = FontAwesomeIcon.Bug,
				              SubItems =
				              [
					              new()
					              {
						              // The ":dev:" prefixes are literal label text. The collector
						              // debugger Href is written with a leading slash, and the
						              // Background Tasks Href comes from ElNavigationTargets
						              // instead of a literal.
						              Text = "Database",
						              Href = "database",
						              Icon = FontAwesomeIcon.Database
					              },
					              new()
					              {
						              Text = ":dev: Backup and Restore",
						              Href = "backup",
						              Icon = FontAwesomeIcon.Database
					              },
					              new()
					              {
						              Text = ":dev: Script Data",
						              Href = "script-executions",
						              Icon = FontAwesomeIcon.Files
					              },
					              new()
					              {
						              Text = ":dev: Script Data Collector Debugger",
						              Href = "/debugger/collectors",
						              Icon = FontAwesomeIcon.BanBug
					              },
					              new()
					              {
						              Text = ":dev: Background Tasks",
						              Href = ElNavigationTargets.GetBackgroundJobsNavigationPath(),
						              Icon = FontAwesomeIcon.BanBug
					              },
					              new()
					              {
						              Text = ":dev: Web Design Demos",
						              Href = "demo",
						              Icon = FontAwesomeIcon.Browser
					              },
				              ]
			              });
		}
		// The list has nine top-level entries, or ten when isDevelopment adds the Development
		// group.
		return menuItems;
	}
}
