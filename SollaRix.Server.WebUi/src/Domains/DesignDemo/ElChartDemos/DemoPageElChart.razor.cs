/*
 * Renders a demo page at /demo/elchart that shows chart demo components in a tab panel, one
 * component per tab. BuildRenderTree writes a heading and an inline style block, then an
 * HxTabPanel whose child content comes from RenderTabs. RenderTabs adds a fixed "Synchronized"
 * tab, then one tab for each entry in FurtherTabs, in array order. Each tab's content is a
 * fragment from TabContent that renders one demo component with no parameters.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElChartDemos;

[Route("/demo/elchart")]
public class DemoPageElChart : ComponentBase
{
	/// <summary>
	/// The panel's InitialActiveTabId and the Synchronized tab's Id both use this value, so the
	/// panel opens on that tab.
	/// </summary>
	private const string ActiveTabId = "active";

	private const string PageStyle = "<style>\n\t.h-400 {\n\t\theight: 400px;\n\t}\n\n\t.big-chart {\n\t\theight: 800px;\n\n\t\t& > div {\n\t\t\theight: 100%;\n\t\t}\n\t}\n</style>\n\n";

	/// <summary>
	/// The fragments are built once, in a static field, and reused on every render. Entry order is
	/// the order of the tabs after Synchronized.
	/// </summary>
	private static readonly (string Title, RenderFragment Content)[] FurtherTabs =
	[
		("Show Zero", TabContent<DemoPageElChartShowZero>()),
		("Time Format", TabContent<DemoPageElChartTimeFormat>()),
		("Invalid Log Values", TabContent<DemoPageElChartInvalidLogValues>()),
		("Text Labels", TabContent<DemoPageElChartTextLabels>()),
		("Known Text Labels", TabContent<DemoPageElChartKnownTextLabels>()),
		("NaN On X", TabContent<DemoPageElChartNaNOnX>()),
		("Static Demo Data From File", TabContent<DemoPageElChartStaticDemoDataFromFile>()),
		("Very Simple + Auto Marker", TabContent<DemoPageElChartVerySimple>()),
		("Simple", TabContent<DemoPageElChartSimple>()),
		("Quadrupel", TabContent<DemoPageElChartQuadrupel>()),
		("Static Demo Data With Live Point", TabContent<DemoPageElChartStaticDemoDataWithLivePoint>()),
		("Static Demo Data", TabContent<DemoPageElChartStaticDemoData>()),
		("Gap Demo", TabContent<DemoPageElChartGapDemo>()),
		("Line Types", TabContent<DemoPageElChartLineTypes>()),
		("Unsorted Data And Aspect Ratio", TabContent<DemoPageElChartUnsortedDataAndAspectRatio>()),
		("Log", TabContent<DemoPageElChartLog>()),
		("Abs", TabContent<DemoPageElChartAbs>()),
		("Inverted", TabContent<DemoPageElChartInverted>()),
		("Static Demo Data Events", TabContent<DemoPageElChartStaticDemoDataEvents>()),
	];

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h2>Demo Page</h2>\n\n");
		builder.AddMarkupContent(1, PageStyle);
		builder.OpenComponent<HxTabPanel>(2);
		builder.AddComponentParameter(3, "InitialActiveTabId", ActiveTabId);
		builder.AddComponentParameter(4, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderTabs);
		builder.CloseComponent();
	}

	private static void RenderTabs(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxTab>(0);
		builder.AddComponentParameter(1, "Id", ActiveTabId);
		builder.AddComponentParameter(2, "Title", "Synchronized");
		builder.AddComponentParameter(3, "Visible", true);
		builder.AddAttribute(4, "Content", TabContent<DemoPageElChartSynchronized>());
		builder.CloseComponent();

		// Every loop pass reuses sequence numbers 5 to 7; Blazor sequence numbers mark positions
		// in code, not instances. These tabs get no Id.
		foreach (var (title, content) in FurtherTabs)
		{
			builder.OpenComponent<HxTab>(5);
			builder.AddComponentParameter(6, "Title", title);
			builder.AddAttribute(7, "Content", content);
			builder.CloseComponent();
		}
	}

	/// <summary>
	/// The returned fragment opens TComponent and closes it at once, passing no parameters.
	/// </summary>
	private static RenderFragment TabContent<TComponent>() where TComponent : IComponent
	{
		return builder =>
		{
			builder.OpenComponent<TComponent>(0);
			builder.CloseComponent();
		};
	}
}
