// Stand-in for Havit.Blazor: the option enums the UIs set, and their Bootstrap class names.
namespace Havit.Blazor.Components.Web.Bootstrap;

public enum ThemeColor { None, Primary, Secondary, Success, Danger, Warning, Info, Light, Dark, Link }

public enum ButtonSize { Regular, Small, Large }

public enum ButtonIconPlacement { Start, End }

public enum InputSize { Regular, Small, Large }

public enum BindEvent { OnChange, OnInput }

public enum ModalBackdrop { True, False, Static }

public enum ModalSize { Regular, Small, Large, ExtraLarge }

public enum ModalFullscreen { Disabled, Always, SmallDown, MediumDown, LargeDown, ExtraLargeDown, ExtraExtraLargeDown, MdDown = MediumDown }

public enum InputMode { Text, Decimal, Numeric }

public enum ValidationMessageMode { Regular, None }

public enum TooltipPlacement { Auto, Top, Bottom, Left, Right }

public enum DropdownDirection { Down, Up, Start, End }

public enum DropdownMenuAlignment { Start, End }

/// <summary>Which clicks close an open dropdown: True any, Inside those on the menu, Outside those beside it, False none.</summary>
public enum DropdownAutoClose { True, False, Inside, Outside }

public enum TabPanelRenderMode { AllTabs, ActiveTabOnly }

public enum SpinnerType { Border, Grow }

public enum SpinnerSize { Regular, Small }

public enum SearchBoxSearchIconPlacement { Start, End, Input, Right = End }

/// <summary>What the search box's text becomes once an item is picked: cleared, or (InputComponent) kept.</summary>
public enum SearchBoxItemSelectionBehavior { SelectAndClearTextQuery, SelectAndClearInput, InputComponent }

internal static class BootstrapCss
{
	/// <summary>"primary" for ThemeColor.Primary; null for None or no colour.</summary>
	public static string Name(this ThemeColor? color) => color is null or ThemeColor.None ? null : color.ToString()!.ToLowerInvariant();

	/// <summary>"sm" or "lg"; null for the regular size.</summary>
	public static string Name(this InputSize? size) => size switch { InputSize.Small => "sm", InputSize.Large => "lg", _ => null };

	public static string Combine(params string[] classes) => CssClassHelper.Combine(classes);
}
