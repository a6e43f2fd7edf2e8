/*
 * A Blazor page at /information that shows an embedded computer's statistics in two Havit
 * Bootstrap cards, one titled Information and one titled Network. OnParametersSet copies the
 * statistics from the cascaded controller into a field, and every render step reads only that
 * field. BuildRenderTree emits the page title, a heading and both cards, and hands
 * BuildInformationBody and BuildNetworkBody to the cards as body templates, so those methods run
 * later with each card's own builder. When the controller, its embedded computer or the statistics
 * is null, the field is null: fixed rows render with empty values and the list sections render no
 * entries.
 */
using System;
using System.Linq;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Shared;
using SollaRix.Server.Utils.Common.Extensions;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace NorraVio.WebUi.Pages
{
	[Route("/information")]
	public class Information : ComponentBase
	{
		/// <summary>
		/// Reference to the statistics shown by every template; null whenever any link of the
		/// controller chain is missing.
		/// </summary>
		private StatisticsDto? _statistics;

		/// <summary>
		/// Supplied by an ancestor cascading value matched by type, so this page renders nothing
		/// useful outside such an ancestor.
		/// </summary>
		[CascadingParameter]
		protected CompleteControllerDto? Controller { get; set; }

		/// <summary>
		/// Runs each time parameters are set, including when the cascaded controller is replaced,
		/// so the field follows the latest controller before each render.
		/// </summary>
		protected override void OnParametersSet()
		{
			_statistics = Controller?.EmbeddedComputer?.Statistics;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers in this file are literal and ascend by source position across all
			// three builder methods; Blazor's diffing relies on them being stable constants rather
			// than computed values.
			builder.OpenComponent<ElPageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Information")));
			builder.CloseComponent();
			builder.AddMarkupContent(3, "\n\n");
			builder.AddMarkupContent(4, "<h3>PAT-Tester</h3>\n\n");

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "information__container");

			builder.OpenComponent<HxCard>(7);
			// The header lambda runs when the card renders its header, writing an HxCardTitle into
			// the card's builder.
			builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header =>
			{
				header.OpenComponent<HxCardTitle>(9);
				header.AddAttribute(10, "ChildContent", (RenderFragment)(title => title.AddContent(11, "Information")));
				header.CloseComponent();
			}));
			// The method group becomes a RenderFragment; its sequence numbers continue from 13
			// because it stands in for markup nested at this position.
			builder.AddAttribute(12, "BodyTemplate", (RenderFragment)BuildInformationBody);
			builder.CloseComponent();

			// Sequence jumps to 115 because 13 to 114 are taken inside BuildInformationBody.
			builder.AddMarkupContent(115, "\n\n\n\t");

			builder.OpenComponent<HxCard>(116);
			builder.AddAttribute(117, "HeaderTemplate", (RenderFragment)(header =>
			{
				header.OpenComponent<HxCardTitle>(118);
				header.AddAttribute(119, "ChildContent", (RenderFragment)(title => title.AddContent(120, "Network")));
				header.CloseComponent();
			}));
			builder.AddAttribute(121, "BodyTemplate", (RenderFragment)BuildNetworkBody);
			builder.CloseComponent();

			// Closes the container div opened at sequence 5; every Open call must be matched by a
			// Close in the same order or the render tree is malformed.
			builder.CloseElement();
		}

		/// <summary>
		/// Writes rows for operating system, BIOS and mainboard, then one row per CPU, one memory
		/// row and one row per drive, all inside the Information card body.
		/// </summary>
		private void BuildInformationBody(RenderTreeBuilder body)
		{
			body.OpenComponent<ElLabel>(13);
			body.AddComponentParameter(14, "Name", "Operating System");
			body.AddAttribute(15, "ValueTemplate", (RenderFragment)(value =>
			{
				// With a null field the null-conditional yields null and AddContent writes
				// nothing, so the row shows only " ()".
				value.AddContent(16, _statistics?.Os.Name);
				value.AddContent(17, " (");
				value.AddContent(18, _statistics?.Os.Version);
				value.AddMarkupContent(19, ")\n\t\t\t\t");
			}));
			body.CloseComponent();
			body.AddMarkupContent(20, "\n\t\t\t");

			body.OpenComponent<ElLabel>(21);
			body.AddComponentParameter(22, "Name", "Bios");
			body.AddAttribute(23, "ValueTemplate", (RenderFragment)(value =>
			{
				value.AddContent(24, _statistics?.Bios.Name);
				value.AddContent(25, " (");
				value.AddContent(26, _statistics?.Bios.Version);
				value.AddMarkupContent(27, ")\n\t\t\t\t");
			}));
			body.CloseComponent();
			body.AddMarkupContent(28, "\n\t\t\t");

			body.OpenComponent<ElLabel>(29);
			body.AddComponentParameter(30, "Name", "Mainboard");
			body.AddAttribute(31, "ValueTemplate", (RenderFragment)(value =>
			{
				value.AddContent(32, _statistics?.Mainboard.Name);
				value.AddContent(33, " (");
				value.AddContent(34, _statistics?.Mainboard.Manufacturer);
				value.AddMarkupContent(35, ")\n\t\t\t\t");
			}));
			body.CloseComponent();

			// A null CPU list falls back to an empty array, giving no CPU rows; each iteration
			// reuses sequences 36 to 64, which Blazor permits in loops, and each lambda captures
			// its own cpu because foreach declares a fresh variable per iteration.
			foreach (var cpu in _statistics?.CpuList ?? Array.Empty<CpuDto>())
			{
				// For a CPU whose Number is 2 the row label is "CPU #2".
				var cpuName = $"CPU #{cpu.Number}";
				body.OpenComponent<ElLabel>(36);
				body.AddComponentParameter(37, "Name", cpuName);
				body.AddAttribute(38, "ValueTemplate", (RenderFragment)(value =>
				{
					value.OpenElement(39, "div");
					value.AddAttribute(40, "class", "information__indent-container");

					value.OpenComponent<ElLabel>(41);
					value.AddComponentParameter(42, "Name", "Model");
					value.AddComponentParameter(43, "Value", (object)cpu.Name);
					value.AddComponentParameter(44, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(45, "\n\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(46);
					value.AddComponentParameter(47, "Name", "Cores");
					value.AddComponentParameter(48, "Value", (object)cpu.NumberOfCores);
					value.AddComponentParameter(49, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(50, "\n\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(51);
					value.AddComponentParameter(52, "Name", "Temperature");
					// The temperature is turned into text with the unit appended, so a reading of
					// 45 shows as "45°C".
					value.AddComponentParameter(53, "Value", (object)(cpu.Temperature.ToString() + "°C"));
					value.AddComponentParameter(54, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(55, "\n\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(56);
					value.AddComponentParameter(57, "Name", "Utilization");
					// Utilization is drawn as an HxProgress holding a single bar rather than plain
					// text.
					value.AddAttribute(58, "ValueTemplate", (RenderFragment)(utilization =>
					{
						utilization.OpenComponent<HxProgress>(59);
						utilization.AddAttribute(60, "ChildContent", (RenderFragment)(progress =>
						{
							progress.OpenComponent<HxProgressBar>(61);
							progress.AddComponentParameter(62, "Color", (ThemeColor?)ThemeColor.Primary);
							// Label and fill come from the same percentage; the fill is relative
							// to the HxProgress range, which is not set here, so the library's
							// defaults apply.
							progress.AddComponentParameter(63, "Label", cpu.CpuUsagePercent.ToString() + "%");
							progress.AddComponentParameter(64, "Value", (float)cpu.CpuUsagePercent);
							progress.CloseComponent();
						}));
						utilization.CloseComponent();
					}));
					value.CloseComponent();

					value.CloseElement();
				}));
				body.CloseComponent();
			}

			body.OpenComponent<ElLabel>(65);
			body.AddComponentParameter(66, "Name", "Memory");
			body.AddAttribute(67, "ValueTemplate", (RenderFragment)(value =>
			{
				value.OpenElement(68, "div");
				value.AddAttribute(69, "class", "information__indent-container");
				value.OpenComponent<ElLabel>(70);
				value.AddComponentParameter(71, "Name", "Usage");
				value.AddAttribute(72, "ValueTemplate", (RenderFragment)(usage =>
				{
					usage.OpenElement(73, "div");
					usage.AddAttribute(74, "class", "information__indent-container");
					// An explicit null check is needed because ByteToHumanReadable is called
					// directly rather than through a null-conditional; null content renders
					// nothing.
					usage.AddContent(75, _statistics == null ? null : SizeConversionExtensions.ByteToHumanReadable(_statistics.Ram.RamUsage));
					usage.AddContent(76, " / ");
					usage.AddContent(77, _statistics == null ? null : SizeConversionExtensions.ByteToHumanReadable(_statistics.Ram.RamTotal));
					usage.AddMarkupContent(78, "\n\t\t\t\t\t\t\t\t\t");
					usage.OpenComponent<HxProgress>(79);
					usage.AddAttribute(80, "ChildContent", (RenderFragment)(progress =>
					{
						progress.OpenComponent<HxProgressBar>(81);
						progress.AddComponentParameter(82, "Color", (ThemeColor?)ThemeColor.Primary);
						// With a null field the percentage is null, and null concatenated with "%"
						// gives just "%".
						progress.AddComponentParameter(83, "Label", _statistics?.Ram.RamUsagePercent.ToString() + "%");
						// The bar falls back to 0 when there are no statistics, so it renders
						// empty rather than failing.
						progress.AddComponentParameter(84, "Value", (float)(_statistics?.Ram.RamUsagePercent ?? 0));
						progress.CloseComponent();
					}));
					usage.CloseComponent();
					usage.CloseElement();
				}));
				value.CloseComponent();
				value.CloseElement();
			}));
			body.CloseComponent();

			// One row per drive, labelled from its name, so a drive named "C:" is shown as "Drive
			// C:"; a null list gives no rows.
			foreach (var drive in _statistics?.Drives ?? Array.Empty<DriveDto>())
			{
				body.OpenComponent<ElLabel>(85);
				body.AddComponentParameter(86, "Name", "Drive " + drive.DriveName);
				body.AddAttribute(87, "ValueTemplate", (RenderFragment)(value =>
				{
					value.OpenElement(88, "div");
					value.AddAttribute(89, "class", "information__indent-container");

					value.OpenComponent<ElLabel>(90);
					value.AddComponentParameter(91, "Name", "Device");
					value.AddComponentParameter(92, "Value", (object)drive.Device);
					value.AddComponentParameter(93, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(94, "\n\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(95);
					value.AddComponentParameter(96, "Name", "Model");
					value.AddComponentParameter(97, "Value", (object)drive.Model);
					value.AddComponentParameter(98, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(99, "\n\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(100);
					value.AddComponentParameter(101, "Name", "Usage");
					value.AddAttribute(102, "ValueTemplate", (RenderFragment)(usage =>
					{
						usage.OpenElement(103, "div");
						usage.AddAttribute(104, "class", "information__indent-container");
						// Used and total sizes are shown as "used / total" in human-readable byte
						// units, followed by a bar of the usage percentage.
						usage.AddContent(105, SizeConversionExtensions.ByteToHumanReadable(drive.DiskUsage));
						usage.AddContent(106, " / ");
						usage.AddContent(107, SizeConversionExtensions.ByteToHumanReadable(drive.DiskTotal));
						usage.AddMarkupContent(108, "\n\t\t\t\t\t\t\t\t\t\t");
						usage.OpenComponent<HxProgress>(109);
						usage.AddAttribute(110, "ChildContent", (RenderFragment)(progress =>
						{
							progress.OpenComponent<HxProgressBar>(111);
							progress.AddComponentParameter(112, "Color", (ThemeColor?)ThemeColor.Primary);
							progress.AddComponentParameter(113, "Label", drive.DiskUsagePercent.ToString() + "%");
							progress.AddComponentParameter(114, "Value", (float)drive.DiskUsagePercent);
							progress.CloseComponent();
						}));
						usage.CloseComponent();
						usage.CloseElement();
					}));
					value.CloseComponent();

					value.CloseElement();
				}));
				body.CloseComponent();
			}
		}

		/// <summary>
		/// Writes a single Network row whose value template loops over the adapters, so unlike the
		/// CPU and drive rows all adapters share one label.
		/// </summary>
		private void BuildNetworkBody(RenderTreeBuilder body)
		{
			body.OpenComponent<ElLabel>(122);
			body.AddComponentParameter(123, "Name", "Network");
			body.AddAttribute(124, "ValueTemplate", (RenderFragment)(value =>
			{
				// A null adapter list falls back to an empty array, leaving the Network row with
				// no content.
				foreach (var net in _statistics?.NetworkAdapters ?? Array.Empty<NetworkAdapterDto>())
				{
					// Each adapter gets an outer indented div holding its name and an inner
					// indented div holding its details; both are closed together at the end of the
					// iteration.
					value.OpenElement(125, "div");
					value.AddAttribute(126, "class", "information__indent-container");

					value.OpenComponent<ElLabel>(127);
					value.AddComponentParameter(128, "Name", "Adapter");
					value.AddComponentParameter(129, "Value", (object)net.Name);
					value.AddComponentParameter(130, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(131, "\n\n\t\t\t\t\t\t\t");

					value.OpenElement(132, "div");
					value.AddAttribute(133, "class", "information__indent-container");

					value.OpenComponent<ElLabel>(134);
					value.AddComponentParameter(135, "Name", "Type");
					value.AddComponentParameter(136, "Value", (object)net.Type);
					value.AddComponentParameter(137, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(138, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(139);
					value.AddComponentParameter(140, "Name", "Speed");
					// Speed is formatted with BitToHumanReadable, in bit-based units rather than
					// the byte units used for memory and drives.
					value.AddComponentParameter(141, "Value", (object)SizeConversionExtensions.BitToHumanReadable(net.Speed));
					value.AddComponentParameter(142, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(143, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(144);
					value.AddComponentParameter(145, "Name", "MacAddress");
					value.AddComponentParameter(146, "Value", (object)net.MacAddress);
					value.AddComponentParameter(147, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(148, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(149);
					value.AddComponentParameter(150, "Name", "DhcpServer");
					value.AddComponentParameter(151, "Value", (object)net.DhcpServer);
					value.AddComponentParameter(152, "DisplayFlex", true);
					value.CloseComponent();
					value.AddMarkupContent(153, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(154);
					value.AddComponentParameter(155, "Name", "Gateways");
					value.AddAttribute(156, "ValueTemplate", (RenderFragment)(list =>
					{
						list.OpenElement(157, "div");
						list.AddAttribute(158, "class", "information__indent-container--margin");
						// An empty gateway list shows "-"; otherwise an empty string is written
						// and each gateway is followed by a line break, so two gateways render as
						// two lines.
						list.AddContent(159, net.GateWays.Any() ? "" : "-");
						foreach (var gateway in net.GateWays)
						{
							list.AddContent(160, gateway);
							list.AddMarkupContent(161, "<br>");
						}
						list.CloseElement();
					}));
					value.CloseComponent();
					value.AddMarkupContent(162, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(163);
					value.AddComponentParameter(164, "Name", "Addresses");
					value.AddAttribute(165, "ValueTemplate", (RenderFragment)(list =>
					{
						list.OpenElement(166, "div");
						list.AddAttribute(167, "class", "information__indent-container--margin");
						// Same pattern as gateways: "-" for no addresses, otherwise one address
						// per line.
						list.AddContent(168, net.Addresses.Any() ? "" : "-");
						foreach (var address in net.Addresses)
						{
							list.AddContent(169, address);
							list.AddMarkupContent(170, "<br>");
						}
						list.CloseElement();
					}));
					value.CloseComponent();
					value.AddMarkupContent(171, "\n\t\t\t\t\t\t\t\t");

					value.OpenComponent<ElLabel>(172);
					value.AddComponentParameter(173, "Name", "Dns Servers");
					value.AddAttribute(174, "ValueTemplate", (RenderFragment)(list =>
					{
						list.OpenElement(175, "div");
						list.AddAttribute(176, "class", "information__indent-container--margin");
						// Same pattern for DNS servers: "-" when the list is empty, one server per
						// line otherwise.
						list.AddContent(177, net.DnsList.Any() ? "" : "-");
						foreach (var dns in net.DnsList)
						{
							list.AddContent(178, dns);
							list.AddMarkupContent(179, "<br>");
						}
						list.CloseElement();
					}));
					value.CloseComponent();

					// Closes the inner details div, then the outer adapter div, matching the two
					// OpenElement calls at the start of the iteration.
					value.CloseElement();
					value.CloseElement();
				}
			}));
			body.CloseComponent();
		}
	}
}
