/*
 * Shows a dialog for adding a test cell to a cell group whose composition differs from it. The new
 * cell's composition sits beside the group's reference composition, and differing fields are
 * highlighted. OpenAsync wraps the request in a context and awaits the inner ElDialog's ShowAsync.
 * Each of the three action buttons hides that dialog with a different DissembleOnAddResult, and
 * the footer button cancels it. The inner dialog reference is captured while rendering, and the
 * component registers itself with the injected dialog service after its first render, so OpenAsync
 * only works once the component has rendered.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

/// <summary>
/// Implements IDialog so the dialog service can open this component with a
/// DisassembleAndAddTestCellParameters request and get back a DissembleOnAddResult.
/// </summary>
public class DisassembleOnAddDialog : ComponentBase,
                                      IDialog<DisassembleOnAddDialog.DisassembleAndAddTestCellParameters, DisassembleOnAddDialog.DissembleOnAddResult>
{
	/// <summary>
	/// Button mapping in the render tree: "Use Composition of new Test Cell" returns
	/// DisassembleReference, "Use Composition of Cell Group" returns DisassembleNew, and
	/// "Disassemble cells and use a new Composition" returns DisassembleBoth.
	/// </summary>
	public enum DissembleOnAddResult
	{
		DisassembleReference,
		DisassembleNew,
		DisassembleBoth
	}

	/// <summary>
	/// Set only by the reference capture at the end of BuildRenderTree, so it stays null until the
	/// component has rendered; calling OpenAsync or any button handler before then would throw a
	/// NullReferenceException.
	/// </summary>
	private ElDialog<DisassembleAndAddTestCellContext, DissembleOnAddResult> _dialog;


	/// <summary>
	/// Builds the tree by hand, with fixed sequence numbers per source position so Blazor's diffing
	/// can match frames between renders; each loop iteration below reuses the same numbers, which
	/// is expected for repeated content.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElDialog<DisassembleAndAddTestCellContext, DissembleOnAddResult>>(sequence: 0);
		// The title ignores the context and is the same for every request.
		__builder.AddComponentParameter(sequence: 1, name: "Title", value: (Func<DisassembleAndAddTestCellContext, string>)(_ => "Select Composition for Cell Group"));
		__builder.AddComponentParameter(sequence: 2, name: "Size", value: Havit.Blazor.Components.Web.Bootstrap.ModalSize.Large);
		__builder.AddComponentParameter(sequence: 3, name: "ButtonText", value: "Disassemble and Add");
		__builder.AddComponentParameter(sequence: 4, name: "ButtonIcon", value: FontAwesomeIcon.ScrewdriverWrench);
		__builder.AddComponentParameter(sequence: 5, name: "ButtonColor", value: Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Warning);
		// The template receives the context object passed to ShowAsync in OpenAsync, so every
		// value shown here comes from that request.
		__builder.AddAttribute(sequence: 6,
			name: "BodyTemplate",
			value: ((Microsoft.AspNetCore.Components.RenderFragment<DisassembleAndAddTestCellContext>)((context) => (__builder2) =>
			{
				__builder2.AddMarkupContent(sequence: 7, markupContent: "<div>\n\t\t\tYou are adding a test cell to a cell group with a different composition than the group.\n\t\t\tYou can disassemble test cells to match compositions before adding to the group.\n\t\t</div>\n\t\t");
				__builder2.OpenElement(sequence: 8, elementName: "div");
				__builder2.AddAttribute(sequence: 9, name: "class", value: "mt-3");
				__builder2.OpenElement(sequence: 10, elementName: "div");
				__builder2.AddAttribute(sequence: 11, name: "class", value: "comparison-table");
				__builder2.OpenElement(sequence: 12, elementName: "div");
				__builder2.AddAttribute(sequence: 13, name: "class", value: "row g-0");
				__builder2.OpenElement(sequence: 14, elementName: "div");
				__builder2.AddAttribute(sequence: 15, name: "class", value: "col comparison-table__column d-flex flex-column");
				__builder2.OpenElement(sequence: 16, elementName: "h5");
				__builder2.AddMarkupContent(sequence: 17, markupContent: "\n\t\t\t\t\t\t\tComposition of ");
				__builder2.AddMarkupContent(sequence: 18, markupContent: "<strong>new</strong> test cell\n\t\t\t\t\t\t\t");
				__builder2.OpenElement(sequence: 19, elementName: "strong");
				__builder2.AddContent(sequence: 20, textContent: context.Parameters.TestCell.ToReferenceString());
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 21, markupContent: ":\n\t\t\t\t\t\t");
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 22, markupContent: "\n\t\t\t\t\t\t");
				__builder2.OpenElement(sequence: 23, elementName: "div");
				__builder2.AddAttribute(sequence: 24, name: "class", value: "flex-grow-1 rounded border p-2");
				// Null when the new cell has no current build or that build has no composition;
				// that case renders the "No Composition" placeholder instead of a table.
				IDynamicField[] fields = context.Parameters.TestCell.CurrentBuild?.Composition?.Fields;

				if (fields != null)
				{
					__builder2.OpenElement(sequence: 25, elementName: "table");
					__builder2.AddAttribute(sequence: 26, name: "class", value: "table table-sm");
					__builder2.OpenElement(sequence: 27, elementName: "tbody");

					// Fields in the "Cell" definition group are left out and the rest are sorted
					// by Position; the group column applies the same filter and order, so matching
					// fields line up when both sides have the same field set.
					foreach (IDynamicField field in fields
						.Where(f => f.Definition.Group != "Cell")
						.OrderBy(f => f.Definition.Position))
					{
						__builder2.OpenElement(sequence: 28, elementName: "tr");
						// A row is highlighted when the group's reference composition has no field
						// with the same key or holds a different value; if the reference has no
						// Fields at all, every row is highlighted.
						__builder2.AddAttribute(sequence: 29, name: "class", value: IsFieldDifferent(field, context.Parameters.ReferenceComposition) ? "comparison-table__row--different" : "");
						__builder2.OpenElement(sequence: 30, elementName: "td");
						__builder2.AddAttribute(sequence: 31, name: "class", value: "comparison-table__field-name");
						// When the definition has no style, the attribute becomes "color: " with
						// an empty value, which leaves the default text color.
						__builder2.AddAttribute(sequence: 32, name: "style", value: "color: " + field.Definition.Style?.Color);
						__builder2.AddContent(sequence: 33, textContent: field.Definition.Name);
						__builder2.AddMarkupContent(sequence: 34, markupContent: ":\n\t\t\t\t\t\t\t\t\t\t\t");
						__builder2.CloseElement();
						__builder2.AddMarkupContent(sequence: 35, markupContent: "\n\t\t\t\t\t\t\t\t\t\t\t");
						__builder2.OpenElement(sequence: 36, elementName: "td");
						__builder2.AddContent(sequence: 37, textContent: field.ToDisplayStringValue());
						__builder2.CloseElement();
						__builder2.CloseElement();
					}

					__builder2.CloseElement();
					__builder2.CloseElement();
				}
				else
				{
					__builder2.AddMarkupContent(sequence: 38, markupContent: "<div>- No Composition -</div>");
				}

				__builder2.OpenElement(sequence: 39, elementName: "div");
				__builder2.AddAttribute(sequence: 40, name: "class", value: "d-flex justify-content-center mt-4");
				__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxButton>(sequence: 41);
				__builder2.AddComponentParameter(sequence: 42, name: "Color", value: Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary);
				__builder2.AddComponentParameter(sequence: 43, name: "Text", value: "Use Composition of new Test Cell");
				__builder2.AddComponentParameter(sequence: 44, name: "Icon", value: FontAwesomeIcon.LayerGroup);
				// Closes the dialog with DisassembleReference as the chosen result.
				__builder2.AddComponentParameter(sequence: 45, name: "OnClick", value: Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(receiver: this, ((Func<Task>)(() => _dialog.HideAsync(DissembleOnAddResult.DisassembleReference)))));
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 46, markupContent: "\n\n\t\t\t\t\t");
				__builder2.OpenElement(sequence: 47, elementName: "div");
				__builder2.AddAttribute(sequence: 48, name: "class", value: "col comparison-table__column d-flex flex-column");
				__builder2.OpenElement(sequence: 49, elementName: "h5");
				__builder2.AddMarkupContent(sequence: 50, markupContent: "Composition of the group with\n\t\t\t\t\t\t\t");
				__builder2.OpenElement(sequence: 51, elementName: "strong");
				// Lists every cell in the group, not just the leading cell whose composition is
				// shown below.
				__builder2.AddContent(sequence: 52, textContent: context.Parameters.Group.Cells.Select(i => i.ToTestCellReferenceString()).JoinByComma());
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 53, markupContent: ":\n\t\t\t\t\t\t");
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 54, markupContent: "\n\n\t\t\t\t\t\t");
				__builder2.OpenElement(sequence: 55, elementName: "div");
				__builder2.AddAttribute(sequence: 56, name: "class", value: "flex-grow-1 rounded border p-2");
				// ReferenceComposition itself is never null because of its fallback, but its
				// Fields array may be, which leads to the placeholder branch.
				IDynamicField[] groupFields = context.Parameters.ReferenceComposition.Fields;

				if (groupFields != null)
				{
					__builder2.OpenElement(sequence: 57, elementName: "table");
					__builder2.AddAttribute(sequence: 58, name: "class", value: "table table-sm");
					__builder2.OpenElement(sequence: 59, elementName: "tbody");

					foreach (IDynamicField field in groupFields
						.Where(f => f.Definition.Group != "Cell")
						.OrderBy(f => f.Definition.Position))
					{
						__builder2.OpenElement(sequence: 60, elementName: "tr");
						// The comparison runs the other way here: against the new cell's
						// composition, which may be null, and in that case every group row is
						// highlighted.
						__builder2.AddAttribute(sequence: 61, name: "class", value: IsFieldDifferent(field, context.Parameters.TestCell.CurrentBuild?.Composition) ? "comparison-table__row--different" : "");
						__builder2.OpenElement(sequence: 62, elementName: "td");
						__builder2.AddAttribute(sequence: 63, name: "class", value: "comparison-table__field-name");
						__builder2.AddAttribute(sequence: 64, name: "style", value: "color: " + field.Definition.Style?.Color);
						__builder2.AddContent(sequence: 65, textContent: field.Definition.Name);
						__builder2.AddMarkupContent(sequence: 66, markupContent: ":\n\t\t\t\t\t\t\t\t\t\t\t");
						__builder2.CloseElement();
						__builder2.AddMarkupContent(sequence: 67, markupContent: "\n\t\t\t\t\t\t\t\t\t\t\t");
						__builder2.OpenElement(sequence: 68, elementName: "td");
						__builder2.AddContent(sequence: 69, textContent: field.ToDisplayStringValue());
						__builder2.CloseElement();
						__builder2.CloseElement();
					}

					__builder2.CloseElement();
					__builder2.CloseElement();
				}
				else
				{
					__builder2.AddMarkupContent(sequence: 70, markupContent: "<div>- No Composition -</div>");
				}

				__builder2.OpenElement(sequence: 71, elementName: "div");
				__builder2.AddAttribute(sequence: 72, name: "class", value: "d-flex justify-content-center mt-4");
				__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxButton>(sequence: 73);
				__builder2.AddComponentParameter(sequence: 74, name: "Color", value: Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary);
				__builder2.AddComponentParameter(sequence: 75, name: "Text", value: "Use Composition of Cell Group");
				__builder2.AddComponentParameter(sequence: 76, name: "Icon", value: FontAwesomeIcon.LayerGroup);
				// Closes the dialog with DisassembleNew as the chosen result.
				__builder2.AddComponentParameter(sequence: 77, name: "OnClick", value: Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(receiver: this, ((Func<Task>)(() => _dialog.HideAsync(DissembleOnAddResult.DisassembleNew)))));
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 78, markupContent: "\n\t\t\t\t\t\t\t");
				__builder2.OpenElement(sequence: 79, elementName: "div");
				__builder2.AddAttribute(sequence: 80, name: "class", value: "d-flex justify-content-center");
				__builder2.OpenComponent<ElHint>(sequence: 81);
				__builder2.AddAttribute(sequence: 82, name: "ChildContent", value: (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
				{
					__builder3.AddMarkupContent(sequence: 83, markupContent: "\n\t\t\t\t\t\t\t\t\tCell Builds that were not used in an another experiment yet, will be reused.\n\t\t\t\t\t\t\t\t");
				}));
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(sequence: 84, markupContent: "\n\n\n\t\t");
				__builder2.OpenElement(sequence: 85, elementName: "div");
				__builder2.AddAttribute(sequence: 86, name: "class", value: "d-flex justify-content-center mt-4 gap-2");
				__builder2.OpenComponent<Havit.Blazor.Components.Web.Bootstrap.HxButton>(sequence: 87);
				__builder2.AddComponentParameter(sequence: 88, name: "Color", value: Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary);
				__builder2.AddComponentParameter(sequence: 89, name: "Text", value: "Disassemble cells and use a new Composition");
				__builder2.AddComponentParameter(sequence: 90, name: "Icon", value: FontAwesomeIcon.HammerCrash);
				// Sits outside both columns and closes the dialog with DisassembleBoth.
				__builder2.AddComponentParameter(sequence: 91, name: "OnClick", value: Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(receiver: this, ((Func<Task>)(() => _dialog.HideAsync(DissembleOnAddResult.DisassembleBoth)))));
				__builder2.CloseComponent();
				__builder2.CloseElement();
			}))
		);
		__builder.AddAttribute(sequence: 92,
			name: "FooterTemplate",
			value: ((Microsoft.AspNetCore.Components.RenderFragment<DisassembleAndAddTestCellContext>)((context) => (__builder2) =>
			{
				__builder2.OpenComponent<ElCancelButton>(sequence: 93);
				// Cancelling closes the dialog without any of the three results.
				__builder2.AddComponentParameter(sequence: 94, name: "OnClick", value: Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(receiver: this, ((Func<Task>)(() => _dialog.CancelAsync()))));
				__builder2.CloseComponent();
			}))
		);
		// Captures the rendered ElDialog instance into _dialog; this runs on each render, so the
		// field always points to the live child component.
		__builder.AddComponentReferenceCapture(sequence: 95, (__value) => _dialog = (ElDialog<DisassembleAndAddTestCellContext, DissembleOnAddResult>) __value);
		__builder.CloseComponent();
	}

	/// <summary>
	/// Registers with the dialog service on the first render only, once _dialog has been captured,
	/// so the service never holds a dialog that cannot yet show itself.
	/// </summary>
	protected override void OnAfterRender(bool firstRender)
	{
		base.OnAfterRender(firstRender);

		if (firstRender)
		{
			DialogService.RegisterDialog(this);
		}
	}

	/// <summary>
	/// Creates a fresh context per call, so nothing carries over between openings.
	/// ConfigureAwait(false) means the conversion by ToElDialogResult may run off the renderer's
	/// synchronization context, so no component state is touched after the await.
	/// </summary>
	public async Task<IElDialogResult<DissembleOnAddResult>> OpenAsync(DisassembleAndAddTestCellParameters request)
	{
		DisassembleAndAddTestCellContext context = new(request);

		return (await _dialog.ShowAsync(context)
			.ConfigureAwait(false)).ToElDialogResult();
	}

	/// <summary>
	/// Matches fields by definition key rather than by position. For example, a field with key K
	/// and value 5 is different if the other composition has no K, or has K with a value that
	/// IsSameValue rejects; it is equal if K holds the same value. A missing composition or field
	/// list counts as different. Each lookup is a linear scan of the other composition's fields.
	/// </summary>
	private bool IsFieldDifferent(IDynamicField field, TestCellCompositionDto otherComposition)
	{
		if (otherComposition?.Fields == null)
		{
			return true;
		}

		IDynamicField? otherField = otherComposition.Fields.FirstOrDefault(f => f.Definition.Key == field.Definition.Key);

		return otherField == null || !field.IsSameValue(otherField);
	}

	/// <summary>
	/// Context passed to the inner dialog; it carries the original request to the body template
	/// through Parameters.
	/// </summary>
	public record DisassembleAndAddTestCellContext(DisassembleAndAddTestCellParameters Parameters)
	{
		public DissembleOnAddResult Result { get; set; }
	}

	/// <summary>
	/// Resolved by Blazor's dependency injection before the first render, so it is available in
	/// OnAfterRender.
	/// </summary>
	[Inject]
	private IDialogService DialogService { get; set; }

	/// <summary>
	/// The request pairs the test cell being added with the target group.
	/// </summary>
	public record DisassembleAndAddTestCellParameters(CompatibleTestCellDto TestCell, ExperimentCellGroupDto Group)
		: IDialogRequest<DissembleOnAddResult>
	{
		/// <summary>
		/// Recomputed on each access from the group's leading cell. When there is no leading cell
		/// or it has no composition, a new empty TestCellCompositionDto is returned, so callers
		/// never see null but may get a different instance each time.
		/// </summary>
		public TestCellCompositionDto ReferenceComposition => Group.GetLeadingCell()?.Composition ?? new TestCellCompositionDto();
	}
}
