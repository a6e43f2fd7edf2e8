/*
 * Renders a routed Blazor page that shows the app's visual conventions: color swatches, dialog
 * button rows, button variants, special controls, grouping layouts and selection highlighting.
 * BuildRenderTree opens one flex column and calls six section builders in a fixed order. Each
 * section opens its own region, so the numbering inside it restarts at zero. Two static tuple
 * tables drive the color and button loops. The only changing state is two fields: a bool shared by
 * the switch, the checkbox and the highlight on Item 1, and the group chosen in the select.
 */
using System;
using System.Linq.Expressions;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.GeneralDesign;

[Route("/demo/design")]
public class DemoPageGeneralDesignOverview : ComponentBase
{
	/// <summary>
	/// Each entry holds a color suffix for the bg- class, a display label and bullet texts;
	/// BuildColors renders one row per entry in array order. The "general" suffix resolves to
	/// bg-general, the same class the grouping and selection markup uses.
	/// </summary>
	private static readonly (string CssName, string Label, string[] Usages)[] ColorSamples =
	{
		("primary", "Primary", new[] { "Primary and suggested actions", "..." }),
		("success", "Success", new[] { "Success indicators", "Active indicators" }),
		("danger", "Danger", new[] { "Error indication", "Destructive actions" }),
		("warning", "Warning", new[] { "Warning indication", "Semi destructive actions??" }),
		("info", "Info", new[] { "...", "..." }),
		("secondary", "Secondary", new[] { "Selected items", "Active item" }),
		("light", "Light", new[] { "Subtle actions", "..." }),
		("dark", "Dark", new[] { "...", "..." }),
		("general", "Custom General", new[] { "Alternative background" }),
	};

	/// <summary>
	/// BuildButtons walks this table three times, so the normal, disabled and outlined rows each
	/// show these ten colors in this order.
	/// </summary>
	private static readonly (ThemeColor Color, string Text)[] ButtonSamples =
	{
		(ThemeColor.None, "None"),
		(ThemeColor.Danger, "Destructive"),
		(ThemeColor.Primary, "Primary"),
		(ThemeColor.Secondary, "Dont Use"),
		(ThemeColor.Success, "Success"),
		(ThemeColor.Warning, "Warning"),
		(ThemeColor.Info, "Info"),
		(ThemeColor.Light, "Light"),
		(ThemeColor.Dark, "Dark"),
		(ThemeColor.Link, "Link"),
	};

	/// <summary>
	/// Item 1's border and both bool inputs read this field. Either input writes it through
	/// ValueChanged, and the re-render that follows updates the other input and the border
	/// together.
	/// </summary>
	bool _boolValueTrue = true;

	/// <summary>
	/// Starts as null, and the select's data array is empty, so it stays null unless the select
	/// raises ValueChanged.
	/// </summary>
	SollaRix.Server.Domain.Experiments.Contract.Dtos.ExperimentCellGroupDto _experimentCellGroupDummy;

	/// <summary>
	/// This method's own frames use sequence numbers 0–2, and the sections sit in regions 3–8 at
	/// this level. Each region number must stay the same from one render to the next so the diff
	/// can match the sections up.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h2>Design Demos WIP</h2>");
		builder.OpenElement(1, "div");
		builder.AddAttribute(2, "class", "d-flex flex-column gap-2");
		BuildColors(builder);
		BuildDialogDesign(builder);
		BuildButtons(builder);
		BuildSpecialButtons(builder);
		BuildGroupings(builder);
		BuildSelections(builder);
		builder.CloseElement();
	}

	private void BuildColors(RenderTreeBuilder builder)
	{
		builder.OpenRegion(3);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border p-3 d-flex flex-column gap-1");
		builder.AddMarkupContent(2, "<h3>Colors</h3>");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "d-flex flex-column gap-2");
		// The same sequence numbers 5–15 repeat for every entry. Frames are matched by position
		// without keys, which works because the table never changes between renders.
		foreach (var sample in ColorSamples)
		{
			builder.OpenElement(5, "span");
			builder.AddContent(6, sample.Label + ":");
			builder.CloseElement();
			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "d-flex flex-row align-items-center gap-3");
			builder.OpenElement(9, "div");
			// For example, the "danger" entry gives class "bg-danger rounded", a 32px swatch in
			// that theme color.
			builder.AddAttribute(10, "class", $"bg-{sample.CssName} rounded");
			builder.AddAttribute(11, "style", "width:32px;height:32px;");
			builder.CloseElement();
			builder.OpenElement(12, "ul");
			builder.AddAttribute(13, "class", "mb-0");
			foreach (var usage in sample.Usages)
			{
				builder.OpenElement(14, "li");
				builder.AddContent(15, usage);
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildDialogDesign(RenderTreeBuilder builder)
	{
		builder.OpenRegion(4);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border d-flex flex-column gap-1 p-3");
		builder.AddMarkupContent(2, "<h3>Dialog Design</h3>");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "card rounded");
		// Inserted as one static markup block, not as separate frames, so nothing inside it can
		// bind to state.
		builder.AddMarkupContent(5, "<div class=\"card-body\"><h5 class=\"card-title\">Card title</h5>\n<h6 class=\"card-subtitle mb-2 text-body-secondary\">Card subtitle</h6>\nText\n</div>");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "card-footer d-flex flex-row justify-content-end gap-1 border-top pt-2");
		AddElButton(builder, 8, FontAwesomeIcon.CaretLeft, ThemeColor.Light, "Back");
		AddElButton(builder, 9, FontAwesomeIcon.TrashCan, ThemeColor.Danger, "Delete");
		AddDialogCancelButton(builder, 10);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "border rounded p-2 d-flex flex-column gap-0");
		builder.OpenElement(13, "div");
		builder.AddAttribute(14, "class", "d-flex flex-row justify-content-end gap-1");
		AddElButton(builder, 15, FontAwesomeIcon.CaretLeft, ThemeColor.Light, "Back");
		AddElButton(builder, 16, FontAwesomeIcon.CaretRight, ThemeColor.Light, "Next");
		AddDialogCancelButton(builder, 17);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(18, "div");
		builder.AddAttribute(19, "class", "border rounded p-2 d-flex flex-column gap-0");
		builder.OpenElement(20, "div");
		builder.AddAttribute(21, "class", "d-flex flex-row justify-content-end gap-1");
		AddElButton(builder, 22, FontAwesomeIcon.Check, ThemeColor.Primary, "Confirm");
		AddDialogCancelButton(builder, 23);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseRegion();
	}

	/// <summary>
	/// Wrapping the component in a region lets callers pass any free sequence number (8, 9, 15, 16,
	/// 22 here) while the inner parameters always use 0–3 without clashing with the caller's
	/// numbers.
	/// </summary>
	private static void AddElButton(RenderTreeBuilder builder, int sequence, FontAwesomeIcon icon, ThemeColor color, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<ElButton>(0);
		builder.AddComponentParameter(1, "Icon", icon);
		builder.AddComponentParameter(2, "Color", color);
		builder.AddComponentParameter(3, "Text", text);
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// Unlike AddElButton, this button has no icon and adds ms-2, which widens the gap before
	/// Cancel. It also uses its own region, so it can sit at any free sequence number.
	/// </summary>
	private static void AddDialogCancelButton(RenderTreeBuilder builder, int sequence)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<ElButton>(0);
		builder.AddComponentParameter(1, "CssClass", "ms-2");
		builder.AddComponentParameter(2, "Color", ThemeColor.Light);
		builder.AddComponentParameter(3, "Text", "Cancel");
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private void BuildButtons(RenderTreeBuilder builder)
	{
		builder.OpenRegion(5);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border d-flex flex-column gap-1 p-3");
		builder.AddMarkupContent(2, "<h3>Buttons</h3>");

		builder.AddMarkupContent(3, "<span>Normal Buttons:</span>");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "d-flex flex-row gap-1");
		foreach (var sample in ButtonSamples)
		{
			// The three loops use separate sequence ranges (6–8, 12–15, 19–22), so frames in
			// different rows never share numbers.
			builder.OpenComponent<ElButton>(6);
			builder.AddComponentParameter(7, "Color", sample.Color);
			builder.AddComponentParameter(8, "Text", sample.Text);
			builder.CloseComponent();
		}
		builder.CloseElement();

		builder.AddMarkupContent(9, "<span>Disabled:</span>");
		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "d-flex flex-row gap-1");
		foreach (var sample in ButtonSamples)
		{
			builder.OpenComponent<ElButton>(12);
			builder.AddComponentParameter(13, "Color", sample.Color);
			builder.AddComponentParameter(14, "Text", sample.Text);
			builder.AddComponentParameter(15, "Enabled", false);
			builder.CloseComponent();
		}
		builder.CloseElement();

		builder.AddMarkupContent(16, "<span>Outlined (Broken)</span>");
		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "d-flex flex-row gap-1");
		foreach (var sample in ButtonSamples)
		{
			// This row uses HxButton with Outline set directly instead of ElButton.
			builder.OpenComponent<HxButton>(19);
			builder.AddComponentParameter(20, "Outline", true);
			builder.AddComponentParameter(21, "Color", sample.Color);
			// The None entry is labeled "Normal" in this row; every other entry keeps its table
			// text.
			builder.AddComponentParameter(22, "Text", sample.Color == ThemeColor.None ? "Normal" : sample.Text);
			builder.CloseComponent();
		}
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildSpecialButtons(RenderTreeBuilder builder)
	{
		builder.OpenRegion(6);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border p-3");
		builder.AddMarkupContent(2, "<h3>Special Buttons</h3>");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "d-flex flex-row gap-1");

		builder.OpenComponent<ElBackButton>(5);
		builder.CloseComponent();
		builder.OpenComponent<ElCancelButton>(6);
		builder.CloseComponent();

		// A select in which each ExperimentCellGroupDto is both the item and the value, shown by
		// its Name. Data is an empty array, so no options are listed.
		builder.OpenComponent<HxSelect<ExperimentCellGroupDto, ExperimentCellGroupDto>>(7);
		builder.AddComponentParameter(8, "CssClass", "flex-grow-1");
		builder.AddComponentParameter(9, "InputCssClass", "form-select form-select-sm");
		builder.AddComponentParameter(10, "Data", Array.Empty<ExperimentCellGroupDto>());
		builder.AddComponentParameter(11, "TextSelector", new Func<ExperimentCellGroupDto, string>(g => g.Name));
		builder.AddComponentParameter(12, "ValueSelector", new Func<ExperimentCellGroupDto, ExperimentCellGroupDto>(g => g));
		builder.AddComponentParameter(13, "AutoSort", false);
		builder.AddComponentParameter(14, "Nullable", false);
		builder.AddComponentParameter(15, "NullText", "No Groups");
		builder.AddComponentParameter(16, "Value", _experimentCellGroupDummy);
		// ValueChanged and ValueExpression together form the two-way binding that @bind-Value
		// would generate. ValueExpression tells the input which field it is bound to.
		builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<ExperimentCellGroupDto>(this, value => { _experimentCellGroupDummy = value; }));
		builder.AddComponentParameter(18, "ValueExpression", (Expression<Func<ExperimentCellGroupDto>>)(() => _experimentCellGroupDummy));
		// The templates are RenderFragments from NavigationButton: the left arrow button is
		// enabled and the right one is disabled.
		builder.AddAttribute(19, "InputGroupStartTemplate", NavigationButton(FontAwesomeIcon.AngleLeft, true));
		builder.AddAttribute(20, "InputGroupEndTemplate", NavigationButton(FontAwesomeIcon.AngleRight, false));
		builder.CloseComponent();

		builder.OpenComponent<HxPager>(21);
		// Fixed values with no change callback, so the pager always renders the same page state.
		builder.AddComponentParameter(22, "CurrentPageIndex", 2);
		builder.AddComponentParameter(23, "TotalPages", 5);
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseRegion();
	}

	/// <summary>
	/// Returns a fragment that captures icon and enabled. The fragment writes into the builder it
	/// is given when rendered, so its numbering starts at 0 on its own.
	/// </summary>
	private static RenderFragment NavigationButton(IconBase icon, bool enabled) => builder =>
	{
		builder.OpenComponent<HxButton>(0);
		builder.AddComponentParameter(1, "Enabled", enabled);
		builder.AddComponentParameter(2, "Icon", icon);
		builder.AddComponentParameter(3, "Color", ThemeColor.Light);
		builder.AddComponentParameter(4, "Size", ButtonSize.Small);
		builder.CloseComponent();
	};

	private void BuildGroupings(RenderTreeBuilder builder)
	{
		builder.OpenRegion(7);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border p-3 d-flex flex-column gap-1");
		builder.AddMarkupContent(2, "<h3>Groupings</h3>");
		// Static markup: two rows of white bordered items on the bg-general background, the first
		// row holding two items and the second holding one.
		builder.AddMarkupContent(3, "<div class=\"border rounded d-flex flex-column gap-1 p-1 bg-general\">"
			+ "<div class=\"d-flex flex-row gap-1\">"
			+ "<div class=\"rounded border flex-grow-1 p-1 bg-white\">\nItem 1\n</div>\n"
			+ "<div class=\"rounded border flex-grow-2 p-1 bg-white\">\nItem 2\n</div></div>\n"
			+ "<div class=\"d-flex flex-row gap-1\">"
			+ "<div class=\"rounded border flex-grow-1 p-1 bg-white\">\nItem 3\n</div></div></div>");
		builder.OpenComponent<ElHint>(4);
		// ChildContent is passed as a RenderFragment lambda that writes plain text into the hint.
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(hint => hint.AddContent(0, "light blue as the background color")));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseRegion();
	}

	private void BuildSelections(RenderTreeBuilder builder)
	{
		builder.OpenRegion(8);
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "rounded border p-3 d-flex flex-column gap-1");
		builder.AddMarkupContent(2, "<h3>Selections</h3>");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "border rounded d-flex flex-column gap-1 p-1 bg-general");
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "d-flex flex-row gap-1");
		builder.OpenElement(7, "div");
		// The class string ends with two spaces and then either "border-secondary" when the field
		// is true or nothing when it is false. For example, true gives "… bg-white
		// border-secondary".
		builder.AddAttribute(8, "class", "rounded border flex-grow-1 p-1 bg-white  " + (_boolValueTrue ? "border-secondary" : ""));
		builder.AddContent(9, "Item 1");
		builder.CloseElement();
		builder.CloseElement();
		// Item 2 is static markup and never changes its border, unlike Item 1.
		builder.AddMarkupContent(10, "<div class=\"d-flex flex-row gap-1\"><div class=\"rounded border flex-grow-1 p-1 bg-white\">\nItem 2\n</div></div>");
		builder.CloseElement();

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "d-flex flex-row gap-1");
		// Both inputs bind to the same field, so they always show the same checked state.
		AddBoolInput<HxSwitch>(builder, 13, "Switch");
		AddBoolInput<HxCheckbox>(builder, 14, "Checkbox");
		builder.CloseElement();

		builder.OpenComponent<ElHint>(15);
		builder.AddAttribute(16, "ChildContent", (RenderFragment)(hint => hint.AddContent(0, "selections are secondary / dark blue")));
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseRegion();
	}

	/// <summary>
	/// TComponent must accept Text, Value, ValueChanged and ValueExpression parameters of these
	/// types; otherwise rendering fails when the parameters are set. The region lets callers place
	/// the input at any free sequence number.
	/// </summary>
	private void AddBoolInput<TComponent>(RenderTreeBuilder builder, int sequence, string text) where TComponent : IComponent
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<TComponent>(0);
		builder.AddComponentParameter(1, "Text", text);
		builder.AddComponentParameter(2, "Value", _boolValueTrue);
		// Passing this page as the callback's receiver makes the page re-render after the field is
		// updated.
		builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _boolValueTrue = value; }));
		builder.AddComponentParameter(4, "ValueExpression", (Expression<Func<bool>>)(() => _boolValueTrue));
		builder.CloseComponent();
		builder.CloseRegion();
	}
}
