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

internal static class BootstrapCss
{
	/// <summary>"primary" for ThemeColor.Primary; null for None or no colour.</summary>
	public static string Name(this ThemeColor? color) => color is null or ThemeColor.None ? null : color.ToString()!.ToLowerInvariant();

	/// <summary>"sm" or "lg"; null for the regular size.</summary>
	public static string Name(this InputSize? size) => size switch { InputSize.Small => "sm", InputSize.Large => "lg", _ => null };

	public static string Combine(params string[] classes) => string.Join(" ", classes.Where(c => !string.IsNullOrWhiteSpace(c)));
}
