/*
 * Serves a fixed page that sets the page title and shows a ButtonBox with its button hidden. The
 * box's message tells the user to download and install the msi package from an external page,
 * given both as a Href link and as a link button.
 */
using SollaRix.Server.WebUi.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Pages;

[Route("/update/windows")]
public class WindowsUpdate : ComponentBase
{
	private const string PageTitle = "Windows Update";
	private const string DownloadPage = "https://www.vendor.example/support/software";

	/// <summary>
	/// Returns the same path as the Route attribute, so links built from it reach this page; the
	/// two must change together.
	/// </summary>
	public static string BuildNavigationPath() => "/update/windows";

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, PageTitle)));
		builder.CloseComponent();
		builder.AddMarkupContent(3, "\n\n");

		builder.OpenComponent<ButtonBox>(4);
		builder.AddComponentParameter(5, "Title", PageTitle);
		builder.AddComponentParameter(6, "Width", "60%");
		builder.AddComponentParameter(7, "ShowButton", false);
		// The context fragment handed to MessageWrapper is ignored, and the message content is
		// written directly.
		builder.AddAttribute(8, "MessageWrapper", (RenderFragment<RenderFragment>)(context => message =>
		{
			message.AddMarkupContent(9, "\n\t\tYou can find the latest version on the following page ");
			message.OpenComponent<Href>(10);
			message.AddComponentParameter(11, "Link", DownloadPage);
			message.CloseComponent();
			message.AddMarkupContent(12, "<br>\n\t\tJust download the msi package and install it.<br>\n\t\t");
			message.OpenComponent<ElLinkButton>(13);
			message.AddComponentParameter(14, "CssClass", "mt-3");
			message.AddComponentParameter(15, "Text", "Go to Webpage");
			message.AddComponentParameter(16, "NavigationPath", DownloadPage);
			message.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
