/*
 * Two picker components follow one pattern. While the bound value is null, each renders a
 * SubscriptionSearchBox given a function that builds a list query from the typed text. Once a
 * value is set, each shows the value's name in an HxFormValue with a clear button. Choosing an
 * item assigns the bound parameter locally and raises the matching Changed callback; clearing does
 * the same with null, so the view switches between the two branches on the next render. The first
 * picks a runtime temperature controller; the second turns the chosen script into a reference DTO
 * that holds only its id and name.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Domains.Chambers;

/// <summary>
/// TemperatureController and TemperatureControllerChanged form a two-way binding pair, and CssClass
/// is applied to the outer div.
/// </summary>
public class TemperatureControllerSelection : ComponentBase
{
	[Parameter]
	public RuntimeTemperatureControllerDto? TemperatureController { get; set; }

	[Parameter]
	public EventCallback<RuntimeTemperatureControllerDto?> TemperatureControllerChanged { get; set; }

	[Parameter]
	public string? CssClass { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", CssClass);

		if (TemperatureController == null)
		{
			// Each search text becomes a ListTemperatureControllers query with that text as
			// SearchString; the search box receives this factory rather than fixed results.
			Func<string, IListQuery<RuntimeTemperatureControllerDto>> listQuery = static query => new ListTemperatureControllers
			{
				SearchString = query
			};

			RenderFragment<RuntimeTemperatureControllerDto> itemTemplate = static dto => b =>
			{
				b.OpenElement(7, "div");
				b.AddAttribute(8, "class", "ms-1");
				b.OpenComponent<HxIcon>(9);
				b.AddComponentParameter(10, "Icon", (IconBase)FontAwesomeIcon.TemperatureList);
				b.CloseComponent();
				b.AddMarkupContent(11, " ");
				b.AddContent(12, dto.TemperatureController.Name);
				b.CloseElement();
			};

			builder.OpenComponent<SubscriptionSearchBox<RuntimeTemperatureControllerDto>>(2);
			builder.AddComponentParameter(3, "ListQuery", listQuery);
			builder.AddComponentParameter(4, "Placeholder", "Select Temperature Controller");
			builder.AddComponentParameter(5, "OnItemSelected", EventCallback.Factory.Create<RuntimeTemperatureControllerDto>(this, OnItemSelectedInternalAsync));
			builder.AddAttribute(6, "ItemTemplate", itemTemplate);
			builder.CloseComponent();
		}
		else
		{
			// Not static because it reads TemperatureController at render time; the else branch
			// ensures that value is non-null here.
			RenderFragment valueTemplate = b =>
			{
				b.OpenElement(16, "div");
				b.AddAttribute(17, "style", "flex-grow: 1; align-content: center;");
				b.OpenComponent<HxIcon>(18);
				b.AddComponentParameter(19, "Icon", (IconBase)FontAwesomeIcon.TemperatureList);
				b.CloseComponent();
				b.AddMarkupContent(20, " ");
				b.AddContent(21, TemperatureController.TemperatureController.Name);
				b.CloseElement();
			};

			RenderFragment inputGroupEndTemplate = b =>
			{
				b.OpenComponent<HxButton>(23);
				b.AddComponentParameter(24, "Icon", (IconBase)FontAwesomeIcon.XmarkLarge);
				b.AddComponentParameter(25, "CssClass", "rounded-end ps-1");
				b.AddComponentParameter(26, "Color", (ThemeColor?)ThemeColor.Primary);
				b.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveSelectionAsync));
				b.CloseComponent();
			};

			builder.OpenComponent<HxFormValue>(13);
			builder.AddComponentParameter(14, "CssClass", "");
			builder.AddAttribute(15, "ValueTemplate", valueTemplate);
			builder.AddAttribute(22, "InputGroupEndTemplate", inputGroupEndTemplate);
			builder.CloseComponent();
		}

		builder.CloseElement();
	}

	private async Task OnItemSelectedInternalAsync(RuntimeTemperatureControllerDto obj)
	{
		// Assigned before notifying so the selected view shows even when no parent is bound; a
		// parent that re-renders supplies its own parameter value, which replaces this one.
		TemperatureController = obj;

		// Raised only when a handler is attached; the awaited handler finishes before this method
		// returns.
		if (TemperatureControllerChanged.HasDelegate == true)
		{
			await TemperatureControllerChanged.InvokeAsync(TemperatureController).ConfigureAwait(continueOnCapturedContext: false);
		}
	}
	private async Task OnRemoveSelectionAsync()
	{
		// Mirrors selection: the local null brings the search box back, and the parent receives
		// null.
		TemperatureController = null;
		if (TemperatureControllerChanged.HasDelegate == true)
		{
			await TemperatureControllerChanged.InvokeAsync(null).ConfigureAwait(continueOnCapturedContext: false);
		}
	}

	[Inject]
	private ILogger<TemperatureControlScriptSelection> Logger { get; set; } = null!;
	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;
}


/// <summary>
/// Picker for the temperature control script of a temperature controller, built like
/// TemperatureControllerSelection: a search box while nothing is chosen, else the script's name with
/// a button that clears the choice.
/// </summary>
public class TemperatureControlScriptSelection : ComponentBase
{
	[Parameter]
	public TemperatureControlScriptReferenceDto? ChamberControlScript { get; set; }

	[Parameter]
	public EventCallback<TemperatureControlScriptReferenceDto?> ChamberControlScriptChanged { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		if (ChamberControlScript == null)
		{
			// Same query pattern as the controller picker, but against
			// ListTemperatureControllerScripts, listing scripts by name.
			Func<string, IListQuery<TemperatureControlScriptDto>> listQuery = static query => new ListTemperatureControllerScripts
			{
				SearchString = query
			};
			RenderFragment<TemperatureControlScriptDto> itemTemplate = static dto => b =>
			{
				b.OpenElement(7, "div");
				b.AddAttribute(8, "class", "ms-1");
				b.AddContent(9, dto.Name);
				b.CloseElement();
			};
			builder.OpenComponent<SubscriptionSearchBox<TemperatureControlScriptDto>>(1);
			builder.AddComponentParameter(2, "ListQuery", listQuery);
			builder.AddComponentParameter(3, "Label", "Temperature Control Script");
			builder.AddComponentParameter(4, "Placeholder", "Select Temperature Control Script");
			builder.AddComponentParameter(5, "OnItemSelected", EventCallback.Factory.Create<TemperatureControlScriptDto>(this, OnItemSelectedAsync));
			builder.AddAttribute(6, "ItemTemplate", itemTemplate);
			builder.CloseComponent();
		}
		else
		{
			builder.OpenComponent<HxFormValue>(10);
			builder.AddComponentParameter(11, "Label", "Temperature Control Script");
			builder.AddAttribute(12, "ValueTemplate", (RenderFragment)(b =>
			{
				b.OpenElement(13, "div");
				b.AddAttribute(14, "style", "flex-grow: 1; align-content: center;");
				b.AddContent(15, ChamberControlScript.TemperatureControlScriptName);
				b.CloseElement();
			}));
			builder.AddAttribute(16, "InputGroupEndTemplate", (RenderFragment)(b =>
			{
				b.OpenComponent<HxButton>(17);
				b.AddComponentParameter(18, "Icon", (IconBase)FontAwesomeIcon.XmarkLarge);
				b.AddComponentParameter(19, "CssClass", "rounded-end ps-1");
				b.AddComponentParameter(20, "Color", (ThemeColor?)ThemeColor.Primary);
				// The clear button reuses SetAsync with null, which returns the component to the
				// search box.
				b.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetAsync(null)));
				b.CloseComponent();
			}));
			builder.CloseComponent();
		}
		builder.CloseElement();
	}

	/// <summary>
	/// Copies only the id and name of the chosen script; the name is what the selected branch
	/// displays.
	/// </summary>
	private Task OnItemSelectedAsync(TemperatureControlScriptDto dto) => SetAsync(new TemperatureControlScriptReferenceDto
	{
		TemperatureControlScriptId = dto.Id,
		TemperatureControlScriptName = dto.Name
	});

	/// <summary>
	/// Unlike the controller picker, there is no HasDelegate check: InvokeAsync on an EventCallback
	/// with no delegate completes without calling anything, and the local assignment still takes
	/// effect.
	/// </summary>
	private async Task SetAsync(TemperatureControlScriptReferenceDto? value)
	{
		ChamberControlScript = value;
		await ChamberControlScriptChanged.InvokeAsync(value).ConfigureAwait(false);
	}
}
