/*
 * Shows a clickable title with a chevron and, while expanded, a content section. It remembers the
 * collapsed state through a WebStateStorage when both StorageKeyPrefix and StorageKey are given.
 * OnParametersSetAsync loads that state and then sets _isLoaded; until then ShouldRender and
 * BuildRenderTree produce no output, so a guessed state is never shown. ToggleAsync is bound to
 * both the chevron and the title, flips _collapsed and writes it back to storage when one exists.
 */
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.StateStorages;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Shared;

public class ElCollapse : ComponentBase
{
	/// <summary>
	/// Null only before the first load. Afterwards it holds the current state, and it survives
	/// later parameter updates when no storage is configured.
	/// </summary>
	private bool? _collapsed;
	private WebStateStorage<bool> _state;
	private bool _isLoaded;

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		if (_isLoaded)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", CssClass);
			__builder.OpenElement(2, "div");
			__builder.AddAttribute(3, "class", "elcollapse__title-container");
			__builder.OpenElement(4, "div");
			__builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
			__builder.AddAttribute(6, "class", "pb-1 pt-1");
			__builder.OpenComponent<HxIcon>(7);
			__builder.AddComponentParameter(8, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(FontAwesomeIcon.ChevronDown));
			// The --collapsed modifier is added only when _collapsed is true, which lets the
			// stylesheet tell the collapsed chevron apart.
			__builder.AddComponentParameter(9, "CssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck("elcollapse__icon" + ((_collapsed == true) ? " elcollapse__icon--collapsed" : "")));
			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.AddMarkupContent(10, "\n\t\t\t");
			__builder.OpenElement(11, "div");
			__builder.AddAttribute(12, "class", TitleCss + " elcollapse__title pb-1 pt-1");
			__builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
			// CollapsedTitleTemplate replaces TitleTemplate only while collapsed; without it the
			// same title shows in both states.
			if (CollapsedTitleTemplate != null && _collapsed == true)
			{
				__builder.AddContent(14, CollapsedTitleTemplate);
			}
			else
			{
				__builder.AddContent(15, TitleTemplate);
			}
			__builder.CloseElement();
			__builder.CloseElement();
			// While collapsed, the content is left out of the render tree rather than hidden. Its
			// components are therefore removed, and their state is lost on each collapse.
			if (_collapsed != true)
			{
				__builder.OpenElement(16, "div");
				__builder.AddAttribute(17, "class", ContentCss + " ps-elcollapse");
				__builder.AddContent(18, ContentTemplate);
				__builder.CloseElement();
			}
			__builder.CloseElement();
		}
	}

	[Parameter]
	public RenderFragment CollapsedTitleTemplate { get; set; }

	[Parameter]
	public required RenderFragment TitleTemplate { get; set; }

	[Parameter]
	public required RenderFragment ContentTemplate { get; set; }

	[Parameter]
	public bool? InitiallyCollapsed { get; set; }

	[Parameter]
	public string[] StorageKeyPrefix { get; set; }

	[Parameter]
	public object[] StorageKey { get; set; }

	protected override async Task OnParametersSetAsync()
	{
		// Clearing _isLoaded first makes ShouldRender return false while the stored value is
		// awaited.
		_isLoaded = false;
		if (StorageKey != null && StorageKeyPrefix != null)
		{
			_state = StateStorageFactory.Create<bool>(StorageKeyPrefix, StorageKey);
			_collapsed = await _state.GetValueAsync().ConfigureAwait(false);
		}
		else
		{
			_state = null;
		}
		// Assigns only when _collapsed is still null, with a null InitiallyCollapsed counting as
		// false. This applies when the storage lookup yields null or no earlier state exists.
		// Without storage, a later parameter update keeps the user's toggled state.
		_collapsed ??= InitiallyCollapsed.GetValueOrDefault();
		_isLoaded = true;
	}

	protected override bool ShouldRender() => _isLoaded;

	private async Task ToggleAsync()
	{
		// Once loaded, _collapsed is never null, so the HasValue check below passes and the new
		// value is saved.
		_collapsed = !_collapsed;
		if (_state != null && _collapsed.HasValue)
		{
			await _state.SetValueAsync(_collapsed.Value, true).ConfigureAwait(false);
		}
	}

	[Inject]
	private WebStateStorageFactory StateStorageFactory { get; set; }

	[Parameter]
	public string CssClass { get; set; } = string.Empty;

	[Parameter]
	public string TitleCss { get; set; } = string.Empty;

	[Parameter]
	public string ContentCss { get; set; } = string.Empty;
}
