/*
 * Supplies a catalogue of ready-made icon values: each static property builds a new
 * FontAwesomeIcon, which derives from IconBase, and sets its Name to a hyphenated class string
 * prefixed with "fa-" and derived from the property name. The properties share no state and
 * nothing is cached, so every read runs an object initializer and gives the caller an instance of
 * its own. No call order matters. Each entry depends only on the parameterless constructor used by
 * the target-typed "new()" and on Name being assignable in an initializer.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
    /// <summary>
    /// Because the property uses "=&gt;", its body is a getter that runs on every access rather
    /// than a field set up once. Two reads of BringFront therefore give two distinct objects, and
    /// whatever a caller changes on one does not reach the next read. Code that needs one stable
    /// reference, for instance to compare by reference or to reuse inside a loop, should read the
    /// property once and keep the result.
    /// </summary>
    public static FontAwesomeIcon BringFront => new() { Name = "fa-bring-front" };
    public static FontAwesomeIcon Broccoli => new() { Name = "fa-broccoli" };
    public static FontAwesomeIcon BroomBall => new() { Name = "fa-broom-ball" };
    public static FontAwesomeIcon BroomWide => new() { Name = "fa-broom-wide" };
    /// <summary>
    /// Entries follow a fixed order in which the compound variants of a stem come before the bare
    /// stem. Here BroomBall and BroomWide precede Broom, and further down BugSlash precedes Bug,
    /// which precedes Bugs. Placing new entries by the same rule keeps a stem and its variants
    /// together.
    /// </summary>
    public static FontAwesomeIcon Broom => new() { Name = "fa-broom" };
    public static FontAwesomeIcon Browser => new() { Name = "fa-browser" };
    public static FontAwesomeIcon Browsers => new() { Name = "fa-browsers" };
    public static FontAwesomeIcon Brush => new() { Name = "fa-brush" };
    public static FontAwesomeIcon Bucket => new() { Name = "fa-bucket" };
    public static FontAwesomeIcon BugSlash => new() { Name = "fa-bug-slash" };
    public static FontAwesomeIcon Bug => new() { Name = "fa-bug" };
    public static FontAwesomeIcon Bugs => new() { Name = "fa-bugs" };
    /// <summary>
    /// Property name and class string follow one mapping: each capital letter in the PascalCase
    /// name opens a new lowercase segment, the segments are joined by hyphens, and "fa-" is put in
    /// front. Tracing BuildingCircleArrowRight gives Building, Circle, Arrow and Right, hence
    /// "fa-building-circle-arrow-right". Nothing here checks the literal against the mapping or
    /// against any icon set, so a mistyped string still compiles.
    /// </summary>
    public static FontAwesomeIcon BuildingCircleArrowRight => new() { Name = "fa-building-circle-arrow-right" };
    public static FontAwesomeIcon BuildingCircleCheck => new() { Name = "fa-building-circle-check" };
    public static FontAwesomeIcon BuildingCircleExclamation => new() { Name = "fa-building-circle-exclamation" };
    public static FontAwesomeIcon BuildingCircleXmark => new() { Name = "fa-building-circle-xmark" };
    public static FontAwesomeIcon BuildingColumns => new() { Name = "fa-building-columns" };
    public static FontAwesomeIcon BuildingFlag => new() { Name = "fa-building-flag" };
    public static FontAwesomeIcon BuildingLock => new() { Name = "fa-building-lock" };
    /// <summary>
    /// Acronyms are written as one capitalised word in the property, so BuildingNgo yields the
    /// single segment "ngo" rather than one segment per letter. BuildingUn, CameraCctv and
    /// CassetteVhs below are mapped the same way.
    /// </summary>
    public static FontAwesomeIcon BuildingNgo => new() { Name = "fa-building-ngo" };
    public static FontAwesomeIcon BuildingShield => new() { Name = "fa-building-shield" };
    public static FontAwesomeIcon BuildingUn => new() { Name = "fa-building-un" };
    public static FontAwesomeIcon BuildingUser => new() { Name = "fa-building-user" };
    public static FontAwesomeIcon BuildingWheat => new() { Name = "fa-building-wheat" };
    /// <summary>
    /// Building comes after all of its Building-prefixed variants and before Buildings. The bare
    /// stem sits after its hyphenated forms and ahead of any longer single word built on it.
    /// </summary>
    public static FontAwesomeIcon Building => new() { Name = "fa-building" };
    public static FontAwesomeIcon Buildings => new() { Name = "fa-buildings" };
    public static FontAwesomeIcon Bullhorn => new() { Name = "fa-bullhorn" };
    public static FontAwesomeIcon BullseyeArrow => new() { Name = "fa-bullseye-arrow" };
    public static FontAwesomeIcon BullseyePointer => new() { Name = "fa-bullseye-pointer" };
    public static FontAwesomeIcon Bullseye => new() { Name = "fa-bullseye" };
    public static FontAwesomeIcon BuoyMooring => new() { Name = "fa-buoy-mooring" };
    public static FontAwesomeIcon Buoy => new() { Name = "fa-buoy" };
    public static FontAwesomeIcon BurgerCheese => new() { Name = "fa-burger-cheese" };
    public static FontAwesomeIcon BurgerFries => new() { Name = "fa-burger-fries" };
    public static FontAwesomeIcon BurgerGlass => new() { Name = "fa-burger-glass" };
    public static FontAwesomeIcon BurgerLettuce => new() { Name = "fa-burger-lettuce" };
    public static FontAwesomeIcon BurgerSoda => new() { Name = "fa-burger-soda" };
    public static FontAwesomeIcon Burger => new() { Name = "fa-burger" };
    public static FontAwesomeIcon Burrito => new() { Name = "fa-burrito" };
    public static FontAwesomeIcon Burst => new() { Name = "fa-burst" };
    public static FontAwesomeIcon BusSchool => new() { Name = "fa-bus-school" };
    public static FontAwesomeIcon BusSimple => new() { Name = "fa-bus-simple" };
    /// <summary>
    /// The ordering compares the hyphenated strings, with a hyphen ranking before the end of the
    /// string and the end ranking before any letter. So "fa-bus-school" and "fa-bus-simple" come
    /// first, then "fa-bus", then "fa-business-time". The same comparison puts Car before
    /// CaravanSimple.
    /// </summary>
    public static FontAwesomeIcon Bus => new() { Name = "fa-bus" };
    public static FontAwesomeIcon BusinessTime => new() { Name = "fa-business-time" };
    public static FontAwesomeIcon Butter => new() { Name = "fa-butter" };
    /// <summary>
    /// The single-letter property follows the same mapping: one capital gives the lone segment "c".
    /// Like every entry, it returns a fresh instance on each read.
    /// </summary>
    public static FontAwesomeIcon C => new() { Name = "fa-c" };
    public static FontAwesomeIcon Cabin => new() { Name = "fa-cabin" };
    public static FontAwesomeIcon CabinetFiling => new() { Name = "fa-cabinet-filing" };
    public static FontAwesomeIcon CableCar => new() { Name = "fa-cable-car" };
    public static FontAwesomeIcon Cactus => new() { Name = "fa-cactus" };
    public static FontAwesomeIcon CakeCandles => new() { Name = "fa-cake-candles" };
    public static FontAwesomeIcon CakeSlice => new() { Name = "fa-cake-slice" };
    public static FontAwesomeIcon CalculatorSimple => new() { Name = "fa-calculator-simple" };
    public static FontAwesomeIcon Calculator => new() { Name = "fa-calculator" };
    public static FontAwesomeIcon CalendarArrowDown => new() { Name = "fa-calendar-arrow-down" };
    public static FontAwesomeIcon CalendarArrowUp => new() { Name = "fa-calendar-arrow-up" };
    public static FontAwesomeIcon CalendarCheck => new() { Name = "fa-calendar-check" };
    public static FontAwesomeIcon CalendarCircleExclamation => new() { Name = "fa-calendar-circle-exclamation" };
    public static FontAwesomeIcon CalendarCircleMinus => new() { Name = "fa-calendar-circle-minus" };
    public static FontAwesomeIcon CalendarCirclePlus => new() { Name = "fa-calendar-circle-plus" };
    public static FontAwesomeIcon CalendarCircleUser => new() { Name = "fa-calendar-circle-user" };
    public static FontAwesomeIcon CalendarClock => new() { Name = "fa-calendar-clock" };
    public static FontAwesomeIcon CalendarDay => new() { Name = "fa-calendar-day" };
    public static FontAwesomeIcon CalendarDays => new() { Name = "fa-calendar-days" };
    public static FontAwesomeIcon CalendarExclamation => new() { Name = "fa-calendar-exclamation" };
    public static FontAwesomeIcon CalendarHeart => new() { Name = "fa-calendar-heart" };
    public static FontAwesomeIcon CalendarImage => new() { Name = "fa-calendar-image" };
    public static FontAwesomeIcon CalendarLinesPen => new() { Name = "fa-calendar-lines-pen" };
    public static FontAwesomeIcon CalendarLines => new() { Name = "fa-calendar-lines" };
    public static FontAwesomeIcon CalendarMinus => new() { Name = "fa-calendar-minus" };
    public static FontAwesomeIcon CalendarPen => new() { Name = "fa-calendar-pen" };
    public static FontAwesomeIcon CalendarPlus => new() { Name = "fa-calendar-plus" };
    public static FontAwesomeIcon CalendarRange => new() { Name = "fa-calendar-range" };
    public static FontAwesomeIcon CalendarStar => new() { Name = "fa-calendar-star" };
    public static FontAwesomeIcon CalendarUsers => new() { Name = "fa-calendar-users" };
    public static FontAwesomeIcon CalendarWeek => new() { Name = "fa-calendar-week" };
    public static FontAwesomeIcon CalendarXmark => new() { Name = "fa-calendar-xmark" };
    /// <summary>
    /// Twenty-three Calendar-prefixed variants sit above the bare Calendar, and Calendars follows
    /// it, so a new calendar variant belongs inside that run. It is placed by the same comparison,
    /// which is why CalendarLinesPen precedes CalendarLines and CalendarCircleUser precedes
    /// CalendarClock.
    /// </summary>
    public static FontAwesomeIcon Calendar => new() { Name = "fa-calendar" };
    public static FontAwesomeIcon Calendars => new() { Name = "fa-calendars" };
    public static FontAwesomeIcon Camcorder => new() { Name = "fa-camcorder" };
    public static FontAwesomeIcon CameraCctv => new() { Name = "fa-camera-cctv" };
    public static FontAwesomeIcon CameraMovie => new() { Name = "fa-camera-movie" };
    public static FontAwesomeIcon CameraPolaroid => new() { Name = "fa-camera-polaroid" };
    public static FontAwesomeIcon CameraRetro => new() { Name = "fa-camera-retro" };
    public static FontAwesomeIcon CameraRotate => new() { Name = "fa-camera-rotate" };
    public static FontAwesomeIcon CameraSecurity => new() { Name = "fa-camera-security" };
    public static FontAwesomeIcon CameraSlash => new() { Name = "fa-camera-slash" };
    public static FontAwesomeIcon CameraViewfinder => new() { Name = "fa-camera-viewfinder" };
    public static FontAwesomeIcon CameraWebSlash => new() { Name = "fa-camera-web-slash" };
    public static FontAwesomeIcon CameraWeb => new() { Name = "fa-camera-web" };
    public static FontAwesomeIcon Camera => new() { Name = "fa-camera" };
    public static FontAwesomeIcon Campfire => new() { Name = "fa-campfire" };
    public static FontAwesomeIcon Campground => new() { Name = "fa-campground" };
    /// <summary>
    /// CanFood follows Campground and precedes CandleHolder, even though its stem "can" is shorter
    /// than "candle". The comparison runs on the strings: "fa-can-" ranks ahead of "fa-cand"
    /// because the hyphen ranks before the letter d.
    /// </summary>
    public static FontAwesomeIcon CanFood => new() { Name = "fa-can-food" };
    public static FontAwesomeIcon CandleHolder => new() { Name = "fa-candle-holder" };
    public static FontAwesomeIcon CandyBar => new() { Name = "fa-candy-bar" };
    public static FontAwesomeIcon CandyCane => new() { Name = "fa-candy-cane" };
    public static FontAwesomeIcon CandyCorn => new() { Name = "fa-candy-corn" };
    public static FontAwesomeIcon Candy => new() { Name = "fa-candy" };
    public static FontAwesomeIcon Cannabis => new() { Name = "fa-cannabis" };
    public static FontAwesomeIcon Capsules => new() { Name = "fa-capsules" };
    public static FontAwesomeIcon CarBattery => new() { Name = "fa-car-battery" };
    public static FontAwesomeIcon CarBolt => new() { Name = "fa-car-bolt" };
    public static FontAwesomeIcon CarBuilding => new() { Name = "fa-car-building" };
    public static FontAwesomeIcon CarBump => new() { Name = "fa-car-bump" };
    public static FontAwesomeIcon CarBurst => new() { Name = "fa-car-burst" };
    public static FontAwesomeIcon CarBus => new() { Name = "fa-car-bus" };
    public static FontAwesomeIcon CarCircleBolt => new() { Name = "fa-car-circle-bolt" };
    public static FontAwesomeIcon CarGarage => new() { Name = "fa-car-garage" };
    public static FontAwesomeIcon CarMirrors => new() { Name = "fa-car-mirrors" };
    public static FontAwesomeIcon CarOn => new() { Name = "fa-car-on" };
    public static FontAwesomeIcon CarRear => new() { Name = "fa-car-rear" };
    public static FontAwesomeIcon CarSideBolt => new() { Name = "fa-car-side-bolt" };
    public static FontAwesomeIcon CarSide => new() { Name = "fa-car-side" };
    public static FontAwesomeIcon CarTilt => new() { Name = "fa-car-tilt" };
    public static FontAwesomeIcon CarTunnel => new() { Name = "fa-car-tunnel" };
    public static FontAwesomeIcon CarWash => new() { Name = "fa-car-wash" };
    public static FontAwesomeIcon CarWrench => new() { Name = "fa-car-wrench" };
    public static FontAwesomeIcon Car => new() { Name = "fa-car" };
    public static FontAwesomeIcon CaravanSimple => new() { Name = "fa-caravan-simple" };
    public static FontAwesomeIcon Caravan => new() { Name = "fa-caravan" };
    public static FontAwesomeIcon CardClub => new() { Name = "fa-card-club" };
    public static FontAwesomeIcon CardDiamond => new() { Name = "fa-card-diamond" };
    public static FontAwesomeIcon CardHeart => new() { Name = "fa-card-heart" };
    public static FontAwesomeIcon CardSpade => new() { Name = "fa-card-spade" };
    /// <summary>
    /// The card entries show the rule across a plural stem. "fa-card-spade" ranks before
    /// "fa-cards-blank" because the hyphen after "card" ranks ahead of the letter s, and
    /// "fa-cards-blank" then precedes the bare "fa-cards".
    /// </summary>
    public static FontAwesomeIcon CardsBlank => new() { Name = "fa-cards-blank" };
    public static FontAwesomeIcon Cards => new() { Name = "fa-cards" };
    public static FontAwesomeIcon CaretDown => new() { Name = "fa-caret-down" };
    public static FontAwesomeIcon CaretLeft => new() { Name = "fa-caret-left" };
    public static FontAwesomeIcon CaretRight => new() { Name = "fa-caret-right" };
    public static FontAwesomeIcon CaretUp => new() { Name = "fa-caret-up" };
    public static FontAwesomeIcon Carrot => new() { Name = "fa-carrot" };
    public static FontAwesomeIcon Cars => new() { Name = "fa-cars" };
    public static FontAwesomeIcon CartArrowDown => new() { Name = "fa-cart-arrow-down" };
    public static FontAwesomeIcon CartArrowUp => new() { Name = "fa-cart-arrow-up" };
    public static FontAwesomeIcon CartCircleArrowDown => new() { Name = "fa-cart-circle-arrow-down" };
    public static FontAwesomeIcon CartCircleArrowUp => new() { Name = "fa-cart-circle-arrow-up" };
    public static FontAwesomeIcon CartCircleCheck => new() { Name = "fa-cart-circle-check" };
    public static FontAwesomeIcon CartCircleExclamation => new() { Name = "fa-cart-circle-exclamation" };
    public static FontAwesomeIcon CartCirclePlus => new() { Name = "fa-cart-circle-plus" };
    public static FontAwesomeIcon CartCircleXmark => new() { Name = "fa-cart-circle-xmark" };
    public static FontAwesomeIcon CartFlatbedBoxes => new() { Name = "fa-cart-flatbed-boxes" };
    public static FontAwesomeIcon CartFlatbedEmpty => new() { Name = "fa-cart-flatbed-empty" };
    public static FontAwesomeIcon CartFlatbedSuitcase => new() { Name = "fa-cart-flatbed-suitcase" };
    public static FontAwesomeIcon CartFlatbed => new() { Name = "fa-cart-flatbed" };
    public static FontAwesomeIcon CartMinus => new() { Name = "fa-cart-minus" };
    public static FontAwesomeIcon CartPlus => new() { Name = "fa-cart-plus" };
    public static FontAwesomeIcon CartShoppingFast => new() { Name = "fa-cart-shopping-fast" };
    public static FontAwesomeIcon CartShopping => new() { Name = "fa-cart-shopping" };
    public static FontAwesomeIcon CartXmark => new() { Name = "fa-cart-xmark" };
    public static FontAwesomeIcon CashRegister => new() { Name = "fa-cash-register" };
    public static FontAwesomeIcon CassetteBetamax => new() { Name = "fa-cassette-betamax" };
    public static FontAwesomeIcon CassetteTape => new() { Name = "fa-cassette-tape" };
    public static FontAwesomeIcon CassetteVhs => new() { Name = "fa-cassette-vhs" };
    public static FontAwesomeIcon Castle => new() { Name = "fa-castle" };
    public static FontAwesomeIcon CatSpace => new() { Name = "fa-cat-space" };
    public static FontAwesomeIcon Cat => new() { Name = "fa-cat" };
    public static FontAwesomeIcon Cauldron => new() { Name = "fa-cauldron" };
    public static FontAwesomeIcon CediSign => new() { Name = "fa-cedi-sign" };
    public static FontAwesomeIcon CentSign => new() { Name = "fa-cent-sign" };
    public static FontAwesomeIcon Certificate => new() { Name = "fa-certificate" };
    public static FontAwesomeIcon ChairOffice => new() { Name = "fa-chair-office" };
    public static FontAwesomeIcon Chair => new() { Name = "fa-chair" };
    public static FontAwesomeIcon ChalkboardUser => new() { Name = "fa-chalkboard-user" };
    public static FontAwesomeIcon Chalkboard => new() { Name = "fa-chalkboard" };
    public static FontAwesomeIcon ChampagneGlass => new() { Name = "fa-champagne-glass" };
    public static FontAwesomeIcon ChampagneGlasses => new() { Name = "fa-champagne-glasses" };
    public static FontAwesomeIcon ChargingStation => new() { Name = "fa-charging-station" };
    public static FontAwesomeIcon ChartArea => new() { Name = "fa-chart-area" };
    public static FontAwesomeIcon ChartBar => new() { Name = "fa-chart-bar" };
    public static FontAwesomeIcon ChartBullet => new() { Name = "fa-chart-bullet" };
    public static FontAwesomeIcon ChartCandlestick => new() { Name = "fa-chart-candlestick" };
    public static FontAwesomeIcon ChartColumn => new() { Name = "fa-chart-column" };
    public static FontAwesomeIcon ChartGantt => new() { Name = "fa-chart-gantt" };
    public static FontAwesomeIcon ChartLineDown => new() { Name = "fa-chart-line-down" };
    public static FontAwesomeIcon ChartLineUpDown => new() { Name = "fa-chart-line-up-down" };
    public static FontAwesomeIcon ChartLineUp => new() { Name = "fa-chart-line-up" };
    public static FontAwesomeIcon ChartLine => new() { Name = "fa-chart-line" };
    /// <summary>
    /// Names of any length are mapped the same way: ChartMixedUpCircleCurrency splits into five
    /// segments, chart, mixed, up, circle and currency. Its Dollar twin on the next line differs
    /// only in the last segment, so the two sit next to each other by the ordering rule.
    /// </summary>
    public static FontAwesomeIcon ChartMixedUpCircleCurrency => new() { Name = "fa-chart-mixed-up-circle-currency" };
    public static FontAwesomeIcon ChartMixedUpCircleDollar => new() { Name = "fa-chart-mixed-up-circle-dollar" };
    public static FontAwesomeIcon ChartMixed => new() { Name = "fa-chart-mixed" };
    public static FontAwesomeIcon ChartNetwork => new() { Name = "fa-chart-network" };
    public static FontAwesomeIcon ChartPieSimpleCircleCurrency => new() { Name = "fa-chart-pie-simple-circle-currency" };
    public static FontAwesomeIcon ChartPieSimpleCircleDollar => new() { Name = "fa-chart-pie-simple-circle-dollar" };
    public static FontAwesomeIcon ChartPieSimple => new() { Name = "fa-chart-pie-simple" };
    public static FontAwesomeIcon ChartPie => new() { Name = "fa-chart-pie" };
    public static FontAwesomeIcon ChartPyramid => new() { Name = "fa-chart-pyramid" };
    public static FontAwesomeIcon ChartRadar => new() { Name = "fa-chart-radar" };
    /// <summary>
    /// Here a digit also opens a segment. "3d" stays lowercase in the property, yet the string is
    /// "fa-chart-scatter-3d", whereas splitting on capitals alone would give "fa-chart-scatter3d".
    /// The literal, not the property name, is what ends up in Name, so names with digits must be
    /// checked by hand. "3d" ranking before "bubble" also places this entry above
    /// ChartScatterBubble.
    /// </summary>
    public static FontAwesomeIcon ChartScatter3d => new() { Name = "fa-chart-scatter-3d" };
    public static FontAwesomeIcon ChartScatterBubble => new() { Name = "fa-chart-scatter-bubble" };
    public static FontAwesomeIcon ChartScatter => new() { Name = "fa-chart-scatter" };
    public static FontAwesomeIcon ChartSimpleHorizontal => new() { Name = "fa-chart-simple-horizontal" };
    public static FontAwesomeIcon ChartSimple => new() { Name = "fa-chart-simple" };
    public static FontAwesomeIcon ChartTreeMap => new() { Name = "fa-chart-tree-map" };
    public static FontAwesomeIcon ChartUser => new() { Name = "fa-chart-user" };
    public static FontAwesomeIcon ChartWaterfall => new() { Name = "fa-chart-waterfall" };
    public static FontAwesomeIcon CheckDouble => new() { Name = "fa-check-double" };
    /// <summary>
    /// The short word "To" has its own capital and so its own segment, giving the three-segment
    /// "check-to-slot". Both hyphenated check variants precede the bare Check.
    /// </summary>
    public static FontAwesomeIcon CheckToSlot => new() { Name = "fa-check-to-slot" };
    public static FontAwesomeIcon Check => new() { Name = "fa-check" };
    public static FontAwesomeIcon CheeseSwiss => new() { Name = "fa-cheese-swiss" };
    public static FontAwesomeIcon Cheese => new() { Name = "fa-cheese" };
    public static FontAwesomeIcon Cherries => new() { Name = "fa-cherries" };
    public static FontAwesomeIcon ChessBishopPiece => new() { Name = "fa-chess-bishop-piece" };
    public static FontAwesomeIcon ChessBishop => new() { Name = "fa-chess-bishop" };
    public static FontAwesomeIcon ChessBoard => new() { Name = "fa-chess-board" };
    public static FontAwesomeIcon ChessClockFlip => new() { Name = "fa-chess-clock-flip" };
    public static FontAwesomeIcon ChessClock => new() { Name = "fa-chess-clock" };
    /// <summary>
    /// The bishop, king, knight and pawn entries each come as a pair, with the Piece form directly
    /// above the plain form. This follows from the ordering, since "-piece" ranks before the end of
    /// the string.
    /// </summary>
    public static FontAwesomeIcon ChessKingPiece => new() { Name = "fa-chess-king-piece" };
    public static FontAwesomeIcon ChessKing => new() { Name = "fa-chess-king" };
    public static FontAwesomeIcon ChessKnightPiece => new() { Name = "fa-chess-knight-piece" };
    public static FontAwesomeIcon ChessKnight => new() { Name = "fa-chess-knight" };
    public static FontAwesomeIcon ChessPawnPiece => new() { Name = "fa-chess-pawn-piece" };
    public static FontAwesomeIcon ChessPawn => new() { Name = "fa-chess-pawn" };
    /// <summary>
    /// Like every entry above, ChessQueenPiece yields its own FontAwesomeIcon whose only property
    /// set here is Name. Any other IconBase settings keep whatever defaults that type gives them.
    /// </summary>
    public static FontAwesomeIcon ChessQueenPiece => new() { Name = "fa-chess-queen-piece" };
}
