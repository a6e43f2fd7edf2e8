/*
 * Describes FontAwesome icons as plain C# values that the Havit icon infrastructure can render
 * through RendererComponentType. Each static property in the Icons region is expression-bodied, so
 * every read builds a new FontAwesomeIcon that carries only a CSS class name in Name, such as
 * "fa-abacus", and does not set Type. The instance methods form a fluent chain. Each one mutates
 * the same object and returns it, adding a style class in Type, an overlay icon, the overlay's
 * position and extra overlay CSS. The Custom region composes such chains into ready-made combined
 * icons.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

/// <summary>
/// Reprezentuje ikonu používající FontAwesome 6.x.
/// </summary>
public partial class FontAwesomeIcon : IconBase
{
	/// <summary>
	/// One of the style class values that can go into Type. Callers can pass it as the type
	/// argument of Custom, for example Custom("fa-abacus", FaLight), to get a light-weight icon in
	/// one step.
	/// </summary>
	public const string FaLight = "fa-light";

	/// <summary>
	/// MakeSolid writes this exact string into Type, so editing it changes the style of every icon
	/// made solid, including the check mark overlaid in TriangleExclamationCheck.
	/// </summary>
	public const string FaSolid = "fa-solid";

	/// <summary>
	/// Holds the full CSS class including the "fa-" prefix, for example "fa-abacus", not a bare
	/// icon name. Because the member is required, every object initializer must set it. That is why
	/// Null passes an empty string instead of leaving it out.
	/// </summary>
	public required string Name { get; set; }

	/// <inheritdoc />
	public override Type RendererComponentType => _render;

	// Extra
	public FontAwesomeIcon OverlayIcon { get; private set; }

	/// <summary>
	/// CSS for overlay icon.
	/// </summary>
	public string CssOverlayIcon { get; private set; }

	/// <summary>
	/// Overwrites Type on this very instance and returns the same reference, not a copy, so it can
	/// sit anywhere in a chain. Calling it on an object that is held elsewhere changes that
	/// holder's icon too. For the Icons-region properties this matters only within a single chain,
	/// because each read produces a fresh object.
	/// </summary>
	public FontAwesomeIcon MakeSolid()
	{
		// Overwrites whatever style was there before, including one set through Custom, so
		// Custom("fa-a", FaLight).MakeSolid() ends up with FaSolid.
		Type = FaSolid;
		// Returning this rather than a new icon is what lets calls like CircleCheck.MakeSolid() be
		// passed straight into SetOverlayIcon.
		return this;
	}

	/// <summary>
	/// Works the same way as MakeSolid but writes the thin style class. Both methods assign Type,
	/// so whichever of the two is called last decides the style.
	/// </summary>
	public FontAwesomeIcon MakeThin()
	{
		// Uses a literal rather than a constant, so FaLight and FaSolid have no counterpart here.
		// Searching for the constants will not find places that produce thin icons.
		Type = "fa-thin";
		return this;
	}

	/// <summary>
	/// Stores the reference it receives, not a copy. Changes made to that icon after this call,
	/// such as MakeSolid, still show up in the overlay. Passing null simply stores null.
	/// </summary>
	public FontAwesomeIcon SetOverlayIcon(FontAwesomeIcon icon)
	{
		// The setter is private, so this method is the only way shown to attach an overlay.
		// Calling it again replaces the previous overlay rather than stacking a second one.
		OverlayIcon = icon;
		return this;
	}

	/// <summary>
	/// The position is kept on the base icon, not on the overlay icon. It can therefore be set
	/// before or after SetOverlayIcon in the chain with the same result.
	/// </summary>
	public FontAwesomeIcon SetOverlayPosition(ElOverlayIconPosition position)
	{
		// Assigns the position unconditionally, so a later call overrides an earlier one. The
		// value is stored even when no overlay icon has been attached.
		OverlayIconPosition = position;
		return this;
	}

	/// <summary>
	/// Css for overlay icon is always set after icon name. So you can override default icon position.
	/// </summary>
	public FontAwesomeIcon SetOverlayCss(string css)
	{
		// Replaces rather than appends, so two calls keep only the second string. To apply several
		// classes, pass them space-separated in one call, for example "el-color-success fw-bold".
		CssOverlayIcon = css;
		// Returns the base icon, not the overlay, so further calls in the chain keep configuring
		// the outer icon.
		return this;
	}

	/// <summary>
	/// Unlike the catalogue properties, this sets both Name and Type, so the style is fixed at
	/// creation. The name must still include the prefix. Custom("fa-abacus", FaSolid) gives Name
	/// "fa-abacus" and Type "fa-solid", while Custom("abacus", FaSolid) keeps the string without
	/// the prefix.
	/// </summary>
	public static FontAwesomeIcon Custom(string name, string type) => new FontAwesomeIcon { Name = name, Type = type };

	#region Custom

	/// <summary>
	/// Carries empty strings in both Name and Type. Being expression-bodied, it hands out a new
	/// instance on every read, so callers may chain fluent methods on it without affecting other
	/// users of Null.
	/// </summary>
	public static FontAwesomeIcon Null => Custom("", "");

	/// <summary>
	/// Expression-bodied, so the chain runs again on every read. SetOverlayIcon mutates whatever
	/// object Plug yields and returns that same object, with Slash stored as its overlay. No
	/// position or overlay CSS is set here, so those keep their defaults.
	/// </summary>
	public static FontAwesomeIcon PlugSlash => Plug.SetOverlayIcon(Slash);

	/// <summary>
	/// Traced in order: CircleCheck is made solid before it is attached, so only the overlay gets
	/// the solid style. The overlay is then stored on TriangleExclamation, placed at BottomRight,
	/// and given the class "el-color-success" through CssOverlayIcon. Each step returns the
	/// triangle, which is what the property finally yields.
	/// </summary>
	public static FontAwesomeIcon TriangleExclamationCheck => TriangleExclamation.SetOverlayIcon(CircleCheck.MakeSolid())
		.SetOverlayPosition(ElOverlayIconPosition.BottomRight)
		.SetOverlayCss("el-color-success");

	/// <summary>
	/// Sets an overlay and a BottomRight position but calls no SetOverlayCss, so CssOverlayIcon
	/// keeps the default of a string auto-property, null. Microchip keeps whatever style it was
	/// created with, because nothing here makes it solid or thin.
	/// </summary>
	public static FontAwesomeIcon ArrowsRotateMicrochip => ArrowsRotate.SetOverlayIcon(Microchip)
		.SetOverlayPosition(ElOverlayIconPosition.BottomRight);

	#endregion
	#region  Icons 
	/// <summary>
	/// C# identifiers cannot start with a digit, so numeric icons get a leading underscore, while
	/// the class string keeps the plain digit: _0 maps to "fa-0" and _00 to "fa-00".
	/// </summary>
	public static FontAwesomeIcon _0 => new FontAwesomeIcon { Name = "fa-0" };
	public static FontAwesomeIcon _00 => new FontAwesomeIcon { Name = "fa-00" };
	public static FontAwesomeIcon _1 => new FontAwesomeIcon { Name = "fa-1" };
	public static FontAwesomeIcon _2 => new FontAwesomeIcon { Name = "fa-2" };
	public static FontAwesomeIcon _3 => new FontAwesomeIcon { Name = "fa-3" };
	/// <summary>
	/// The underscore rule also covers names that merely begin with a digit: _360Degrees maps to
	/// "fa-360-degrees", with the hyphen restored between the number and the word.
	/// </summary>
	public static FontAwesomeIcon _360Degrees => new FontAwesomeIcon { Name = "fa-360-degrees" };
	public static FontAwesomeIcon _4 => new FontAwesomeIcon { Name = "fa-4" };
	public static FontAwesomeIcon _5 => new FontAwesomeIcon { Name = "fa-5" };
	public static FontAwesomeIcon _6 => new FontAwesomeIcon { Name = "fa-6" };
	public static FontAwesomeIcon _7 => new FontAwesomeIcon { Name = "fa-7" };
	public static FontAwesomeIcon _8 => new FontAwesomeIcon { Name = "fa-8" };
	public static FontAwesomeIcon _9 => new FontAwesomeIcon { Name = "fa-9" };
	/// <summary>
	/// Single letters map to their lowercase class, here "fa-a". The same pattern gives "fa-b"
	/// further down.
	/// </summary>
	public static FontAwesomeIcon A => new FontAwesomeIcon { Name = "fa-a" };
	public static FontAwesomeIcon Abacus => new FontAwesomeIcon { Name = "fa-abacus" };
	public static FontAwesomeIcon AccentGrave => new FontAwesomeIcon { Name = "fa-accent-grave" };
	public static FontAwesomeIcon Acorn => new FontAwesomeIcon { Name = "fa-acorn" };
	public static FontAwesomeIcon AddressBook => new FontAwesomeIcon { Name = "fa-address-book" };
	public static FontAwesomeIcon AddressCard => new FontAwesomeIcon { Name = "fa-address-card" };
	public static FontAwesomeIcon AirConditioner => new FontAwesomeIcon { Name = "fa-air-conditioner" };
	/// <summary>
	/// Every entry in this region sets Name only. Reading Airplay therefore yields an icon whose
	/// style comes from Type's default until MakeSolid, MakeThin or a direct Type assignment
	/// changes it.
	/// </summary>
	public static FontAwesomeIcon Airplay => new FontAwesomeIcon { Name = "fa-airplay" };
	public static FontAwesomeIcon AlarmClock => new FontAwesomeIcon { Name = "fa-alarm-clock" };
	public static FontAwesomeIcon AlarmExclamation => new FontAwesomeIcon { Name = "fa-alarm-exclamation" };
	public static FontAwesomeIcon AlarmPlus => new FontAwesomeIcon { Name = "fa-alarm-plus" };
	public static FontAwesomeIcon AlarmSnooze => new FontAwesomeIcon { Name = "fa-alarm-snooze" };
	public static FontAwesomeIcon AlbumCirclePlus => new FontAwesomeIcon { Name = "fa-album-circle-plus" };
	public static FontAwesomeIcon AlbumCircleUser => new FontAwesomeIcon { Name = "fa-album-circle-user" };
	/// <summary>
	/// Longer compound names sit before their shorter base name in this list.
	/// AlbumCollectionCirclePlus comes ahead of AlbumCollection and Album, so the order is not
	/// strictly alphabetical. Order has no effect on behaviour.
	/// </summary>
	public static FontAwesomeIcon AlbumCollectionCirclePlus => new FontAwesomeIcon { Name = "fa-album-collection-circle-plus" };
	public static FontAwesomeIcon AlbumCollectionCircleUser => new FontAwesomeIcon { Name = "fa-album-collection-circle-user" };
	public static FontAwesomeIcon AlbumCollection => new FontAwesomeIcon { Name = "fa-album-collection" };
	public static FontAwesomeIcon Album => new FontAwesomeIcon { Name = "fa-album" };
	public static FontAwesomeIcon Alicorn => new FontAwesomeIcon { Name = "fa-alicorn" };
	/// <summary>
	/// The property name joins the digit and letters ("Alien8bit"), and the class string also keeps
	/// "8bit" as one hyphen-free part, "fa-alien-8bit". Property names are not mechanically
	/// converted to class names, so check the string when adding similar entries.
	/// </summary>
	public static FontAwesomeIcon Alien8bit => new FontAwesomeIcon { Name = "fa-alien-8bit" };
	public static FontAwesomeIcon Alien => new FontAwesomeIcon { Name = "fa-alien" };
	public static FontAwesomeIcon AlignCenter => new FontAwesomeIcon { Name = "fa-align-center" };
	public static FontAwesomeIcon AlignJustify => new FontAwesomeIcon { Name = "fa-align-justify" };
	public static FontAwesomeIcon AlignLeft => new FontAwesomeIcon { Name = "fa-align-left" };
	public static FontAwesomeIcon AlignRight => new FontAwesomeIcon { Name = "fa-align-right" };
	public static FontAwesomeIcon AlignSlash => new FontAwesomeIcon { Name = "fa-align-slash" };
	public static FontAwesomeIcon Alt => new FontAwesomeIcon { Name = "fa-alt" };
	public static FontAwesomeIcon AmpGuitar => new FontAwesomeIcon { Name = "fa-amp-guitar" };
	public static FontAwesomeIcon Ampersand => new FontAwesomeIcon { Name = "fa-ampersand" };
	public static FontAwesomeIcon AnchorCircleCheck => new FontAwesomeIcon { Name = "fa-anchor-circle-check" };
	public static FontAwesomeIcon AnchorCircleExclamation => new FontAwesomeIcon { Name = "fa-anchor-circle-exclamation" };
	public static FontAwesomeIcon AnchorCircleXmark => new FontAwesomeIcon { Name = "fa-anchor-circle-xmark" };
	public static FontAwesomeIcon AnchorLock => new FontAwesomeIcon { Name = "fa-anchor-lock" };
	public static FontAwesomeIcon Anchor => new FontAwesomeIcon { Name = "fa-anchor" };
	public static FontAwesomeIcon Angel => new FontAwesomeIcon { Name = "fa-angel" };
	/// <summary>
	/// Digits that form their own word get a hyphen in the class, so Angle90 maps to "fa-angle-90".
	/// </summary>
	public static FontAwesomeIcon Angle90 => new FontAwesomeIcon { Name = "fa-angle-90" };
	public static FontAwesomeIcon AngleDown => new FontAwesomeIcon { Name = "fa-angle-down" };
	public static FontAwesomeIcon AngleLeft => new FontAwesomeIcon { Name = "fa-angle-left" };
	public static FontAwesomeIcon AngleRight => new FontAwesomeIcon { Name = "fa-angle-right" };
	public static FontAwesomeIcon AngleUp => new FontAwesomeIcon { Name = "fa-angle-up" };
	public static FontAwesomeIcon Angle => new FontAwesomeIcon { Name = "fa-angle" };
	public static FontAwesomeIcon AnglesDown => new FontAwesomeIcon { Name = "fa-angles-down" };
	public static FontAwesomeIcon AnglesLeft => new FontAwesomeIcon { Name = "fa-angles-left" };
	public static FontAwesomeIcon AnglesRight => new FontAwesomeIcon { Name = "fa-angles-right" };
	public static FontAwesomeIcon AnglesUpDown => new FontAwesomeIcon { Name = "fa-angles-up-down" };
	public static FontAwesomeIcon AnglesUp => new FontAwesomeIcon { Name = "fa-angles-up" };
	public static FontAwesomeIcon Ankh => new FontAwesomeIcon { Name = "fa-ankh" };
	public static FontAwesomeIcon Apartment => new FontAwesomeIcon { Name = "fa-apartment" };
	public static FontAwesomeIcon Aperture => new FontAwesomeIcon { Name = "fa-aperture" };
	public static FontAwesomeIcon Apostrophe => new FontAwesomeIcon { Name = "fa-apostrophe" };
	public static FontAwesomeIcon AppleCore => new FontAwesomeIcon { Name = "fa-apple-core" };
	public static FontAwesomeIcon AppleWhole => new FontAwesomeIcon { Name = "fa-apple-whole" };
	public static FontAwesomeIcon Archway => new FontAwesomeIcon { Name = "fa-archway" };
	/// <summary>
	/// Each digit of a range is its own hyphenated part: ArrowDown19 becomes "fa-arrow-down-1-9",
	/// and ArrowDown91 the reverse order "fa-arrow-down-9-1".
	/// </summary>
	public static FontAwesomeIcon ArrowDown19 => new FontAwesomeIcon { Name = "fa-arrow-down-1-9" };
	public static FontAwesomeIcon ArrowDown91 => new FontAwesomeIcon { Name = "fa-arrow-down-9-1" };
	/// <summary>
	/// Two adjacent capitals in the property name stand for two separate single-letter parts:
	/// ArrowDownAZ maps to "fa-arrow-down-a-z", not "fa-arrow-down-az".
	/// </summary>
	public static FontAwesomeIcon ArrowDownAZ => new FontAwesomeIcon { Name = "fa-arrow-down-a-z" };
	public static FontAwesomeIcon ArrowDownArrowUp => new FontAwesomeIcon { Name = "fa-arrow-down-arrow-up" };
	public static FontAwesomeIcon ArrowDownBigSmall => new FontAwesomeIcon { Name = "fa-arrow-down-big-small" };
	public static FontAwesomeIcon ArrowDownFromArc => new FontAwesomeIcon { Name = "fa-arrow-down-from-arc" };
	public static FontAwesomeIcon ArrowDownFromDottedLine => new FontAwesomeIcon { Name = "fa-arrow-down-from-dotted-line" };
	public static FontAwesomeIcon ArrowDownFromLine => new FontAwesomeIcon { Name = "fa-arrow-down-from-line" };
	/// <summary>
	/// Even very long compound names keep one hyphen per word boundary of the PascalCase name:
	/// every capital starts a new hyphenated part of
	/// "fa-arrow-down-left-and-arrow-up-right-to-center".
	/// </summary>
	public static FontAwesomeIcon ArrowDownLeftAndArrowUpRightToCenter => new FontAwesomeIcon { Name = "fa-arrow-down-left-and-arrow-up-right-to-center" };
	public static FontAwesomeIcon ArrowDownLeft => new FontAwesomeIcon { Name = "fa-arrow-down-left" };
	public static FontAwesomeIcon ArrowDownLong => new FontAwesomeIcon { Name = "fa-arrow-down-long" };
	public static FontAwesomeIcon ArrowDownRight => new FontAwesomeIcon { Name = "fa-arrow-down-right" };
	public static FontAwesomeIcon ArrowDownShortWide => new FontAwesomeIcon { Name = "fa-arrow-down-short-wide" };
	public static FontAwesomeIcon ArrowDownSmallBig => new FontAwesomeIcon { Name = "fa-arrow-down-small-big" };
	public static FontAwesomeIcon ArrowDownSquareTriangle => new FontAwesomeIcon { Name = "fa-arrow-down-square-triangle" };
	public static FontAwesomeIcon ArrowDownToArc => new FontAwesomeIcon { Name = "fa-arrow-down-to-arc" };
	public static FontAwesomeIcon ArrowDownToBracket => new FontAwesomeIcon { Name = "fa-arrow-down-to-bracket" };
	public static FontAwesomeIcon ArrowDownToDottedLine => new FontAwesomeIcon { Name = "fa-arrow-down-to-dotted-line" };
	public static FontAwesomeIcon ArrowDownToLine => new FontAwesomeIcon { Name = "fa-arrow-down-to-line" };
	public static FontAwesomeIcon ArrowDownToSquare => new FontAwesomeIcon { Name = "fa-arrow-down-to-square" };
	public static FontAwesomeIcon ArrowDownTriangleSquare => new FontAwesomeIcon { Name = "fa-arrow-down-triangle-square" };
	public static FontAwesomeIcon ArrowDownUpAcrossLine => new FontAwesomeIcon { Name = "fa-arrow-down-up-across-line" };
	public static FontAwesomeIcon ArrowDownUpLock => new FontAwesomeIcon { Name = "fa-arrow-down-up-lock" };
	public static FontAwesomeIcon ArrowDownWideShort => new FontAwesomeIcon { Name = "fa-arrow-down-wide-short" };
	public static FontAwesomeIcon ArrowDownZA => new FontAwesomeIcon { Name = "fa-arrow-down-z-a" };
	/// <summary>
	/// The bare base name follows all its ArrowDown variants, matching the longer-before-shorter
	/// order used elsewhere in this list.
	/// </summary>
	public static FontAwesomeIcon ArrowDown => new FontAwesomeIcon { Name = "fa-arrow-down" };
	public static FontAwesomeIcon ArrowLeftFromArc => new FontAwesomeIcon { Name = "fa-arrow-left-from-arc" };
	public static FontAwesomeIcon ArrowLeftFromLine => new FontAwesomeIcon { Name = "fa-arrow-left-from-line" };
	public static FontAwesomeIcon ArrowLeftLongToLine => new FontAwesomeIcon { Name = "fa-arrow-left-long-to-line" };
	public static FontAwesomeIcon ArrowLeftLong => new FontAwesomeIcon { Name = "fa-arrow-left-long" };
	public static FontAwesomeIcon ArrowLeftToArc => new FontAwesomeIcon { Name = "fa-arrow-left-to-arc" };
	public static FontAwesomeIcon ArrowLeftToLine => new FontAwesomeIcon { Name = "fa-arrow-left-to-line" };
	public static FontAwesomeIcon ArrowLeft => new FontAwesomeIcon { Name = "fa-arrow-left" };
	public static FontAwesomeIcon ArrowPointer => new FontAwesomeIcon { Name = "fa-arrow-pointer" };
	public static FontAwesomeIcon ArrowProgress => new FontAwesomeIcon { Name = "fa-arrow-progress" };
	public static FontAwesomeIcon ArrowRightArrowLeft => new FontAwesomeIcon { Name = "fa-arrow-right-arrow-left" };
	public static FontAwesomeIcon ArrowRightFromArc => new FontAwesomeIcon { Name = "fa-arrow-right-from-arc" };
	public static FontAwesomeIcon ArrowRightFromBracket => new FontAwesomeIcon { Name = "fa-arrow-right-from-bracket" };
	public static FontAwesomeIcon ArrowRightFromLine => new FontAwesomeIcon { Name = "fa-arrow-right-from-line" };
	public static FontAwesomeIcon ArrowRightLongToLine => new FontAwesomeIcon { Name = "fa-arrow-right-long-to-line" };
	public static FontAwesomeIcon ArrowRightLong => new FontAwesomeIcon { Name = "fa-arrow-right-long" };
	public static FontAwesomeIcon ArrowRightToArc => new FontAwesomeIcon { Name = "fa-arrow-right-to-arc" };
	/// <summary>
	/// Like every catalogue property, this builds a separate object per read. Setting an overlay on
	/// one ArrowRightToBracket value never affects another read of the same property.
	/// </summary>
	public static FontAwesomeIcon ArrowRightToBracket => new FontAwesomeIcon { Name = "fa-arrow-right-to-bracket" };
	public static FontAwesomeIcon ArrowRightToCity => new FontAwesomeIcon { Name = "fa-arrow-right-to-city" };
	public static FontAwesomeIcon ArrowRightToLine => new FontAwesomeIcon { Name = "fa-arrow-right-to-line" };
	public static FontAwesomeIcon ArrowRight => new FontAwesomeIcon { Name = "fa-arrow-right" };
	public static FontAwesomeIcon ArrowRotateLeft => new FontAwesomeIcon { Name = "fa-arrow-rotate-left" };
	public static FontAwesomeIcon ArrowRotateRight => new FontAwesomeIcon { Name = "fa-arrow-rotate-right" };
	public static FontAwesomeIcon ArrowTrendDown => new FontAwesomeIcon { Name = "fa-arrow-trend-down" };
	public static FontAwesomeIcon ArrowTrendUp => new FontAwesomeIcon { Name = "fa-arrow-trend-up" };
	public static FontAwesomeIcon ArrowTurnDownLeft => new FontAwesomeIcon { Name = "fa-arrow-turn-down-left" };
	public static FontAwesomeIcon ArrowTurnDownRight => new FontAwesomeIcon { Name = "fa-arrow-turn-down-right" };
	public static FontAwesomeIcon ArrowTurnDown => new FontAwesomeIcon { Name = "fa-arrow-turn-down" };
	public static FontAwesomeIcon ArrowTurnUp => new FontAwesomeIcon { Name = "fa-arrow-turn-up" };
	public static FontAwesomeIcon ArrowUp19 => new FontAwesomeIcon { Name = "fa-arrow-up-1-9" };
	public static FontAwesomeIcon ArrowUp91 => new FontAwesomeIcon { Name = "fa-arrow-up-9-1" };
	public static FontAwesomeIcon ArrowUpAZ => new FontAwesomeIcon { Name = "fa-arrow-up-a-z" };
	public static FontAwesomeIcon ArrowUpArrowDown => new FontAwesomeIcon { Name = "fa-arrow-up-arrow-down" };
	public static FontAwesomeIcon ArrowUpBigSmall => new FontAwesomeIcon { Name = "fa-arrow-up-big-small" };
	public static FontAwesomeIcon ArrowUpFromArc => new FontAwesomeIcon { Name = "fa-arrow-up-from-arc" };
	public static FontAwesomeIcon ArrowUpFromBracket => new FontAwesomeIcon { Name = "fa-arrow-up-from-bracket" };
	public static FontAwesomeIcon ArrowUpFromDottedLine => new FontAwesomeIcon { Name = "fa-arrow-up-from-dotted-line" };
	public static FontAwesomeIcon ArrowUpFromGroundWater => new FontAwesomeIcon { Name = "fa-arrow-up-from-ground-water" };
	public static FontAwesomeIcon ArrowUpFromLine => new FontAwesomeIcon { Name = "fa-arrow-up-from-line" };
	public static FontAwesomeIcon ArrowUpFromSquare => new FontAwesomeIcon { Name = "fa-arrow-up-from-square" };
	public static FontAwesomeIcon ArrowUpFromWaterPump => new FontAwesomeIcon { Name = "fa-arrow-up-from-water-pump" };
	public static FontAwesomeIcon ArrowUpToBracket => new FontAwesomeIcon { Name = "fa-arrow-up-to-bracket" };
	/// <summary>
	/// Its place in the list, after ArrowUpToBracket rather than among the other ArrowUpLeft
	/// entries, has no effect, since each property stands alone.
	/// </summary>
	public static FontAwesomeIcon ArrowUpLeftFromCircle => new FontAwesomeIcon { Name = "fa-arrow-up-left-from-circle" };
	public static FontAwesomeIcon ArrowUpLeft => new FontAwesomeIcon { Name = "fa-arrow-up-left" };
	public static FontAwesomeIcon ArrowUpLong => new FontAwesomeIcon { Name = "fa-arrow-up-long" };
	public static FontAwesomeIcon ArrowUpRightAndArrowDownLeftFromCenter => new FontAwesomeIcon { Name = "fa-arrow-up-right-and-arrow-down-left-from-center" };
	public static FontAwesomeIcon ArrowUpRightDots => new FontAwesomeIcon { Name = "fa-arrow-up-right-dots" };
	public static FontAwesomeIcon ArrowUpRightFromSquare => new FontAwesomeIcon { Name = "fa-arrow-up-right-from-square" };
	public static FontAwesomeIcon ArrowUpRight => new FontAwesomeIcon { Name = "fa-arrow-up-right" };
	public static FontAwesomeIcon ArrowUpShortWide => new FontAwesomeIcon { Name = "fa-arrow-up-short-wide" };
	public static FontAwesomeIcon ArrowUpSmallBig => new FontAwesomeIcon { Name = "fa-arrow-up-small-big" };
	public static FontAwesomeIcon ArrowUpSquareTriangle => new FontAwesomeIcon { Name = "fa-arrow-up-square-triangle" };
	public static FontAwesomeIcon ArrowUpToArc => new FontAwesomeIcon { Name = "fa-arrow-up-to-arc" };
	public static FontAwesomeIcon ArrowUpToDottedLine => new FontAwesomeIcon { Name = "fa-arrow-up-to-dotted-line" };
	public static FontAwesomeIcon ArrowUpToLine => new FontAwesomeIcon { Name = "fa-arrow-up-to-line" };
	public static FontAwesomeIcon ArrowUpTriangleSquare => new FontAwesomeIcon { Name = "fa-arrow-up-triangle-square" };
	public static FontAwesomeIcon ArrowUpWideShort => new FontAwesomeIcon { Name = "fa-arrow-up-wide-short" };
	/// <summary>
	/// ArrowUpZA follows the same two-capital rule as ArrowDownAZ and yields "fa-arrow-up-z-a".
	/// </summary>
	public static FontAwesomeIcon ArrowUpZA => new FontAwesomeIcon { Name = "fa-arrow-up-z-a" };
	public static FontAwesomeIcon ArrowUp => new FontAwesomeIcon { Name = "fa-arrow-up" };
	public static FontAwesomeIcon ArrowsCross => new FontAwesomeIcon { Name = "fa-arrows-cross" };
	public static FontAwesomeIcon ArrowsDownToLine => new FontAwesomeIcon { Name = "fa-arrows-down-to-line" };
	public static FontAwesomeIcon ArrowsDownToPeople => new FontAwesomeIcon { Name = "fa-arrows-down-to-people" };
	public static FontAwesomeIcon ArrowsFromDottedLine => new FontAwesomeIcon { Name = "fa-arrows-from-dotted-line" };
	public static FontAwesomeIcon ArrowsFromLine => new FontAwesomeIcon { Name = "fa-arrows-from-line" };
	public static FontAwesomeIcon ArrowsLeftRightToLine => new FontAwesomeIcon { Name = "fa-arrows-left-right-to-line" };
	public static FontAwesomeIcon ArrowsLeftRight => new FontAwesomeIcon { Name = "fa-arrows-left-right" };
	public static FontAwesomeIcon ArrowsMaximize => new FontAwesomeIcon { Name = "fa-arrows-maximize" };
	public static FontAwesomeIcon ArrowsMinimize => new FontAwesomeIcon { Name = "fa-arrows-minimize" };
	/// <summary>
	/// A trailing digit becomes its own hyphenated part: ArrowsRepeat1 maps to
	/// "fa-arrows-repeat-1".
	/// </summary>
	public static FontAwesomeIcon ArrowsRepeat1 => new FontAwesomeIcon { Name = "fa-arrows-repeat-1" };
	public static FontAwesomeIcon ArrowsRepeat => new FontAwesomeIcon { Name = "fa-arrows-repeat" };
	public static FontAwesomeIcon ArrowsRetweet => new FontAwesomeIcon { Name = "fa-arrows-retweet" };
	/// <summary>
	/// Serves as the base icon of ArrowsRotateMicrochip. Because this property builds a new object
	/// on each read, attaching the microchip overlay there does not change a plain ArrowsRotate
	/// elsewhere.
	/// </summary>
	public static FontAwesomeIcon ArrowsRotate => new FontAwesomeIcon { Name = "fa-arrows-rotate" };
	public static FontAwesomeIcon ArrowsSpin => new FontAwesomeIcon { Name = "fa-arrows-spin" };
	public static FontAwesomeIcon ArrowsSplitUpAndLeft => new FontAwesomeIcon { Name = "fa-arrows-split-up-and-left" };
	public static FontAwesomeIcon ArrowsToCircle => new FontAwesomeIcon { Name = "fa-arrows-to-circle" };
	public static FontAwesomeIcon ArrowsToDot => new FontAwesomeIcon { Name = "fa-arrows-to-dot" };
	public static FontAwesomeIcon ArrowsToDottedLine => new FontAwesomeIcon { Name = "fa-arrows-to-dotted-line" };
	public static FontAwesomeIcon ArrowsToEye => new FontAwesomeIcon { Name = "fa-arrows-to-eye" };
	public static FontAwesomeIcon ArrowsToLine => new FontAwesomeIcon { Name = "fa-arrows-to-line" };
	public static FontAwesomeIcon ArrowsTurnRight => new FontAwesomeIcon { Name = "fa-arrows-turn-right" };
	public static FontAwesomeIcon ArrowsTurnToDots => new FontAwesomeIcon { Name = "fa-arrows-turn-to-dots" };
	public static FontAwesomeIcon ArrowsUpDownLeftRight => new FontAwesomeIcon { Name = "fa-arrows-up-down-left-right" };
	public static FontAwesomeIcon ArrowsUpDown => new FontAwesomeIcon { Name = "fa-arrows-up-down" };
	public static FontAwesomeIcon ArrowsUpToLine => new FontAwesomeIcon { Name = "fa-arrows-up-to-line" };
	/// <summary>
	/// Simple one-word names need no conversion beyond lowercasing and the "fa-" prefix: Asterisk
	/// becomes "fa-asterisk".
	/// </summary>
	public static FontAwesomeIcon Asterisk => new FontAwesomeIcon { Name = "fa-asterisk" };
	public static FontAwesomeIcon At => new FontAwesomeIcon { Name = "fa-at" };
	public static FontAwesomeIcon AtomSimple => new FontAwesomeIcon { Name = "fa-atom-simple" };
	public static FontAwesomeIcon Atom => new FontAwesomeIcon { Name = "fa-atom" };
	public static FontAwesomeIcon AudioDescriptionSlash => new FontAwesomeIcon { Name = "fa-audio-description-slash" };
	public static FontAwesomeIcon AudioDescription => new FontAwesomeIcon { Name = "fa-audio-description" };
	public static FontAwesomeIcon AustralSign => new FontAwesomeIcon { Name = "fa-austral-sign" };
	public static FontAwesomeIcon Avocado => new FontAwesomeIcon { Name = "fa-avocado" };
	public static FontAwesomeIcon AwardSimple => new FontAwesomeIcon { Name = "fa-award-simple" };
	public static FontAwesomeIcon Award => new FontAwesomeIcon { Name = "fa-award" };
	public static FontAwesomeIcon AxeBattle => new FontAwesomeIcon { Name = "fa-axe-battle" };
	public static FontAwesomeIcon Axe => new FontAwesomeIcon { Name = "fa-axe" };
	/// <summary>
	/// Maps to "fa-b", the second single-letter entry after A, built with a fresh instance on each
	/// read like the rest.
	/// </summary>
	public static FontAwesomeIcon B => new FontAwesomeIcon { Name = "fa-b" };
	public static FontAwesomeIcon BabyCarriage => new FontAwesomeIcon { Name = "fa-baby-carriage" };
	public static FontAwesomeIcon Baby => new FontAwesomeIcon { Name = "fa-baby" };
	public static FontAwesomeIcon Backpack => new FontAwesomeIcon { Name = "fa-backpack" };
	public static FontAwesomeIcon BackwardFast => new FontAwesomeIcon { Name = "fa-backward-fast" };
	/// <summary>
	/// Last catalogue entry. As with every property in this region, only Name is set, so
	/// BackwardStep.MakeSolid() or BackwardStep.MakeThin() is needed to choose a style in the same
	/// expression.
	/// </summary>
	public static FontAwesomeIcon BackwardStep => new FontAwesomeIcon { Name = "fa-backward-step" };
	#endregion
}
