/*
 * Supplies a catalogue of ready-made FontAwesomeIcon values, each exposed as a static property
 * that builds a new instance with a fixed Name string. Each string is "fa-" followed by the
 * property name in lower case, with a hyphen before each word or digit that starts with a capital
 * or number. No state is shared: every read runs its initializer again, so a caller can change the
 * returned object without affecting any other read. Because the class is declared partial, these
 * members merge at compile time with any other declaration of FontAwesomeIcon, which derives from
 * IconBase in the Havit Blazor web components.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
    /// <summary>
    /// Each property is expression-bodied (=&gt;), not an initialized field, so the getter runs on
    /// every access and allocates a new object. ReferenceEquals(ChessQueen, ChessQueen) is
    /// therefore false. Reading one of these inside a frequently re-rendered component allocates
    /// each time unless the caller keeps the result.
    /// </summary>
    public static FontAwesomeIcon ChessQueen => new FontAwesomeIcon { Name = "fa-chess-queen" };

    /// <summary>
    /// Name is assigned in an object initializer, which runs after the parameterless constructor.
    /// Any default Name set by a constructor is replaced by this string. Here the three words
    /// Chess, Rook and Piece become "fa-chess-rook-piece".
    /// </summary>
    public static FontAwesomeIcon ChessRookPiece => new FontAwesomeIcon { Name = "fa-chess-rook-piece" };

    /// <summary>
    /// ChessRook's string is a leading part of ChessRookPiece's. The two are still distinct, exact
    /// values, and each property fixes its own string without deriving it from another.
    /// </summary>
    public static FontAwesomeIcon ChessRook => new FontAwesomeIcon { Name = "fa-chess-rook" };

    /// <summary>
    /// The plain base name follows its longer variants. Declaration order among static properties
    /// has no effect on behaviour, so moving an entry only changes readability, never results.
    /// </summary>
    public static FontAwesomeIcon Chess => new FontAwesomeIcon { Name = "fa-chess" };

    public static FontAwesomeIcon Chestnut => new FontAwesomeIcon { Name = "fa-chestnut" };

    /// <summary>
    /// The singular Chevron family maps to "fa-chevron-…", while ChevronsDown and its siblings
    /// below add the plural "s" to the same word. A one-letter difference in the property name
    /// selects a different string, so the two families are not interchangeable.
    /// </summary>
    public static FontAwesomeIcon ChevronDown => new FontAwesomeIcon { Name = "fa-chevron-down" };

    public static FontAwesomeIcon ChevronLeft => new FontAwesomeIcon { Name = "fa-chevron-left" };

    public static FontAwesomeIcon ChevronRight => new FontAwesomeIcon { Name = "fa-chevron-right" };

    public static FontAwesomeIcon ChevronUp => new FontAwesomeIcon { Name = "fa-chevron-up" };

    /// <summary>
    /// ChevronsDown gives "fa-chevrons-down". The plural letter stays attached to its word, with no
    /// hyphen, because no capital letter starts a new word inside "Chevrons".
    /// </summary>
    public static FontAwesomeIcon ChevronsDown => new FontAwesomeIcon { Name = "fa-chevrons-down" };

    public static FontAwesomeIcon ChevronsLeft => new FontAwesomeIcon { Name = "fa-chevrons-left" };

    public static FontAwesomeIcon ChevronsRight => new FontAwesomeIcon { Name = "fa-chevrons-right" };

    public static FontAwesomeIcon ChevronsUp => new FontAwesomeIcon { Name = "fa-chevrons-up" };

    /// <summary>
    /// The name ChfSign is written with only its first letter capitalised. That is why it maps to
    /// the single word "chf" in "fa-chf-sign" rather than to three hyphenated letters.
    /// </summary>
    public static FontAwesomeIcon ChfSign => new FontAwesomeIcon { Name = "fa-chf-sign" };

    public static FontAwesomeIcon ChildCombatant => new FontAwesomeIcon { Name = "fa-child-combatant" };

    public static FontAwesomeIcon ChildDress => new FontAwesomeIcon { Name = "fa-child-dress" };

    public static FontAwesomeIcon ChildReaching => new FontAwesomeIcon { Name = "fa-child-reaching" };

    /// <summary>
    /// The one-word entry Child maps simply to "fa-child". It sits after the three hyphenated Child
    /// variants above, in the same base-after-variants arrangement used by Chess.
    /// </summary>
    public static FontAwesomeIcon Child => new FontAwesomeIcon { Name = "fa-child" };

    public static FontAwesomeIcon Children => new FontAwesomeIcon { Name = "fa-children" };

    public static FontAwesomeIcon Chimney => new FontAwesomeIcon { Name = "fa-chimney" };

    public static FontAwesomeIcon Chopsticks => new FontAwesomeIcon { Name = "fa-chopsticks" };

    public static FontAwesomeIcon Church => new FontAwesomeIcon { Name = "fa-church" };

    /// <summary>
    /// A C# identifier may not start with a digit, but a digit can follow letters. Circle0 through
    /// Circle9 each map the trailing digit to its own hyphenated segment, so Circle0 becomes
    /// "fa-circle-0".
    /// </summary>
    public static FontAwesomeIcon Circle0 => new FontAwesomeIcon { Name = "fa-circle-0" };

    public static FontAwesomeIcon Circle1 => new FontAwesomeIcon { Name = "fa-circle-1" };

    public static FontAwesomeIcon Circle2 => new FontAwesomeIcon { Name = "fa-circle-2" };

    public static FontAwesomeIcon Circle3 => new FontAwesomeIcon { Name = "fa-circle-3" };

    public static FontAwesomeIcon Circle4 => new FontAwesomeIcon { Name = "fa-circle-4" };

    public static FontAwesomeIcon Circle5 => new FontAwesomeIcon { Name = "fa-circle-5" };

    public static FontAwesomeIcon Circle6 => new FontAwesomeIcon { Name = "fa-circle-6" };

    public static FontAwesomeIcon Circle7 => new FontAwesomeIcon { Name = "fa-circle-7" };

    public static FontAwesomeIcon Circle8 => new FontAwesomeIcon { Name = "fa-circle-8" };

    public static FontAwesomeIcon Circle9 => new FontAwesomeIcon { Name = "fa-circle-9" };

    /// <summary>
    /// A single trailing capital is treated as a word of its own, so CircleA becomes "fa-circle-a".
    /// The single-letter entries, A through Z, appear among the other Circle names in alphabetical
    /// position rather than as one block.
    /// </summary>
    public static FontAwesomeIcon CircleA => new FontAwesomeIcon { Name = "fa-circle-a" };

    public static FontAwesomeIcon CircleAmpersand => new FontAwesomeIcon { Name = "fa-circle-ampersand" };

    /// <summary>
    /// Each capital after the first starts a new hyphenated segment. Circle, Arrow, Down and Left
    /// give "fa-circle-arrow-down-left", four segments after the "fa-" prefix.
    /// </summary>
    public static FontAwesomeIcon CircleArrowDownLeft => new FontAwesomeIcon { Name = "fa-circle-arrow-down-left" };

    public static FontAwesomeIcon CircleArrowDownRight => new FontAwesomeIcon { Name = "fa-circle-arrow-down-right" };

    public static FontAwesomeIcon CircleArrowDown => new FontAwesomeIcon { Name = "fa-circle-arrow-down" };

    public static FontAwesomeIcon CircleArrowLeft => new FontAwesomeIcon { Name = "fa-circle-arrow-left" };

    public static FontAwesomeIcon CircleArrowRight => new FontAwesomeIcon { Name = "fa-circle-arrow-right" };

    public static FontAwesomeIcon CircleArrowUpLeft => new FontAwesomeIcon { Name = "fa-circle-arrow-up-left" };

    public static FontAwesomeIcon CircleArrowUpRight => new FontAwesomeIcon { Name = "fa-circle-arrow-up-right" };

    public static FontAwesomeIcon CircleArrowUp => new FontAwesomeIcon { Name = "fa-circle-arrow-up" };

    public static FontAwesomeIcon CircleB => new FontAwesomeIcon { Name = "fa-circle-b" };

    public static FontAwesomeIcon CircleBolt => new FontAwesomeIcon { Name = "fa-circle-bolt" };

    public static FontAwesomeIcon CircleBookOpen => new FontAwesomeIcon { Name = "fa-circle-book-open" };

    public static FontAwesomeIcon CircleBookmark => new FontAwesomeIcon { Name = "fa-circle-bookmark" };

    public static FontAwesomeIcon CircleC => new FontAwesomeIcon { Name = "fa-circle-c" };

    public static FontAwesomeIcon CircleCalendar => new FontAwesomeIcon { Name = "fa-circle-calendar" };

    public static FontAwesomeIcon CircleCamera => new FontAwesomeIcon { Name = "fa-circle-camera" };

    public static FontAwesomeIcon CircleCaretDown => new FontAwesomeIcon { Name = "fa-circle-caret-down" };

    public static FontAwesomeIcon CircleCaretLeft => new FontAwesomeIcon { Name = "fa-circle-caret-left" };

    public static FontAwesomeIcon CircleCaretRight => new FontAwesomeIcon { Name = "fa-circle-caret-right" };

    public static FontAwesomeIcon CircleCaretUp => new FontAwesomeIcon { Name = "fa-circle-caret-up" };

    public static FontAwesomeIcon CircleCheck => new FontAwesomeIcon { Name = "fa-circle-check" };

    public static FontAwesomeIcon CircleChevronDown => new FontAwesomeIcon { Name = "fa-circle-chevron-down" };

    public static FontAwesomeIcon CircleChevronLeft => new FontAwesomeIcon { Name = "fa-circle-chevron-left" };

    public static FontAwesomeIcon CircleChevronRight => new FontAwesomeIcon { Name = "fa-circle-chevron-right" };

    public static FontAwesomeIcon CircleChevronUp => new FontAwesomeIcon { Name = "fa-circle-chevron-up" };

    public static FontAwesomeIcon CircleD => new FontAwesomeIcon { Name = "fa-circle-d" };

    public static FontAwesomeIcon CircleDashed => new FontAwesomeIcon { Name = "fa-circle-dashed" };

    public static FontAwesomeIcon CircleDivide => new FontAwesomeIcon { Name = "fa-circle-divide" };

    /// <summary>
    /// Short connecting words keep the same rule. CircleDollarToSlot splits at each capital into
    /// "fa-circle-dollar-to-slot", so "To" becomes its own segment.
    /// </summary>
    public static FontAwesomeIcon CircleDollarToSlot => new FontAwesomeIcon { Name = "fa-circle-dollar-to-slot" };

    public static FontAwesomeIcon CircleDollar => new FontAwesomeIcon { Name = "fa-circle-dollar" };

    public static FontAwesomeIcon CircleDot => new FontAwesomeIcon { Name = "fa-circle-dot" };

    public static FontAwesomeIcon CircleDownLeft => new FontAwesomeIcon { Name = "fa-circle-down-left" };

    public static FontAwesomeIcon CircleDownRight => new FontAwesomeIcon { Name = "fa-circle-down-right" };

    public static FontAwesomeIcon CircleDown => new FontAwesomeIcon { Name = "fa-circle-down" };

    public static FontAwesomeIcon CircleE => new FontAwesomeIcon { Name = "fa-circle-e" };

    /// <summary>
    /// CircleEllipsisVertical and CircleEllipsis differ only by the trailing word. Each maps to its
    /// own exact string, and neither property refers to the other.
    /// </summary>
    public static FontAwesomeIcon CircleEllipsisVertical => new FontAwesomeIcon { Name = "fa-circle-ellipsis-vertical" };

    public static FontAwesomeIcon CircleEllipsis => new FontAwesomeIcon { Name = "fa-circle-ellipsis" };

    public static FontAwesomeIcon CircleEnvelope => new FontAwesomeIcon { Name = "fa-circle-envelope" };

    public static FontAwesomeIcon CircleEuro => new FontAwesomeIcon { Name = "fa-circle-euro" };

    public static FontAwesomeIcon CircleExclamationCheck => new FontAwesomeIcon { Name = "fa-circle-exclamation-check" };

    public static FontAwesomeIcon CircleExclamation => new FontAwesomeIcon { Name = "fa-circle-exclamation" };

    public static FontAwesomeIcon CircleF => new FontAwesomeIcon { Name = "fa-circle-f" };

    public static FontAwesomeIcon CircleG => new FontAwesomeIcon { Name = "fa-circle-g" };

    public static FontAwesomeIcon CircleH => new FontAwesomeIcon { Name = "fa-circle-h" };

    /// <summary>
    /// CircleHalfStroke and CircleHalf are separate entries. The -stroke form adds one more segment
    /// to the string and does not change CircleHalf's value.
    /// </summary>
    public static FontAwesomeIcon CircleHalfStroke => new FontAwesomeIcon { Name = "fa-circle-half-stroke" };

    public static FontAwesomeIcon CircleHalf => new FontAwesomeIcon { Name = "fa-circle-half" };

    public static FontAwesomeIcon CircleHeart => new FontAwesomeIcon { Name = "fa-circle-heart" };

    /// <summary>
    /// CircleI maps to the letter "fa-circle-i", while Circle1 above maps to the digit
    /// "fa-circle-1". The two property names look alike in many fonts, so a swap compiles but picks
    /// the other string.
    /// </summary>
    public static FontAwesomeIcon CircleI => new FontAwesomeIcon { Name = "fa-circle-i" };

    public static FontAwesomeIcon CircleInfo => new FontAwesomeIcon { Name = "fa-circle-info" };

    public static FontAwesomeIcon CircleJ => new FontAwesomeIcon { Name = "fa-circle-j" };

    public static FontAwesomeIcon CircleK => new FontAwesomeIcon { Name = "fa-circle-k" };

    /// <summary>
    /// CircleL likewise pairs visually with Circle1 and CircleI. The trailing letter is lowercased
    /// into "fa-circle-l".
    /// </summary>
    public static FontAwesomeIcon CircleL => new FontAwesomeIcon { Name = "fa-circle-l" };

    public static FontAwesomeIcon CircleLeft => new FontAwesomeIcon { Name = "fa-circle-left" };

    public static FontAwesomeIcon CircleLocationArrow => new FontAwesomeIcon { Name = "fa-circle-location-arrow" };

    public static FontAwesomeIcon CircleM => new FontAwesomeIcon { Name = "fa-circle-m" };

    public static FontAwesomeIcon CircleMicrophoneLines => new FontAwesomeIcon { Name = "fa-circle-microphone-lines" };

    public static FontAwesomeIcon CircleMicrophone => new FontAwesomeIcon { Name = "fa-circle-microphone" };

    public static FontAwesomeIcon CircleMinus => new FontAwesomeIcon { Name = "fa-circle-minus" };

    public static FontAwesomeIcon CircleN => new FontAwesomeIcon { Name = "fa-circle-n" };

    public static FontAwesomeIcon CircleNodes => new FontAwesomeIcon { Name = "fa-circle-nodes" };

    public static FontAwesomeIcon CircleNotch => new FontAwesomeIcon { Name = "fa-circle-notch" };

    /// <summary>
    /// CircleO ends in the capital letter O, unlike Circle0, which ends in the digit zero. They map
    /// to "fa-circle-o" and "fa-circle-0" respectively.
    /// </summary>
    public static FontAwesomeIcon CircleO => new FontAwesomeIcon { Name = "fa-circle-o" };

    public static FontAwesomeIcon CircleP => new FontAwesomeIcon { Name = "fa-circle-p" };

    public static FontAwesomeIcon CircleParking => new FontAwesomeIcon { Name = "fa-circle-parking" };

    public static FontAwesomeIcon CirclePause => new FontAwesomeIcon { Name = "fa-circle-pause" };

    public static FontAwesomeIcon CirclePhoneFlip => new FontAwesomeIcon { Name = "fa-circle-phone-flip" };

    public static FontAwesomeIcon CirclePhoneHangup => new FontAwesomeIcon { Name = "fa-circle-phone-hangup" };

    public static FontAwesomeIcon CirclePhone => new FontAwesomeIcon { Name = "fa-circle-phone" };

    public static FontAwesomeIcon CirclePlay => new FontAwesomeIcon { Name = "fa-circle-play" };

    public static FontAwesomeIcon CirclePlus => new FontAwesomeIcon { Name = "fa-circle-plus" };

    public static FontAwesomeIcon CircleQ => new FontAwesomeIcon { Name = "fa-circle-q" };

    public static FontAwesomeIcon CircleQuarterStroke => new FontAwesomeIcon { Name = "fa-circle-quarter-stroke" };

    public static FontAwesomeIcon CircleQuarter => new FontAwesomeIcon { Name = "fa-circle-quarter" };

    /// <summary>
    /// CircleQuarters differs from CircleQuarter only by a final "s". It maps to
    /// "fa-circle-quarters", a separate string from "fa-circle-quarter".
    /// </summary>
    public static FontAwesomeIcon CircleQuarters => new FontAwesomeIcon { Name = "fa-circle-quarters" };

    public static FontAwesomeIcon CircleQuestion => new FontAwesomeIcon { Name = "fa-circle-question" };

    public static FontAwesomeIcon CircleR => new FontAwesomeIcon { Name = "fa-circle-r" };

    public static FontAwesomeIcon CircleRadiation => new FontAwesomeIcon { Name = "fa-circle-radiation" };

    public static FontAwesomeIcon CircleRight => new FontAwesomeIcon { Name = "fa-circle-right" };

    /// <summary>
    /// CircleS is the letter S and maps to "fa-circle-s", not the digit form of Circle5 above. The
    /// two names look close enough to confuse when read quickly.
    /// </summary>
    public static FontAwesomeIcon CircleS => new FontAwesomeIcon { Name = "fa-circle-s" };

    public static FontAwesomeIcon CircleSmall => new FontAwesomeIcon { Name = "fa-circle-small" };

    public static FontAwesomeIcon CircleSortDown => new FontAwesomeIcon { Name = "fa-circle-sort-down" };

    public static FontAwesomeIcon CircleSortUp => new FontAwesomeIcon { Name = "fa-circle-sort-up" };

    public static FontAwesomeIcon CircleSort => new FontAwesomeIcon { Name = "fa-circle-sort" };

    public static FontAwesomeIcon CircleStar => new FontAwesomeIcon { Name = "fa-circle-star" };

    public static FontAwesomeIcon CircleSterling => new FontAwesomeIcon { Name = "fa-circle-sterling" };

    public static FontAwesomeIcon CircleStop => new FontAwesomeIcon { Name = "fa-circle-stop" };

    public static FontAwesomeIcon CircleT => new FontAwesomeIcon { Name = "fa-circle-t" };

    /// <summary>
    /// CircleThreeQuartersStroke is the longest name in this group. Splitting at each of its four
    /// capitals gives "fa-circle-three-quarters-stroke".
    /// </summary>
    public static FontAwesomeIcon CircleThreeQuartersStroke => new FontAwesomeIcon { Name = "fa-circle-three-quarters-stroke" };

    public static FontAwesomeIcon CircleThreeQuarters => new FontAwesomeIcon { Name = "fa-circle-three-quarters" };

    public static FontAwesomeIcon CircleTrash => new FontAwesomeIcon { Name = "fa-circle-trash" };

    public static FontAwesomeIcon CircleU => new FontAwesomeIcon { Name = "fa-circle-u" };

    public static FontAwesomeIcon CircleUpLeft => new FontAwesomeIcon { Name = "fa-circle-up-left" };

    public static FontAwesomeIcon CircleUpRight => new FontAwesomeIcon { Name = "fa-circle-up-right" };

    public static FontAwesomeIcon CircleUp => new FontAwesomeIcon { Name = "fa-circle-up" };

    public static FontAwesomeIcon CircleUser => new FontAwesomeIcon { Name = "fa-circle-user" };

    public static FontAwesomeIcon CircleV => new FontAwesomeIcon { Name = "fa-circle-v" };

    public static FontAwesomeIcon CircleVideo => new FontAwesomeIcon { Name = "fa-circle-video" };

    public static FontAwesomeIcon CircleW => new FontAwesomeIcon { Name = "fa-circle-w" };

    public static FontAwesomeIcon CircleWaveformLines => new FontAwesomeIcon { Name = "fa-circle-waveform-lines" };

    public static FontAwesomeIcon CircleX => new FontAwesomeIcon { Name = "fa-circle-x" };

    /// <summary>
    /// CircleXmark treats "mark" as part of the same word because it begins lower case. The result
    /// is "fa-circle-xmark", not the separate letter entry CircleX above.
    /// </summary>
    public static FontAwesomeIcon CircleXmark => new FontAwesomeIcon { Name = "fa-circle-xmark" };

    public static FontAwesomeIcon CircleY => new FontAwesomeIcon { Name = "fa-circle-y" };

    public static FontAwesomeIcon CircleYen => new FontAwesomeIcon { Name = "fa-circle-yen" };

    public static FontAwesomeIcon CircleZ => new FontAwesomeIcon { Name = "fa-circle-z" };

    /// <summary>
    /// Circle, the base entry, maps to "fa-circle". Because a C# class cannot contain a member that
    /// shares the class's own name, only FontAwesomeIcon itself is excluded as a property name, and
    /// Circle is allowed.
    /// </summary>
    public static FontAwesomeIcon Circle => new FontAwesomeIcon { Name = "fa-circle" };

    public static FontAwesomeIcon CirclesOverlap => new FontAwesomeIcon { Name = "fa-circles-overlap" };

    public static FontAwesomeIcon CitrusSlice => new FontAwesomeIcon { Name = "fa-citrus-slice" };

    public static FontAwesomeIcon Citrus => new FontAwesomeIcon { Name = "fa-citrus" };

    public static FontAwesomeIcon City => new FontAwesomeIcon { Name = "fa-city" };

    public static FontAwesomeIcon ClapperboardPlay => new FontAwesomeIcon { Name = "fa-clapperboard-play" };

    public static FontAwesomeIcon Clapperboard => new FontAwesomeIcon { Name = "fa-clapperboard" };

    public static FontAwesomeIcon Clarinet => new FontAwesomeIcon { Name = "fa-clarinet" };

    public static FontAwesomeIcon ClawMarks => new FontAwesomeIcon { Name = "fa-claw-marks" };

    /// <summary>
    /// Clipboard variants put their qualifier after the base word. ClipboardListCheck yields
    /// "fa-clipboard-list-check", which is distinct from ClipboardCheck's "fa-clipboard-check".
    /// </summary>
    public static FontAwesomeIcon ClipboardCheck => new FontAwesomeIcon { Name = "fa-clipboard-check" };

    public static FontAwesomeIcon ClipboardListCheck => new FontAwesomeIcon { Name = "fa-clipboard-list-check" };

    public static FontAwesomeIcon ClipboardList => new FontAwesomeIcon { Name = "fa-clipboard-list" };

    public static FontAwesomeIcon ClipboardMedical => new FontAwesomeIcon { Name = "fa-clipboard-medical" };

    public static FontAwesomeIcon ClipboardPrescription => new FontAwesomeIcon { Name = "fa-clipboard-prescription" };

    public static FontAwesomeIcon ClipboardQuestion => new FontAwesomeIcon { Name = "fa-clipboard-question" };

    public static FontAwesomeIcon ClipboardUser => new FontAwesomeIcon { Name = "fa-clipboard-user" };

    public static FontAwesomeIcon Clipboard => new FontAwesomeIcon { Name = "fa-clipboard" };

    public static FontAwesomeIcon ClockDesk => new FontAwesomeIcon { Name = "fa-clock-desk" };

    /// <summary>
    /// The clock-face names spell the hour in words, and a "Thirty" suffix adds one more segment.
    /// ClockEightThirty gives "fa-clock-eight-thirty", while ClockEight gives "fa-clock-eight".
    /// </summary>
    public static FontAwesomeIcon ClockEightThirty => new FontAwesomeIcon { Name = "fa-clock-eight-thirty" };

    public static FontAwesomeIcon ClockEight => new FontAwesomeIcon { Name = "fa-clock-eight" };

    public static FontAwesomeIcon ClockElevenThirty => new FontAwesomeIcon { Name = "fa-clock-eleven-thirty" };

    public static FontAwesomeIcon ClockEleven => new FontAwesomeIcon { Name = "fa-clock-eleven" };

    public static FontAwesomeIcon ClockFiveThirty => new FontAwesomeIcon { Name = "fa-clock-five-thirty" };

    public static FontAwesomeIcon ClockFive => new FontAwesomeIcon { Name = "fa-clock-five" };

    public static FontAwesomeIcon ClockFourThirty => new FontAwesomeIcon { Name = "fa-clock-four-thirty" };

    public static FontAwesomeIcon ClockNineThirty => new FontAwesomeIcon { Name = "fa-clock-nine-thirty" };

    public static FontAwesomeIcon ClockNine => new FontAwesomeIcon { Name = "fa-clock-nine" };

    public static FontAwesomeIcon ClockOneThirty => new FontAwesomeIcon { Name = "fa-clock-one-thirty" };

    public static FontAwesomeIcon ClockOne => new FontAwesomeIcon { Name = "fa-clock-one" };

    public static FontAwesomeIcon ClockRotateLeft => new FontAwesomeIcon { Name = "fa-clock-rotate-left" };

    public static FontAwesomeIcon ClockSevenThirty => new FontAwesomeIcon { Name = "fa-clock-seven-thirty" };

    public static FontAwesomeIcon ClockSeven => new FontAwesomeIcon { Name = "fa-clock-seven" };

    public static FontAwesomeIcon ClockSixThirty => new FontAwesomeIcon { Name = "fa-clock-six-thirty" };

    public static FontAwesomeIcon ClockSix => new FontAwesomeIcon { Name = "fa-clock-six" };

    public static FontAwesomeIcon ClockTenThirty => new FontAwesomeIcon { Name = "fa-clock-ten-thirty" };

    public static FontAwesomeIcon ClockTen => new FontAwesomeIcon { Name = "fa-clock-ten" };

    public static FontAwesomeIcon ClockThreeThirty => new FontAwesomeIcon { Name = "fa-clock-three-thirty" };

    public static FontAwesomeIcon ClockThree => new FontAwesomeIcon { Name = "fa-clock-three" };

    public static FontAwesomeIcon ClockTwelveThirty => new FontAwesomeIcon { Name = "fa-clock-twelve-thirty" };

    public static FontAwesomeIcon ClockTwelve => new FontAwesomeIcon { Name = "fa-clock-twelve" };

    public static FontAwesomeIcon ClockTwoThirty => new FontAwesomeIcon { Name = "fa-clock-two-thirty" };

    public static FontAwesomeIcon ClockTwo => new FontAwesomeIcon { Name = "fa-clock-two" };

    /// <summary>
    /// Clock is the base entry for the group above. It maps to "fa-clock" and, like every entry
    /// here, returns a new instance on each read.
    /// </summary>
    public static FontAwesomeIcon Clock => new FontAwesomeIcon { Name = "fa-clock" };

    public static FontAwesomeIcon Clone => new FontAwesomeIcon { Name = "fa-clone" };

    /// <summary>
    /// ClosedCaptioningSlash keeps "Captioning" as one segment because it has no inner capital. The
    /// result is "fa-closed-captioning-slash".
    /// </summary>
    public static FontAwesomeIcon ClosedCaptioningSlash => new FontAwesomeIcon { Name = "fa-closed-captioning-slash" };

    public static FontAwesomeIcon ClosedCaptioning => new FontAwesomeIcon { Name = "fa-closed-captioning" };

    public static FontAwesomeIcon ClothesHanger => new FontAwesomeIcon { Name = "fa-clothes-hanger" };

    public static FontAwesomeIcon CloudArrowDown => new FontAwesomeIcon { Name = "fa-cloud-arrow-down" };

    public static FontAwesomeIcon CloudArrowUp => new FontAwesomeIcon { Name = "fa-cloud-arrow-up" };

    public static FontAwesomeIcon CloudBinary => new FontAwesomeIcon { Name = "fa-cloud-binary" };

    public static FontAwesomeIcon CloudBoltMoon => new FontAwesomeIcon { Name = "fa-cloud-bolt-moon" };

    public static FontAwesomeIcon CloudBoltSun => new FontAwesomeIcon { Name = "fa-cloud-bolt-sun" };

    public static FontAwesomeIcon CloudBolt => new FontAwesomeIcon { Name = "fa-cloud-bolt" };

    public static FontAwesomeIcon CloudCheck => new FontAwesomeIcon { Name = "fa-cloud-check" };

    public static FontAwesomeIcon CloudDrizzle => new FontAwesomeIcon { Name = "fa-cloud-drizzle" };

    public static FontAwesomeIcon CloudExclamation => new FontAwesomeIcon { Name = "fa-cloud-exclamation" };

    public static FontAwesomeIcon CloudFog => new FontAwesomeIcon { Name = "fa-cloud-fog" };

    /// <summary>
    /// CloudHailMixed and CloudHail produce "fa-cloud-hail-mixed" and "fa-cloud-hail". Each is an
    /// exact, separate value.
    /// </summary>
    public static FontAwesomeIcon CloudHailMixed => new FontAwesomeIcon { Name = "fa-cloud-hail-mixed" };

    public static FontAwesomeIcon CloudHail => new FontAwesomeIcon { Name = "fa-cloud-hail" };

    public static FontAwesomeIcon CloudMeatball => new FontAwesomeIcon { Name = "fa-cloud-meatball" };

    public static FontAwesomeIcon CloudMinus => new FontAwesomeIcon { Name = "fa-cloud-minus" };

    public static FontAwesomeIcon CloudMoonRain => new FontAwesomeIcon { Name = "fa-cloud-moon-rain" };

    public static FontAwesomeIcon CloudMoon => new FontAwesomeIcon { Name = "fa-cloud-moon" };

    public static FontAwesomeIcon CloudMusic => new FontAwesomeIcon { Name = "fa-cloud-music" };

    public static FontAwesomeIcon CloudPlus => new FontAwesomeIcon { Name = "fa-cloud-plus" };

    public static FontAwesomeIcon CloudQuestion => new FontAwesomeIcon { Name = "fa-cloud-question" };

    public static FontAwesomeIcon CloudRain => new FontAwesomeIcon { Name = "fa-cloud-rain" };

    /// <summary>
    /// CloudRainbow is one word, "Rainbow", so it maps to "fa-cloud-rainbow" rather than splitting
    /// into rain plus bow. Its string shares the leading text of CloudRain's "fa-cloud-rain" but is
    /// a different value.
    /// </summary>
    public static FontAwesomeIcon CloudRainbow => new FontAwesomeIcon { Name = "fa-cloud-rainbow" };

    public static FontAwesomeIcon CloudShowersHeavy => new FontAwesomeIcon { Name = "fa-cloud-showers-heavy" };

    public static FontAwesomeIcon CloudShowersWater => new FontAwesomeIcon { Name = "fa-cloud-showers-water" };

    public static FontAwesomeIcon CloudShowers => new FontAwesomeIcon { Name = "fa-cloud-showers" };

    public static FontAwesomeIcon CloudSlash => new FontAwesomeIcon { Name = "fa-cloud-slash" };

    public static FontAwesomeIcon CloudSleet => new FontAwesomeIcon { Name = "fa-cloud-sleet" };

    public static FontAwesomeIcon CloudSnow => new FontAwesomeIcon { Name = "fa-cloud-snow" };

    /// <summary>
    /// This is the last entry. A new one follows the same single-line pattern, and its property
    /// name must not repeat one declared in this or any other declaration of the partial class,
    /// because duplicate member names in one type fail to compile. Nothing here checks the Name
    /// string, so a mistyped value still compiles.
    /// </summary>
    public static FontAwesomeIcon CloudSunRain => new FontAwesomeIcon { Name = "fa-cloud-sun-rain" };
}
