/*
 * Renders the home page of an administration UI from one cascaded controller object, with no data
 * loading of its own. While Controller is null, only the title, the main heading and a hint line
 * appear. Once it is set, the page shows a controller card for its embedded computer, then one
 * card per coupled server or a placeholder card when there are none. Below that come channel
 * cards, split into non-mainboard channels and mainboards and each sorted by name, and finally one
 * card per temperature controller. Action buttons are placed as child components without any
 * page-side handling.
 */
using System.Linq;
using NorraVio.Core.Extensions;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Domains.Channels;
using NorraVio.WebUi.Domains.Server;
using NorraVio.WebUi.Domains.Systems;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace NorraVio.WebUi.Pages;

/// <summary>
/// Both the root path and /home resolve to this same page.
/// </summary>
[Route("/")]
[Route("/home")]
public class Home : ComponentBase
{
	/// <summary>
	/// Supplied by an ancestor cascading value. The page never assigns it and reads it anew on each
	/// render, and it may be null, which the render path checks before using most members.
	/// </summary>
	[CascadingParameter]
	protected CompleteControllerDto Controller { get; set; }

	/// <summary>
	/// Builds the whole page on every render. Each sequence number marks one fixed position in this
	/// method, and the renderer diffs successive renders by these numbers. A position keeps its
	/// number even when emitted repeatedly inside a loop, and changing the numbers alters how old
	/// and new output are matched.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElPageTitle>(0);
		__builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
		    __builder2.AddContent(2, "Home");
		}));
		__builder.CloseComponent();
		__builder.AddMarkupContent(3, "\n\n");
		__builder.OpenElement(4, "h1");
		__builder.AddContent(5, "PAT-Tester Administration Page - ");
		// Null-conditional access keeps the heading renderable while Controller or its
		// EmbeddedComputer is null; the hostname part is then simply empty.
		__builder.AddContent(6, Controller?.EmbeddedComputer?.Hostname);
		__builder.CloseElement();
		__builder.AddMarkupContent(7, "\n\nPlease use the navigation for administrative tasks.\n\n\n");
		// Everything below depends on Controller; without it the page ends after the hint text, so
		// no card, channel or button appears.
		if (Controller != null)
		{
			__builder.OpenElement(8, "h3");
			__builder.AddAttribute(9, "class", "home__h3");
			__builder.AddContent(10, "PAT-Tester");
			// The heading gets at most one suffix: "-i-16" for I16, "-x" for X8, and none
			// for any other tester type.
			__builder.AddContent(11, Controller.TesterType == TesterTypeDto.I16 ? "-i-16" : "");
			__builder.AddContent(12, Controller.TesterType == TesterTypeDto.X8 ? "-x" : "");
			__builder.CloseElement();
			__builder.OpenElement(13, "div");
			__builder.AddAttribute(14, "class", "home__container-server-controller");
			// The controller card is left out entirely when no embedded computer is reported,
			// while the server and channel sections still render.
			if (Controller.EmbeddedComputer != null)
			{
			    // Captured by the body and footer templates, which run later when HxCard renders
			    // them, so they read this local rather than walking Controller again.
			    var pc = Controller.EmbeddedComputer;
			    __builder.OpenComponent<HxCard>(15);
			    __builder.AddComponentParameter(16, "CssClass", "home__card-controller");
			    __builder.AddAttribute(17, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<HxCardTitle>(18);
			        __builder2.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.AddContent(20, "Controller (MIDEVIO)");
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.AddAttribute(21, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(22);
			        __builder2.AddComponentParameter(23, "Name", "Hostname");
			        __builder2.AddComponentParameter(24, "Value", (object)pc.Hostname);
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(25, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(26);
			        __builder2.AddComponentParameter(27, "Name", "Version");
			        __builder2.AddComponentParameter(28, "Value", (object)pc.MidevioSoftwareVersion);
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(29, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(30);
			        __builder2.AddComponentParameter(31, "Name", "IPs");
			        // The IPs are shown as one string built by the JoinByComma extension.
			        __builder2.AddComponentParameter(32, "Value", (object)pc.IPs.JoinByComma());
			        __builder2.CloseComponent();
			        // The Utilization row exists only when utilization data is reported; hostname,
			        // version and IPs show regardless.
			        if (pc.Utilization != null)
			        {
			            __builder2.OpenComponent<ElLabel>(33);
			            __builder2.AddComponentParameter(34, "Name", "Utilization");
			            __builder2.AddAttribute(35, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			                __builder3.OpenElement(36, "div");
			                __builder3.AddMarkupContent(37, "\n\t\t\t\t\t\t\t\t\tCPU: ");
			                // CPU, RAM and disk load come as fractions and are scaled to a whole
			                // percent, e.g. 0.437 shows "44%". A missing value shows "0%".
			                __builder3.AddContent(38, $"{(pc.Utilization?.CpuUtilisation ?? 0d) * 100d:0}%");
			                __builder3.CloseElement();
			                __builder3.AddMarkupContent(39, "\n\t\t\t\t\t\t\t\t");
			                __builder3.OpenElement(40, "div");
			                __builder3.AddMarkupContent(41, "\n\t\t\t\t\t\t\t\t\tCPU Temp: ");
			                // Temperature is shown as reported, without scaling or rounding,
			                // followed by the degree Celsius unit from the markup; a missing value
			                // shows 0.
			                __builder3.AddContent(42, pc.Utilization?.CpuTemperature ?? 0d);
			                __builder3.AddMarkupContent(43, "°C\n\t\t\t\t\t\t\t\t");
			                __builder3.CloseElement();
			                __builder3.AddMarkupContent(44, "\n\t\t\t\t\t\t\t\t");
			                __builder3.OpenElement(45, "div");
			                __builder3.AddMarkupContent(46, "\n\t\t\t\t\t\t\t\t\tRAM: ");
			                // Here the percent sign comes from the following markup string rather
			                // than the format, but the visible result matches the CPU line, e.g.
			                // 0.5 shows 50%.
			                __builder3.AddContent(47, $"{(pc.Utilization?.RamUtilisation ?? 0d) * 100d:0}");
			                __builder3.AddMarkupContent(48, "%\n\t\t\t\t\t\t\t\t");
			                __builder3.CloseElement();
			                __builder3.AddMarkupContent(49, "\n\t\t\t\t\t\t\t\t");
			                __builder3.OpenElement(50, "div");
			                __builder3.AddMarkupContent(51, "\n\t\t\t\t\t\t\t\t\tDisk: ");
			                __builder3.AddContent(52, $"{(pc.Utilization?.HddUtilisation ?? 0d) * 100d:0}");
			                __builder3.AddMarkupContent(53, "%\n\t\t\t\t\t\t\t\t");
			                __builder3.CloseElement();
			            }));
			            __builder2.CloseComponent();
			        }
			    }));
			    // The footer holds four controller-wide action buttons, none of which receives a
			    // parameter from this page.
			    __builder.AddAttribute(54, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(55);
			        __builder2.AddComponentParameter(56, "Name", "Actions");
			        __builder2.AddAttribute(57, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.OpenComponent<ResetAllChannelButton>(58);
			            __builder3.CloseComponent();
			            __builder3.AddMarkupContent(59, "\n\t\t\t\t\t\t\t");
			            __builder3.OpenComponent<RestartButton>(60);
			            __builder3.CloseComponent();
			            __builder3.AddMarkupContent(61, "\n\t\t\t\t\t\t\t");
			            __builder3.OpenComponent<ShutdownButton>(62);
			            __builder3.CloseComponent();
			            __builder3.AddMarkupContent(63, "\n\t\t\t\t\t\t\t");
			            __builder3.OpenComponent<FactoryResetButton>(64);
			            __builder3.CloseComponent();
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.CloseComponent();
			}
			// One card per server entry, in array order; an empty array renders nothing here and
			// leads to the placeholder card below.
			foreach (ServerDto server in Controller.Servers)
			{
			    __builder.OpenComponent<HxCard>(65);
			    __builder.AddComponentParameter(66, "CssClass", "home__card-server");
			    __builder.AddAttribute(67, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<HxCardTitle>(68);
			        __builder2.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.AddContent(70, "Coupled SollaRix Server");
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.AddAttribute(71, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(72);
			        __builder2.AddComponentParameter(73, "Name", "Hostname");
			        __builder2.AddComponentParameter(74, "Value", (object)server.Hostname);
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(75, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(76);
			        __builder2.AddComponentParameter(77, "Name", "State");
			        __builder2.AddAttribute(78, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.OpenElement(79, "div");
			            __builder3.AddAttribute(80, "class", "d-flex gap-1");
			            // The icon follows IsConnected: a success-coloured check when connected, a
			            // danger-coloured warning triangle otherwise.
			            if (server.IsConnected)
			            {
			                __builder3.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(81);
			                __builder3.AddComponentParameter(82, "CssClass", "el-color-success");
			                __builder3.AddComponentParameter(83, "Icon", (object)Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.CheckCircleFill);
			                __builder3.CloseComponent();
			            }
			            else
			            {
			                __builder3.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(84);
			                __builder3.AddComponentParameter(85, "CssClass", "el-color-danger");
			                __builder3.AddComponentParameter(86, "Icon", (object)Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ExclamationTriangleFill);
			                __builder3.CloseComponent();
			            }
			            __builder3.OpenElement(87, "div");
			            // The text is derived from the same flag as the icon, so both always
			            // agree.
			            __builder3.AddContent(88, server.IsConnected ? "Connected" : "Disconnected");
			            __builder3.CloseElement();
			            __builder3.CloseElement();
			        }));
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(89, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(90);
			        __builder2.AddComponentParameter(91, "Name", "PAT-Tester Name");
			        __builder2.AddComponentParameter(92, "Value", (object)server.PatTesterName);
			        __builder2.CloseComponent();
			    }));
			    __builder.AddAttribute(93, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(94);
			        __builder2.AddComponentParameter(95, "Name", "Actions");
			        __builder2.AddAttribute(96, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            // The decouple button gets no parameters here, unlike the placeholder card
			            // below, which disables it.
			            __builder3.OpenComponent<ServerDecoupleButton>(97);
			            __builder3.CloseComponent();
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.CloseComponent();
			}
			// With no servers, a placeholder card keeps the section's layout: the same title, "--"
			// for hostname and tester name, a disconnected state and a disabled decouple button.
			// Servers is read as an array through Length, so it must not be null.
			if (Controller.Servers.Length == 0)
			{
			    __builder.OpenComponent<HxCard>(98);
			    __builder.AddComponentParameter(99, "CssClass", "home__card-server");
			    __builder.AddAttribute(100, "HeaderTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<HxCardTitle>(101);
			        __builder2.AddAttribute(102, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.AddContent(103, "Coupled SollaRix Server");
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.AddAttribute(104, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(105);
			        __builder2.AddComponentParameter(106, "Name", "Hostname");
			        __builder2.AddComponentParameter(107, "Value", (object)"--");
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(108, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(109);
			        __builder2.AddComponentParameter(110, "Name", "State");
			        __builder2.AddAttribute(111, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.OpenElement(112, "div");
			            __builder3.AddAttribute(113, "class", "d-flex gap-1");
			            __builder3.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(114);
			            __builder3.AddComponentParameter(115, "CssClass", "el-color-danger");
			            __builder3.AddComponentParameter(116, "Icon", (object)Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ExclamationTriangleFill);
			            __builder3.CloseComponent();
			            __builder3.AddMarkupContent(117, "\n\t\t\t\t\t\t\t\t");
			            // The state here is fixed text and is not derived from any server.
			            __builder3.AddMarkupContent(118, "<div>Disconnected</div>");
			            __builder3.CloseElement();
			        }));
			        __builder2.CloseComponent();
			        __builder2.AddMarkupContent(119, "\n\t\t\t\t\t");
			        __builder2.OpenComponent<ElLabel>(120);
			        __builder2.AddComponentParameter(121, "Name", "PAT-Tester Name");
			        __builder2.AddComponentParameter(122, "Value", (object)"--");
			        __builder2.CloseComponent();
			    }));
			    __builder.AddAttribute(123, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
			        __builder2.OpenComponent<ElLabel>(124);
			        __builder2.AddComponentParameter(125, "Name", "Actions");
			        __builder2.AddAttribute(126, "ValueTemplate", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
			            __builder3.OpenComponent<ServerDecoupleButton>(127);
			            // Passed as true so the button cannot be used while no server exists.
			            __builder3.AddComponentParameter(128, "ButtonDisabled", (object)true);
			            __builder3.CloseComponent();
			        }));
			        __builder2.CloseComponent();
			    }));
			    __builder.CloseComponent();
			}
			// Closes the container that holds the controller card and the server cards.
			__builder.CloseElement();
			// Static heading markup; the container opened below holds either the empty message or
			// the channel cards.
			__builder.AddMarkupContent(129, "<h3 class=\"home__h3\">\n\t\tChannels\n\t</h3>");
			__builder.OpenElement(130, "div");
			__builder.AddAttribute(131, "class", "home__container-channels");
			// All returns true for an empty sequence, so the message shows both when there are no
			// channels and when every channel sits on a mainboard. A channel whose Board is null
			// has a null Type, which differs from "Mainboard", so it counts as a regular channel
			// here and below.
			if (Controller.Channels.All(i => i.Board?.Type == "Mainboard"))
			{
			    __builder.AddMarkupContent(132, "<div> - no channels - </div>");
			}
			// The same test as the message check, applied per item. For example, channels B (Board
			// null), A (Board of any other Type) and C (Type "Mainboard") give cards A then B
			// here, and C in the mainboards section.
			foreach (var ch in Controller.Channels.Where(i => i.Board?.Type != "Mainboard").OrderBy(i => i.Name))
			{
			    __builder.OpenComponent<ChannelCard>(133);
			    __builder.AddComponentParameter(134, "Channel", ch);
			    __builder.CloseComponent();
			}
			__builder.CloseElement();
			__builder.AddMarkupContent(135, "<h3 class=\"home__h3\">Mainboards</h3>\n\t");
			__builder.OpenElement(136, "div");
			__builder.AddAttribute(137, "class", "home__container-channels");
			// This mirrors the channel check, so with an empty Channels list both the no-channels
			// and no-mainboards messages appear.
			if (Controller.Channels.All(i => i.Board?.Type != "Mainboard"))
			{
			    __builder.AddMarkupContent(138, "<div> - no mainboards - </div>");
			}
			// The match is an exact, case-sensitive string comparison, so a Type of "mainboard"
			// would be listed among the channels above.
			foreach (var ch in Controller.Channels.Where(i => i.Board?.Type == "Mainboard").OrderBy(i => i.Name))
			{
			    __builder.OpenComponent<ChannelCard>(139);
			    __builder.AddComponentParameter(140, "Channel", ch);
			    __builder.CloseComponent();
			}
			__builder.CloseElement();
			__builder.AddMarkupContent(141, "<h3 class=\"home__h3\">Temperature Controllers</h3>\n\t");
			__builder.OpenElement(142, "div");
			__builder.AddAttribute(143, "class", "home__container-channels");
			// Unlike the channel sections, this list is neither filtered nor sorted, and the cards
			// follow the order given.
			if (!Controller.TemperatureControllers.Any())
			{
			    __builder.AddMarkupContent(144, "<div> - no temperature controller - </div>");
			}
			foreach (TemperatureControllerDto tc in Controller.TemperatureControllers)
			{
			    __builder.OpenComponent<TemperatureControllerCard>(145);
			    __builder.AddComponentParameter(146, "TemperatureController", tc);
			    __builder.CloseComponent();
			}
			__builder.CloseElement();
		}
	}
}
