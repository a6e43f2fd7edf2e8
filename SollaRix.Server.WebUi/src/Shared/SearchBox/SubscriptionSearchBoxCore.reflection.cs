using System.Reflection;
using Havit.Blazor.Components.Web.Bootstrap;

namespace SollaRix.Server.WebUi.Shared.SearchBox;

public partial class SubscriptionSearchBoxCore<TModel>
{
	/// <summary>Gets a reference to the HxSearchBox's private '_focusedItemIndex'</summary>
	private FieldInfo _focusedItemIndexFi = typeof(HxSearchBox<TModel>).GetField(
		name: "_focusedItemIndex",
		bindingAttr: BindingFlags.NonPublic | BindingFlags.Instance)!;
}
