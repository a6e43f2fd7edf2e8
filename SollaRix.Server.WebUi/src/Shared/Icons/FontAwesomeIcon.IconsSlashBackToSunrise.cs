/*
 * Supplies a catalogue of icon values for the user interface. Each one is a static get-only
 * property that builds a new FontAwesomeIcon and sets its Name to a fixed string: "fa-" followed
 * by the property name in lower-case, hyphen-separated form. The class extends IconBase from the
 * imported Havit Blazor library, so any of these values can go wherever an IconBase is expected.
 * Because the class is partial, the compiler merges these members with every other partial
 * declaration of it. The properties share no state and need no call order.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;
public partial class FontAwesomeIcon : IconBase
{
	/// <summary>
	/// The getter is expression-bodied, so every read runs the initializer again and returns a new
	/// object. Two reads of SlashBack are distinct, and ReferenceEquals on them returns false.
	/// Changing the Name of a returned instance affects only that instance, never later reads.
	/// </summary>
	public static FontAwesomeIcon SlashBack => new() { Name = $"fa-slash-back" };

	/// <summary>
	/// The $ prefix has no placeholders, so the interpolated string is just its literal text,
	/// "fa-slash-forward". Nothing about it varies between reads.
	/// </summary>
	public static FontAwesomeIcon SlashForward => new() { Name = $"fa-slash-forward" };

	/// <summary>
	/// Shows the naming rule for a bare stem: Slash gives "fa-slash", while SlashBack above gives
	/// "fa-slash-back" because each capital letter starts a new hyphen-separated lower-case word.
	/// </summary>
	public static FontAwesomeIcon Slash => new() { Name = $"fa-slash" };

	/// <summary>
	/// Name is assigned in an object initializer, which needs an accessible set or init accessor on
	/// Name. The initializer runs after the parameterless constructor, so it overwrites any Name
	/// that constructor assigns.
	/// </summary>
	public static FontAwesomeIcon Sleigh => new() { Name = $"fa-sleigh" };

	public static FontAwesomeIcon Slider => new() { Name = $"fa-slider" };

	/// <summary>
	/// SlidersSimple and SlidersUp carry their own class strings, "fa-sliders-simple" and
	/// "fa-sliders-up". They are separate values from Sliders, not modifiers applied to it.
	/// </summary>
	public static FontAwesomeIcon SlidersSimple => new() { Name = $"fa-sliders-simple" };

	public static FontAwesomeIcon SlidersUp => new() { Name = $"fa-sliders-up" };

	/// <summary>
	/// The bare stem comes after its longer variants here. Find entries by property name rather
	/// than by position in the list.
	/// </summary>
	public static FontAwesomeIcon Sliders => new() { Name = $"fa-sliders" };

	public static FontAwesomeIcon SlotMachine => new() { Name = $"fa-slot-machine" };

	public static FontAwesomeIcon Smog => new() { Name = $"fa-smog" };

	public static FontAwesomeIcon Smoke => new() { Name = $"fa-smoke" };

	public static FontAwesomeIcon Smoking => new() { Name = $"fa-smoking" };

	public static FontAwesomeIcon Snake => new() { Name = $"fa-snake" };

	public static FontAwesomeIcon Snooze => new() { Name = $"fa-snooze" };

	public static FontAwesomeIcon SnowBlowing => new() { Name = $"fa-snow-blowing" };

	/// <summary>
	/// SnowflakeDroplets becomes "fa-snowflake-droplets". Snowflakes, two lines down, ends in a
	/// lower-case s, so it stays one word, "fa-snowflakes", rather than splitting into
	/// "snowflake-s".
	/// </summary>
	public static FontAwesomeIcon SnowflakeDroplets => new() { Name = $"fa-snowflake-droplets" };

	public static FontAwesomeIcon Snowflake => new() { Name = $"fa-snowflake" };

	public static FontAwesomeIcon Snowflakes => new() { Name = $"fa-snowflakes" };

	public static FontAwesomeIcon SnowmanHead => new() { Name = $"fa-snowman-head" };

	public static FontAwesomeIcon Snowman => new() { Name = $"fa-snowman" };

	public static FontAwesomeIcon Snowplow => new() { Name = $"fa-snowplow" };

	public static FontAwesomeIcon Soap => new() { Name = $"fa-soap" };

	public static FontAwesomeIcon Socks => new() { Name = $"fa-socks" };

	public static FontAwesomeIcon SoftServe => new() { Name = $"fa-soft-serve" };

	public static FontAwesomeIcon SolarPanel => new() { Name = $"fa-solar-panel" };

	public static FontAwesomeIcon SolarSystem => new() { Name = $"fa-solar-system" };

	/// <summary>
	/// SortDown, SortUp and Sort give three different strings. Picking the wrong property changes
	/// only the Name that is produced; the type stays FontAwesomeIcon either way.
	/// </summary>
	public static FontAwesomeIcon SortDown => new() { Name = $"fa-sort-down" };

	public static FontAwesomeIcon SortUp => new() { Name = $"fa-sort-up" };

	public static FontAwesomeIcon Sort => new() { Name = $"fa-sort" };

	public static FontAwesomeIcon Spa => new() { Name = $"fa-spa" };

	/// <summary>
	/// A long name traced through the rule: SpaceStationMoonConstruction has four capitals, so it
	/// gives four segments, "space-station-moon-construction", after the "fa-" prefix.
	/// </summary>
	public static FontAwesomeIcon SpaceStationMoonConstruction => new() { Name = $"fa-space-station-moon-construction" };

	public static FontAwesomeIcon SpaceStationMoon => new() { Name = $"fa-space-station-moon" };

	public static FontAwesomeIcon Spade => new() { Name = $"fa-spade" };

	/// <summary>
	/// SpaghettiMonsterFlying becomes "fa-spaghetti-monster-flying". The words keep the property's
	/// order and are not rearranged.
	/// </summary>
	public static FontAwesomeIcon SpaghettiMonsterFlying => new() { Name = $"fa-spaghetti-monster-flying" };

	public static FontAwesomeIcon Sparkle => new() { Name = $"fa-sparkle" };

	public static FontAwesomeIcon Sparkles => new() { Name = $"fa-sparkles" };

	public static FontAwesomeIcon Speaker => new() { Name = $"fa-speaker" };

	public static FontAwesomeIcon Speakers => new() { Name = $"fa-speakers" };

	public static FontAwesomeIcon SpellCheck => new() { Name = $"fa-spell-check" };

	public static FontAwesomeIcon SpiderBlackWidow => new() { Name = $"fa-spider-black-widow" };

	public static FontAwesomeIcon SpiderWeb => new() { Name = $"fa-spider-web" };

	public static FontAwesomeIcon Spider => new() { Name = $"fa-spider" };

	/// <summary>
	/// SpinnerThird becomes "fa-spinner-third", and Spinner on the next entry gives the shorter
	/// "fa-spinner". The two strings differ only by the trailing segment.
	/// </summary>
	public static FontAwesomeIcon SpinnerThird => new() { Name = $"fa-spinner-third" };

	public static FontAwesomeIcon Spinner => new() { Name = $"fa-spinner" };

	public static FontAwesomeIcon Split => new() { Name = $"fa-split" };

	public static FontAwesomeIcon Splotch => new() { Name = $"fa-splotch" };

	public static FontAwesomeIcon Spoon => new() { Name = $"fa-spoon" };

	public static FontAwesomeIcon Sportsball => new() { Name = $"fa-sportsball" };

	public static FontAwesomeIcon SprayCanSparkles => new() { Name = $"fa-spray-can-sparkles" };

	public static FontAwesomeIcon SprayCan => new() { Name = $"fa-spray-can" };

	public static FontAwesomeIcon SprinklerCeiling => new() { Name = $"fa-sprinkler-ceiling" };

	public static FontAwesomeIcon Sprinkler => new() { Name = $"fa-sprinkler" };

	/// <summary>
	/// A digit becomes its own segment: Square0 gives "fa-square-0". The ten entries from Square0
	/// to Square9 differ only in that last character.
	/// </summary>
	public static FontAwesomeIcon Square0 => new() { Name = $"fa-square-0" };

	public static FontAwesomeIcon Square1 => new() { Name = $"fa-square-1" };

	public static FontAwesomeIcon Square2 => new() { Name = $"fa-square-2" };

	public static FontAwesomeIcon Square3 => new() { Name = $"fa-square-3" };

	public static FontAwesomeIcon Square4 => new() { Name = $"fa-square-4" };

	public static FontAwesomeIcon Square5 => new() { Name = $"fa-square-5" };

	public static FontAwesomeIcon Square6 => new() { Name = $"fa-square-6" };

	public static FontAwesomeIcon Square7 => new() { Name = $"fa-square-7" };

	public static FontAwesomeIcon Square8 => new() { Name = $"fa-square-8" };

	public static FontAwesomeIcon Square9 => new() { Name = $"fa-square-9" };

	/// <summary>
	/// SquareALock gives "fa-square-a-lock". The single capital A is its own one-letter segment, so
	/// the string holds "a-lock" and not "alock".
	/// </summary>
	public static FontAwesomeIcon SquareALock => new() { Name = $"fa-square-a-lock" };

	/// <summary>
	/// Single-letter entries such as SquareA, SquareB and so on each give "fa-square-" plus the
	/// lower-case letter. For example, SquareA gives "fa-square-a".
	/// </summary>
	public static FontAwesomeIcon SquareA => new() { Name = $"fa-square-a" };

	public static FontAwesomeIcon SquareAmpersand => new() { Name = $"fa-square-ampersand" };

	/// <summary>
	/// Direction words stack in property order: SquareArrowDownLeft gives
	/// "fa-square-arrow-down-left", with down before left exactly as in the name.
	/// </summary>
	public static FontAwesomeIcon SquareArrowDownLeft => new() { Name = $"fa-square-arrow-down-left" };

	public static FontAwesomeIcon SquareArrowDownRight => new() { Name = $"fa-square-arrow-down-right" };

	public static FontAwesomeIcon SquareArrowDown => new() { Name = $"fa-square-arrow-down" };

	public static FontAwesomeIcon SquareArrowLeft => new() { Name = $"fa-square-arrow-left" };

	public static FontAwesomeIcon SquareArrowRight => new() { Name = $"fa-square-arrow-right" };

	public static FontAwesomeIcon SquareArrowUpLeft => new() { Name = $"fa-square-arrow-up-left" };

	public static FontAwesomeIcon SquareArrowUpRight => new() { Name = $"fa-square-arrow-up-right" };

	public static FontAwesomeIcon SquareArrowUp => new() { Name = $"fa-square-arrow-up" };

	public static FontAwesomeIcon SquareB => new() { Name = $"fa-square-b" };

	public static FontAwesomeIcon SquareBolt => new() { Name = $"fa-square-bolt" };

	public static FontAwesomeIcon SquareC => new() { Name = $"fa-square-c" };

	public static FontAwesomeIcon SquareCaretDown => new() { Name = $"fa-square-caret-down" };

	public static FontAwesomeIcon SquareCaretLeft => new() { Name = $"fa-square-caret-left" };

	public static FontAwesomeIcon SquareCaretRight => new() { Name = $"fa-square-caret-right" };

	public static FontAwesomeIcon SquareCaretUp => new() { Name = $"fa-square-caret-up" };

	public static FontAwesomeIcon SquareCheck => new() { Name = $"fa-square-check" };

	public static FontAwesomeIcon SquareChevronDown => new() { Name = $"fa-square-chevron-down" };

	public static FontAwesomeIcon SquareChevronLeft => new() { Name = $"fa-square-chevron-left" };

	public static FontAwesomeIcon SquareChevronRight => new() { Name = $"fa-square-chevron-right" };

	public static FontAwesomeIcon SquareChevronUp => new() { Name = $"fa-square-chevron-up" };

	public static FontAwesomeIcon SquareCode => new() { Name = $"fa-square-code" };

	public static FontAwesomeIcon SquareD => new() { Name = $"fa-square-d" };

	/// <summary>
	/// SquareDashedCirclePlus gives "fa-square-dashed-circle-plus". SquareDashed on the next entry
	/// gives "fa-square-dashed", which is the same string without the last two segments.
	/// </summary>
	public static FontAwesomeIcon SquareDashedCirclePlus => new() { Name = $"fa-square-dashed-circle-plus" };

	public static FontAwesomeIcon SquareDashed => new() { Name = $"fa-square-dashed" };

	public static FontAwesomeIcon SquareDivide => new() { Name = $"fa-square-divide" };

	public static FontAwesomeIcon SquareDollar => new() { Name = $"fa-square-dollar" };

	public static FontAwesomeIcon SquareDownLeft => new() { Name = $"fa-square-down-left" };

	public static FontAwesomeIcon SquareDownRight => new() { Name = $"fa-square-down-right" };

	public static FontAwesomeIcon SquareDown => new() { Name = $"fa-square-down" };

	public static FontAwesomeIcon SquareE => new() { Name = $"fa-square-e" };

	/// <summary>
	/// SquareEllipsisVertical and SquareEllipsis differ by the trailing "-vertical". Each read
	/// still builds its own instance.
	/// </summary>
	public static FontAwesomeIcon SquareEllipsisVertical => new() { Name = $"fa-square-ellipsis-vertical" };

	public static FontAwesomeIcon SquareEllipsis => new() { Name = $"fa-square-ellipsis" };

	public static FontAwesomeIcon SquareEnvelope => new() { Name = $"fa-square-envelope" };

	public static FontAwesomeIcon SquareExclamation => new() { Name = $"fa-square-exclamation" };

	public static FontAwesomeIcon SquareF => new() { Name = $"fa-square-f" };

	public static FontAwesomeIcon SquareFragile => new() { Name = $"fa-square-fragile" };

	public static FontAwesomeIcon SquareFull => new() { Name = $"fa-square-full" };

	public static FontAwesomeIcon SquareG => new() { Name = $"fa-square-g" };

	public static FontAwesomeIcon SquareH => new() { Name = $"fa-square-h" };

	public static FontAwesomeIcon SquareHeart => new() { Name = $"fa-square-heart" };

	public static FontAwesomeIcon SquareI => new() { Name = $"fa-square-i" };

	public static FontAwesomeIcon SquareInfo => new() { Name = $"fa-square-info" };

	public static FontAwesomeIcon SquareJ => new() { Name = $"fa-square-j" };

	public static FontAwesomeIcon SquareK => new() { Name = $"fa-square-k" };

	public static FontAwesomeIcon SquareKanban => new() { Name = $"fa-square-kanban" };

	public static FontAwesomeIcon SquareL => new() { Name = $"fa-square-l" };

	public static FontAwesomeIcon SquareLeft => new() { Name = $"fa-square-left" };

	public static FontAwesomeIcon SquareList => new() { Name = $"fa-square-list" };

	public static FontAwesomeIcon SquareM => new() { Name = $"fa-square-m" };

	public static FontAwesomeIcon SquareMinus => new() { Name = $"fa-square-minus" };

	public static FontAwesomeIcon SquareN => new() { Name = $"fa-square-n" };

	/// <summary>
	/// SquareNfi gives "fa-square-nfi". The lower-case letters after N stay in one segment, so no
	/// hyphen is added between them.
	/// </summary>
	public static FontAwesomeIcon SquareNfi => new() { Name = $"fa-square-nfi" };

	public static FontAwesomeIcon SquareO => new() { Name = $"fa-square-o" };

	public static FontAwesomeIcon SquareP => new() { Name = $"fa-square-p" };

	/// <summary>
	/// SquareParkingSlash gives "fa-square-parking-slash". The Slash suffix is only part of the
	/// fixed text; no separate flag or property is set.
	/// </summary>
	public static FontAwesomeIcon SquareParkingSlash => new() { Name = $"fa-square-parking-slash" };

	public static FontAwesomeIcon SquareParking => new() { Name = $"fa-square-parking" };

	public static FontAwesomeIcon SquarePen => new() { Name = $"fa-square-pen" };

	public static FontAwesomeIcon SquarePersonConfined => new() { Name = $"fa-square-person-confined" };

	public static FontAwesomeIcon SquarePhoneFlip => new() { Name = $"fa-square-phone-flip" };

	public static FontAwesomeIcon SquarePhoneHangup => new() { Name = $"fa-square-phone-hangup" };

	public static FontAwesomeIcon SquarePhone => new() { Name = $"fa-square-phone" };

	public static FontAwesomeIcon SquarePlus => new() { Name = $"fa-square-plus" };

	public static FontAwesomeIcon SquarePollHorizontal => new() { Name = $"fa-square-poll-horizontal" };

	public static FontAwesomeIcon SquarePollVertical => new() { Name = $"fa-square-poll-vertical" };

	public static FontAwesomeIcon SquareQ => new() { Name = $"fa-square-q" };

	public static FontAwesomeIcon SquareQuarters => new() { Name = $"fa-square-quarters" };

	public static FontAwesomeIcon SquareQuestion => new() { Name = $"fa-square-question" };

	public static FontAwesomeIcon SquareQuote => new() { Name = $"fa-square-quote" };

	public static FontAwesomeIcon SquareR => new() { Name = $"fa-square-r" };

	public static FontAwesomeIcon SquareRight => new() { Name = $"fa-square-right" };

	public static FontAwesomeIcon SquareRing => new() { Name = $"fa-square-ring" };

	/// <summary>
	/// SquareRootVariable gives "fa-square-root-variable", and SquareRoot gives "fa-square-root".
	/// Both start with the same text as Square, but they are separate strings, not Square with
	/// something added.
	/// </summary>
	public static FontAwesomeIcon SquareRootVariable => new() { Name = $"fa-square-root-variable" };

	public static FontAwesomeIcon SquareRoot => new() { Name = $"fa-square-root" };

	public static FontAwesomeIcon SquareRss => new() { Name = $"fa-square-rss" };

	public static FontAwesomeIcon SquareS => new() { Name = $"fa-square-s" };

	public static FontAwesomeIcon SquareShareNodes => new() { Name = $"fa-square-share-nodes" };

	public static FontAwesomeIcon SquareSlidersVertical => new() { Name = $"fa-square-sliders-vertical" };

	public static FontAwesomeIcon SquareSliders => new() { Name = $"fa-square-sliders" };

	public static FontAwesomeIcon SquareSmall => new() { Name = $"fa-square-small" };

	public static FontAwesomeIcon SquareStar => new() { Name = $"fa-square-star" };

	public static FontAwesomeIcon SquareT => new() { Name = $"fa-square-t" };

	public static FontAwesomeIcon SquareTerminal => new() { Name = $"fa-square-terminal" };

	/// <summary>
	/// SquareThisWayUp gives "fa-square-this-way-up". Short words such as Way and Up get their own
	/// segments like any other capitalised word.
	/// </summary>
	public static FontAwesomeIcon SquareThisWayUp => new() { Name = $"fa-square-this-way-up" };

	public static FontAwesomeIcon SquareU => new() { Name = $"fa-square-u" };

	public static FontAwesomeIcon SquareUpLeft => new() { Name = $"fa-square-up-left" };

	public static FontAwesomeIcon SquareUpRight => new() { Name = $"fa-square-up-right" };

	public static FontAwesomeIcon SquareUp => new() { Name = $"fa-square-up" };

	public static FontAwesomeIcon SquareUser => new() { Name = $"fa-square-user" };

	public static FontAwesomeIcon SquareV => new() { Name = $"fa-square-v" };

	public static FontAwesomeIcon SquareVirus => new() { Name = $"fa-square-virus" };

	public static FontAwesomeIcon SquareW => new() { Name = $"fa-square-w" };

	public static FontAwesomeIcon SquareX => new() { Name = $"fa-square-x" };

	public static FontAwesomeIcon SquareXmark => new() { Name = $"fa-square-xmark" };

	public static FontAwesomeIcon SquareY => new() { Name = $"fa-square-y" };

	public static FontAwesomeIcon SquareZ => new() { Name = $"fa-square-z" };

	/// <summary>
	/// The bare stem Square gives "fa-square". It comes after every Square-prefixed entry in this
	/// list.
	/// </summary>
	public static FontAwesomeIcon Square => new() { Name = $"fa-square" };

	public static FontAwesomeIcon Squid => new() { Name = $"fa-squid" };

	public static FontAwesomeIcon Squirrel => new() { Name = $"fa-squirrel" };

	public static FontAwesomeIcon StaffSnake => new() { Name = $"fa-staff-snake" };

	public static FontAwesomeIcon Staff => new() { Name = $"fa-staff" };

	public static FontAwesomeIcon Stairs => new() { Name = $"fa-stairs" };

	public static FontAwesomeIcon Stamp => new() { Name = $"fa-stamp" };

	/// <summary>
	/// StandardDefinition gives "fa-standard-definition". The name is kept as written and is not
	/// shortened.
	/// </summary>
	public static FontAwesomeIcon StandardDefinition => new() { Name = $"fa-standard-definition" };

	public static FontAwesomeIcon Stapler => new() { Name = $"fa-stapler" };

	public static FontAwesomeIcon StarAndCrescent => new() { Name = $"fa-star-and-crescent" };

	public static FontAwesomeIcon StarChristmas => new() { Name = $"fa-star-christmas" };

	public static FontAwesomeIcon StarExclamation => new() { Name = $"fa-star-exclamation" };

	public static FontAwesomeIcon StarHalfStroke => new() { Name = $"fa-star-half-stroke" };

	public static FontAwesomeIcon StarHalf => new() { Name = $"fa-star-half" };

	/// <summary>
	/// Small words are split too: StarOfDavid gives "fa-star-of-david", with "of" as its own
	/// segment because the property name capitalises it.
	/// </summary>
	public static FontAwesomeIcon StarOfDavid => new() { Name = $"fa-star-of-david" };

	public static FontAwesomeIcon StarOfLife => new() { Name = $"fa-star-of-life" };

	/// <summary>
	/// StarSharpHalfStroke gives "fa-star-sharp-half-stroke". Sharp is just one more word in the
	/// fixed class text, so it selects nothing beyond that string.
	/// </summary>
	public static FontAwesomeIcon StarSharpHalfStroke => new() { Name = $"fa-star-sharp-half-stroke" };

	public static FontAwesomeIcon StarSharpHalf => new() { Name = $"fa-star-sharp-half" };

	public static FontAwesomeIcon StarSharp => new() { Name = $"fa-star-sharp" };

	public static FontAwesomeIcon StarShooting => new() { Name = $"fa-star-shooting" };

	public static FontAwesomeIcon Star => new() { Name = $"fa-star" };

	/// <summary>
	/// The longest name in this list: StarfighterTwinIonEngineAdvanced has five capitals, so it
	/// gives five segments after "fa-".
	/// </summary>
	public static FontAwesomeIcon StarfighterTwinIonEngineAdvanced => new() { Name = $"fa-starfighter-twin-ion-engine-advanced" };

	public static FontAwesomeIcon StarfighterTwinIonEngine => new() { Name = $"fa-starfighter-twin-ion-engine" };

	public static FontAwesomeIcon Starfighter => new() { Name = $"fa-starfighter" };

	public static FontAwesomeIcon Stars => new() { Name = $"fa-stars" };

	public static FontAwesomeIcon StarshipFreighter => new() { Name = $"fa-starship-freighter" };

	public static FontAwesomeIcon Starship => new() { Name = $"fa-starship" };

	public static FontAwesomeIcon Steak => new() { Name = $"fa-steak" };

	public static FontAwesomeIcon SteeringWheel => new() { Name = $"fa-steering-wheel" };

	public static FontAwesomeIcon SterlingSign => new() { Name = $"fa-sterling-sign" };

	public static FontAwesomeIcon Stethoscope => new() { Name = $"fa-stethoscope" };

	public static FontAwesomeIcon Stocking => new() { Name = $"fa-stocking" };

	public static FontAwesomeIcon Stomach => new() { Name = $"fa-stomach" };

	public static FontAwesomeIcon Stop => new() { Name = $"fa-stop" };

	/// <summary>
	/// A run of digits stays together: Stopwatch20 gives "fa-stopwatch-20" and not
	/// "fa-stopwatch-2-0". Only the change from letters to digits adds a hyphen.
	/// </summary>
	public static FontAwesomeIcon Stopwatch20 => new() { Name = $"fa-stopwatch-20" };

	public static FontAwesomeIcon Stopwatch => new() { Name = $"fa-stopwatch" };

	public static FontAwesomeIcon StoreLock => new() { Name = $"fa-store-lock" };

	public static FontAwesomeIcon StoreSlash => new() { Name = $"fa-store-slash" };

	public static FontAwesomeIcon Store => new() { Name = $"fa-store" };

	public static FontAwesomeIcon Strawberry => new() { Name = $"fa-strawberry" };

	public static FontAwesomeIcon StreetView => new() { Name = $"fa-street-view" };

	public static FontAwesomeIcon Stretcher => new() { Name = $"fa-stretcher" };

	public static FontAwesomeIcon Strikethrough => new() { Name = $"fa-strikethrough" };

	/// <summary>
	/// Stroopwafel has one capital, so it gives the single segment "fa-stroopwafel".
	/// </summary>
	public static FontAwesomeIcon Stroopwafel => new() { Name = $"fa-stroopwafel" };

	public static FontAwesomeIcon Subscript => new() { Name = $"fa-subscript" };

	/// <summary>
	/// SubtitlesSlash gives "fa-subtitles-slash". Subtitles on the next entry gives "fa-subtitles";
	/// each returns its own new object.
	/// </summary>
	public static FontAwesomeIcon SubtitlesSlash => new() { Name = $"fa-subtitles-slash" };

	public static FontAwesomeIcon Subtitles => new() { Name = $"fa-subtitles" };

	public static FontAwesomeIcon SuitcaseMedical => new() { Name = $"fa-suitcase-medical" };

	public static FontAwesomeIcon SuitcaseRolling => new() { Name = $"fa-suitcase-rolling" };

	public static FontAwesomeIcon Suitcase => new() { Name = $"fa-suitcase" };

	/// <summary>
	/// The Sun entries, SunBright through SunPlantWilt, each add their own segments after "sun".
	/// SunPlantWilt, for example, gives "fa-sun-plant-wilt".
	/// </summary>
	public static FontAwesomeIcon SunBright => new() { Name = $"fa-sun-bright" };

	public static FontAwesomeIcon SunCloud => new() { Name = $"fa-sun-cloud" };

	public static FontAwesomeIcon SunDust => new() { Name = $"fa-sun-dust" };

	public static FontAwesomeIcon SunHaze => new() { Name = $"fa-sun-haze" };

	public static FontAwesomeIcon SunPlantWilt => new() { Name = $"fa-sun-plant-wilt" };

	public static FontAwesomeIcon Sun => new() { Name = $"fa-sun" };

	public static FontAwesomeIcon Sunglasses => new() { Name = $"fa-sunglasses" };

	/// <summary>
	/// Sunrise is the last entry in this list and gives "fa-sunrise". A new entry written like the
	/// others keeps one rule: its Name must be "fa-" plus the hyphenated lower-case form of its
	/// property name, because that string is the only thing that sets one icon value apart from
	/// another.
	/// </summary>
	public static FontAwesomeIcon Sunrise => new() { Name = $"fa-sunrise" };
}
