// Stand-in for Havit.Blazor: a dropdown laid out as a button group (a split button).
namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxDropdownButtonGroup : HxDropdown
{
	protected override string BaseCss => "btn-group";
}
