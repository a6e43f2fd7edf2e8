/*
 * Supplies ready-made icon values as static properties on FontAwesomeIcon, covering names from
 * Sunset to TurkishLiraSign. Each property builds a fresh FontAwesomeIcon and sets its Name to a
 * fixed string. In every property here, that string is "fa-" followed by the property name split
 * before each capital letter or digit run, with the parts joined by hyphens and lower-cased, so
 * TableCellsLarge gives "fa-table-cells-large". The properties share no state and need no call
 * order, because each getter is expression-bodied and runs its object initializer on every read.
 * Callers choose an icon by naming the property and get back an object of the IconBase-derived
 * type.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
    /// <summary>
    /// Reading Sunset twice gives two distinct objects, because the getter allocates on every
    /// access. Code that must hold on to one particular icon object should store the result instead
    /// of reading the property again. No instance is cached, so a change made to one returned
    /// object cannot show up in a later read.
    /// </summary>
    public static FontAwesomeIcon Sunset => new() { Name = "fa-sunset" };
    /// <summary>
    /// Name is set with a string literal, so the compiler accepts any text here. A misspelled icon
    /// name still compiles, and a wrong value must be caught by comparing it with the property name
    /// under the hyphenation rule.
    /// </summary>
    public static FontAwesomeIcon Superscript => new() { Name = "fa-superscript" };
    /// <summary>
    /// SushiRoll comes ahead of its stem Sushi, and the same ordering appears for SwapArrows and
    /// Swap below. The order of members has no runtime effect, because each property is reached by
    /// its own name. A new entry can go anywhere in the class without changing behaviour.
    /// </summary>
    public static FontAwesomeIcon SushiRoll => new() { Name = "fa-sushi-roll" };
    public static FontAwesomeIcon Sushi => new() { Name = "fa-sushi" };
    public static FontAwesomeIcon SwapArrows => new() { Name = "fa-swap-arrows" };
    public static FontAwesomeIcon Swap => new() { Name = "fa-swap" };
    public static FontAwesomeIcon Swatchbook => new() { Name = "fa-swatchbook" };
    /// <summary>
    /// A trailing qualifier becomes its own segment: SwordLaserAlt splits into Sword, Laser and
    /// Alt, giving "fa-sword-laser-alt". The shorter SwordLaser, with no suffix, maps to
    /// "fa-sword-laser".
    /// </summary>
    public static FontAwesomeIcon SwordLaserAlt => new() { Name = "fa-sword-laser-alt" };
    public static FontAwesomeIcon SwordLaser => new() { Name = "fa-sword-laser" };
    public static FontAwesomeIcon Sword => new() { Name = "fa-sword" };
    /// <summary>
    /// Plural and singular stems are separate properties with separate strings. SwordsLaser maps to
    /// "fa-swords-laser", while SwordLaser maps to "fa-sword-laser", so the "s" has to be kept in
    /// both the property name and the string.
    /// </summary>
    public static FontAwesomeIcon SwordsLaser => new() { Name = "fa-swords-laser" };
    public static FontAwesomeIcon Swords => new() { Name = "fa-swords" };
    public static FontAwesomeIcon Symbols => new() { Name = "fa-symbols" };
    public static FontAwesomeIcon Synagogue => new() { Name = "fa-synagogue" };
    public static FontAwesomeIcon Syringe => new() { Name = "fa-syringe" };
    /// <summary>
    /// The single-segment case of the rule: T has no further capitals, so its Name is just "fa-"
    /// plus "t".
    /// </summary>
    public static FontAwesomeIcon T => new() { Name = "fa-t" };
    public static FontAwesomeIcon TableCellsLarge => new() { Name = "fa-table-cells-large" };
    public static FontAwesomeIcon TableCells => new() { Name = "fa-table-cells" };
    public static FontAwesomeIcon TableColumns => new() { Name = "fa-table-columns" };
    public static FontAwesomeIcon TableLayout => new() { Name = "fa-table-layout" };
    public static FontAwesomeIcon TableList => new() { Name = "fa-table-list" };
    public static FontAwesomeIcon TablePicnic => new() { Name = "fa-table-picnic" };
    public static FontAwesomeIcon TablePivot => new() { Name = "fa-table-pivot" };
    public static FontAwesomeIcon TableRows => new() { Name = "fa-table-rows" };
    /// <summary>
    /// The longest names follow the same split. TableTennisPaddleBall yields four segments, Table,
    /// Tennis, Paddle and Ball, which gives "fa-table-tennis-paddle-ball".
    /// </summary>
    public static FontAwesomeIcon TableTennisPaddleBall => new() { Name = "fa-table-tennis-paddle-ball" };
    public static FontAwesomeIcon TableTree => new() { Name = "fa-table-tree" };
    public static FontAwesomeIcon Table => new() { Name = "fa-table" };
    public static FontAwesomeIcon TabletButton => new() { Name = "fa-tablet-button" };
    public static FontAwesomeIcon TabletRugged => new() { Name = "fa-tablet-rugged" };
    public static FontAwesomeIcon TabletScreenButton => new() { Name = "fa-tablet-screen-button" };
    public static FontAwesomeIcon TabletScreen => new() { Name = "fa-tablet-screen" };
    public static FontAwesomeIcon Tablet => new() { Name = "fa-tablet" };
    public static FontAwesomeIcon Tablets => new() { Name = "fa-tablets" };
    public static FontAwesomeIcon TachographDigital => new() { Name = "fa-tachograph-digital" };
    public static FontAwesomeIcon Taco => new() { Name = "fa-taco" };
    public static FontAwesomeIcon Tag => new() { Name = "fa-tag" };
    public static FontAwesomeIcon Tags => new() { Name = "fa-tags" };
    /// <summary>
    /// A digit starts a new segment, so Tally1 maps to "fa-tally-1" and not "fa-tally1". The
    /// numbered Transporter entries further down follow the same pattern, and a new numbered
    /// variant needs the extra hyphen before its digit.
    /// </summary>
    public static FontAwesomeIcon Tally1 => new() { Name = "fa-tally-1" };
    public static FontAwesomeIcon Tally2 => new() { Name = "fa-tally-2" };
    public static FontAwesomeIcon Tally3 => new() { Name = "fa-tally-3" };
    public static FontAwesomeIcon Tally4 => new() { Name = "fa-tally-4" };
    /// <summary>
    /// The bare stem Tally comes after its numbered forms. Its string "fa-tally" has no digit
    /// segment, so it cannot be confused with Tally1 through Tally4.
    /// </summary>
    public static FontAwesomeIcon Tally => new() { Name = "fa-tally" };
    public static FontAwesomeIcon Tamale => new() { Name = "fa-tamale" };
    public static FontAwesomeIcon TankWater => new() { Name = "fa-tank-water" };
    public static FontAwesomeIcon Tape => new() { Name = "fa-tape" };
    public static FontAwesomeIcon TarpDroplet => new() { Name = "fa-tarp-droplet" };
    public static FontAwesomeIcon Tarp => new() { Name = "fa-tarp" };
    public static FontAwesomeIcon TaxiBus => new() { Name = "fa-taxi-bus" };
    public static FontAwesomeIcon Taxi => new() { Name = "fa-taxi" };
    public static FontAwesomeIcon TeddyBear => new() { Name = "fa-teddy-bear" };
    public static FontAwesomeIcon TeethOpen => new() { Name = "fa-teeth-open" };
    public static FontAwesomeIcon Teeth => new() { Name = "fa-teeth" };
    public static FontAwesomeIcon Telescope => new() { Name = "fa-telescope" };
    public static FontAwesomeIcon TemperatureArrowDown => new() { Name = "fa-temperature-arrow-down" };
    public static FontAwesomeIcon TemperatureArrowUp => new() { Name = "fa-temperature-arrow-up" };
    /// <summary>
    /// The Temperature group covers several states, each with its own string.
    /// TemperatureThreeQuarters, for example, splits into three words after the stem and becomes
    /// "fa-temperature-three-quarters".
    /// </summary>
    public static FontAwesomeIcon TemperatureEmpty => new() { Name = "fa-temperature-empty" };
    public static FontAwesomeIcon TemperatureFull => new() { Name = "fa-temperature-full" };
    public static FontAwesomeIcon TemperatureHalf => new() { Name = "fa-temperature-half" };
    public static FontAwesomeIcon TemperatureHigh => new() { Name = "fa-temperature-high" };
    public static FontAwesomeIcon TemperatureList => new() { Name = "fa-temperature-list" };
    public static FontAwesomeIcon TemperatureLow => new() { Name = "fa-temperature-low" };
    public static FontAwesomeIcon TemperatureQuarter => new() { Name = "fa-temperature-quarter" };
    public static FontAwesomeIcon TemperatureSnow => new() { Name = "fa-temperature-snow" };
    public static FontAwesomeIcon TemperatureSun => new() { Name = "fa-temperature-sun" };
    public static FontAwesomeIcon TemperatureThreeQuarters => new() { Name = "fa-temperature-three-quarters" };
    /// <summary>
    /// Currency entries keep "Sign" as their last segment: TengeSign maps to "fa-tenge-sign".
    /// TugrikSign and TurkishLiraSign at the end of the class do the same.
    /// </summary>
    public static FontAwesomeIcon TengeSign => new() { Name = "fa-tenge-sign" };
    public static FontAwesomeIcon TennisBall => new() { Name = "fa-tennis-ball" };
    /// <summary>
    /// Short joining words are split like any other capitalised part. TentArrowDownToLine becomes
    /// "fa-tent-arrow-down-to-line", with both "to" and "line" kept as separate segments.
    /// </summary>
    public static FontAwesomeIcon TentArrowDownToLine => new() { Name = "fa-tent-arrow-down-to-line" };
    public static FontAwesomeIcon TentArrowLeftRight => new() { Name = "fa-tent-arrow-left-right" };
    public static FontAwesomeIcon TentArrowTurnLeft => new() { Name = "fa-tent-arrow-turn-left" };
    public static FontAwesomeIcon TentArrowsDown => new() { Name = "fa-tent-arrows-down" };
    /// <summary>
    /// Tent and Tents differ by one letter in both the property name and the string. Picking the
    /// wrong one still compiles and simply returns the other icon name.
    /// </summary>
    public static FontAwesomeIcon Tent => new() { Name = "fa-tent" };
    public static FontAwesomeIcon Tents => new() { Name = "fa-tents" };
    public static FontAwesomeIcon Terminal => new() { Name = "fa-terminal" };
    public static FontAwesomeIcon TextHeight => new() { Name = "fa-text-height" };
    public static FontAwesomeIcon TextSize => new() { Name = "fa-text-size" };
    public static FontAwesomeIcon TextSlash => new() { Name = "fa-text-slash" };
    public static FontAwesomeIcon TextWidth => new() { Name = "fa-text-width" };
    public static FontAwesomeIcon Text => new() { Name = "fa-text" };
    public static FontAwesomeIcon Thermometer => new() { Name = "fa-thermometer" };
    public static FontAwesomeIcon Theta => new() { Name = "fa-theta" };
    public static FontAwesomeIcon ThoughtBubble => new() { Name = "fa-thought-bubble" };
    public static FontAwesomeIcon ThumbsDown => new() { Name = "fa-thumbs-down" };
    public static FontAwesomeIcon ThumbsUp => new() { Name = "fa-thumbs-up" };
    public static FontAwesomeIcon Thumbtack => new() { Name = "fa-thumbtack" };
    public static FontAwesomeIcon Tick => new() { Name = "fa-tick" };
    public static FontAwesomeIcon TicketAirline => new() { Name = "fa-ticket-airline" };
    public static FontAwesomeIcon TicketSimple => new() { Name = "fa-ticket-simple" };
    public static FontAwesomeIcon Ticket => new() { Name = "fa-ticket" };
    /// <summary>
    /// TicketsAirline (plural) and TicketAirline just above are separate properties. Their strings,
    /// "fa-tickets-airline" and "fa-ticket-airline", differ only by the "s" on the first segment.
    /// </summary>
    public static FontAwesomeIcon TicketsAirline => new() { Name = "fa-tickets-airline" };
    public static FontAwesomeIcon Tilde => new() { Name = "fa-tilde" };
    public static FontAwesomeIcon TimelineArrow => new() { Name = "fa-timeline-arrow" };
    public static FontAwesomeIcon Timeline => new() { Name = "fa-timeline" };
    public static FontAwesomeIcon Timer => new() { Name = "fa-timer" };
    public static FontAwesomeIcon TireFlat => new() { Name = "fa-tire-flat" };
    public static FontAwesomeIcon TirePressureWarning => new() { Name = "fa-tire-pressure-warning" };
    public static FontAwesomeIcon TireRugged => new() { Name = "fa-tire-rugged" };
    public static FontAwesomeIcon Tire => new() { Name = "fa-tire" };
    /// <summary>
    /// On and off variants come in pairs, so the Toggle entries give four distinct Names. A caller
    /// switching state picks ToggleLargeOn or ToggleLargeOff, or the non-large pair, rather than
    /// changing one object.
    /// </summary>
    public static FontAwesomeIcon ToggleLargeOff => new() { Name = "fa-toggle-large-off" };
    public static FontAwesomeIcon ToggleLargeOn => new() { Name = "fa-toggle-large-on" };
    public static FontAwesomeIcon ToggleOff => new() { Name = "fa-toggle-off" };
    public static FontAwesomeIcon ToggleOn => new() { Name = "fa-toggle-on" };
    public static FontAwesomeIcon ToiletPaperBlankUnder => new() { Name = "fa-toilet-paper-blank-under" };
    public static FontAwesomeIcon ToiletPaperBlank => new() { Name = "fa-toilet-paper-blank" };
    public static FontAwesomeIcon ToiletPaperCheck => new() { Name = "fa-toilet-paper-check" };
    public static FontAwesomeIcon ToiletPaperSlash => new() { Name = "fa-toilet-paper-slash" };
    public static FontAwesomeIcon ToiletPaperUnderSlash => new() { Name = "fa-toilet-paper-under-slash" };
    public static FontAwesomeIcon ToiletPaperUnder => new() { Name = "fa-toilet-paper-under" };
    /// <summary>
    /// Xmark counts as one segment because only its X is capital. ToiletPaperXmark therefore maps
    /// to "fa-toilet-paper-xmark", with no hyphen between x and mark.
    /// </summary>
    public static FontAwesomeIcon ToiletPaperXmark => new() { Name = "fa-toilet-paper-xmark" };
    public static FontAwesomeIcon ToiletPaper => new() { Name = "fa-toilet-paper" };
    public static FontAwesomeIcon ToiletPortable => new() { Name = "fa-toilet-portable" };
    public static FontAwesomeIcon Toilet => new() { Name = "fa-toilet" };
    public static FontAwesomeIcon ToiletsPortable => new() { Name = "fa-toilets-portable" };
    public static FontAwesomeIcon Tomato => new() { Name = "fa-tomato" };
    public static FontAwesomeIcon TombstoneBlank => new() { Name = "fa-tombstone-blank" };
    public static FontAwesomeIcon Tombstone => new() { Name = "fa-tombstone" };
    public static FontAwesomeIcon Toolbox => new() { Name = "fa-toolbox" };
    public static FontAwesomeIcon Tooth => new() { Name = "fa-tooth" };
    public static FontAwesomeIcon Toothbrush => new() { Name = "fa-toothbrush" };
    public static FontAwesomeIcon ToriiGate => new() { Name = "fa-torii-gate" };
    public static FontAwesomeIcon Tornado => new() { Name = "fa-tornado" };
    public static FontAwesomeIcon TowerBroadcast => new() { Name = "fa-tower-broadcast" };
    public static FontAwesomeIcon TowerCell => new() { Name = "fa-tower-cell" };
    public static FontAwesomeIcon TowerControl => new() { Name = "fa-tower-control" };
    public static FontAwesomeIcon TowerObservation => new() { Name = "fa-tower-observation" };
    public static FontAwesomeIcon Tractor => new() { Name = "fa-tractor" };
    public static FontAwesomeIcon Trademark => new() { Name = "fa-trademark" };
    public static FontAwesomeIcon TrafficCone => new() { Name = "fa-traffic-cone" };
    public static FontAwesomeIcon TrafficLightGo => new() { Name = "fa-traffic-light-go" };
    public static FontAwesomeIcon TrafficLightSlow => new() { Name = "fa-traffic-light-slow" };
    public static FontAwesomeIcon TrafficLightStop => new() { Name = "fa-traffic-light-stop" };
    public static FontAwesomeIcon TrafficLight => new() { Name = "fa-traffic-light" };
    public static FontAwesomeIcon Trailer => new() { Name = "fa-trailer" };
    public static FontAwesomeIcon TrainSubwayTunnel => new() { Name = "fa-train-subway-tunnel" };
    public static FontAwesomeIcon TrainSubway => new() { Name = "fa-train-subway" };
    public static FontAwesomeIcon TrainTrack => new() { Name = "fa-train-track" };
    public static FontAwesomeIcon TrainTram => new() { Name = "fa-train-tram" };
    public static FontAwesomeIcon TrainTunnel => new() { Name = "fa-train-tunnel" };
    public static FontAwesomeIcon Train => new() { Name = "fa-train" };
    public static FontAwesomeIcon TransformerBolt => new() { Name = "fa-transformer-bolt" };
    public static FontAwesomeIcon Transgender => new() { Name = "fa-transgender" };
    /// <summary>
    /// Transporter1 through Transporter7 map to "fa-transporter-1" through "fa-transporter-7".
    /// TransporterEmpty and the bare Transporter come after them. Each is its own property, so
    /// there is no indexer or lookup from a number to an icon.
    /// </summary>
    public static FontAwesomeIcon Transporter1 => new() { Name = "fa-transporter-1" };
    public static FontAwesomeIcon Transporter2 => new() { Name = "fa-transporter-2" };
    public static FontAwesomeIcon Transporter3 => new() { Name = "fa-transporter-3" };
    public static FontAwesomeIcon Transporter4 => new() { Name = "fa-transporter-4" };
    public static FontAwesomeIcon Transporter5 => new() { Name = "fa-transporter-5" };
    public static FontAwesomeIcon Transporter6 => new() { Name = "fa-transporter-6" };
    public static FontAwesomeIcon Transporter7 => new() { Name = "fa-transporter-7" };
    public static FontAwesomeIcon TransporterEmpty => new() { Name = "fa-transporter-empty" };
    public static FontAwesomeIcon Transporter => new() { Name = "fa-transporter" };
    public static FontAwesomeIcon TrashArrowUp => new() { Name = "fa-trash-arrow-up" };
    /// <summary>
    /// The TrashCan group mirrors the Trash group below, variant for variant. For example,
    /// TrashCanArrowUp gives "fa-trash-can-arrow-up" and TrashArrowUp gives "fa-trash-arrow-up". A
    /// variant added to one group has no counterpart in the other unless it is added there too.
    /// </summary>
    public static FontAwesomeIcon TrashCanArrowUp => new() { Name = "fa-trash-can-arrow-up" };
    public static FontAwesomeIcon TrashCanCheck => new() { Name = "fa-trash-can-check" };
    public static FontAwesomeIcon TrashCanClock => new() { Name = "fa-trash-can-clock" };
    public static FontAwesomeIcon TrashCanList => new() { Name = "fa-trash-can-list" };
    public static FontAwesomeIcon TrashCanPlus => new() { Name = "fa-trash-can-plus" };
    public static FontAwesomeIcon TrashCanSlash => new() { Name = "fa-trash-can-slash" };
    public static FontAwesomeIcon TrashCanUndo => new() { Name = "fa-trash-can-undo" };
    public static FontAwesomeIcon TrashCanXmark => new() { Name = "fa-trash-can-xmark" };
    public static FontAwesomeIcon TrashCan => new() { Name = "fa-trash-can" };
    public static FontAwesomeIcon TrashCheck => new() { Name = "fa-trash-check" };
    public static FontAwesomeIcon TrashClock => new() { Name = "fa-trash-clock" };
    public static FontAwesomeIcon TrashList => new() { Name = "fa-trash-list" };
    public static FontAwesomeIcon TrashPlus => new() { Name = "fa-trash-plus" };
    public static FontAwesomeIcon TrashSlash => new() { Name = "fa-trash-slash" };
    public static FontAwesomeIcon TrashUndo => new() { Name = "fa-trash-undo" };
    public static FontAwesomeIcon TrashXmark => new() { Name = "fa-trash-xmark" };
    public static FontAwesomeIcon Trash => new() { Name = "fa-trash" };
    public static FontAwesomeIcon TreasureChest => new() { Name = "fa-treasure-chest" };
    public static FontAwesomeIcon TreeChristmas => new() { Name = "fa-tree-christmas" };
    public static FontAwesomeIcon TreeCity => new() { Name = "fa-tree-city" };
    public static FontAwesomeIcon TreeDeciduous => new() { Name = "fa-tree-deciduous" };
    public static FontAwesomeIcon TreeDecorated => new() { Name = "fa-tree-decorated" };
    public static FontAwesomeIcon TreeLarge => new() { Name = "fa-tree-large" };
    public static FontAwesomeIcon TreePalm => new() { Name = "fa-tree-palm" };
    public static FontAwesomeIcon Tree => new() { Name = "fa-tree" };
    public static FontAwesomeIcon Trees => new() { Name = "fa-trees" };
    /// <summary>
    /// TriangleExclamation splits into two segments, giving "fa-triangle-exclamation". It is a
    /// separate property from the plain Triangle, which maps to "fa-triangle".
    /// </summary>
    public static FontAwesomeIcon TriangleExclamation => new() { Name = "fa-triangle-exclamation" };
    public static FontAwesomeIcon TriangleInstrument => new() { Name = "fa-triangle-instrument" };
    public static FontAwesomeIcon TrianglePersonDigging => new() { Name = "fa-triangle-person-digging" };
    public static FontAwesomeIcon Triangle => new() { Name = "fa-triangle" };
    public static FontAwesomeIcon TricycleAdult => new() { Name = "fa-tricycle-adult" };
    public static FontAwesomeIcon Tricycle => new() { Name = "fa-tricycle" };
    public static FontAwesomeIcon Trillium => new() { Name = "fa-trillium" };
    public static FontAwesomeIcon TrophyStar => new() { Name = "fa-trophy-star" };
    public static FontAwesomeIcon Trophy => new() { Name = "fa-trophy" };
    public static FontAwesomeIcon TrowelBricks => new() { Name = "fa-trowel-bricks" };
    public static FontAwesomeIcon Trowel => new() { Name = "fa-trowel" };
    public static FontAwesomeIcon TruckArrowRight => new() { Name = "fa-truck-arrow-right" };
    public static FontAwesomeIcon TruckBolt => new() { Name = "fa-truck-bolt" };
    public static FontAwesomeIcon TruckClock => new() { Name = "fa-truck-clock" };
    public static FontAwesomeIcon TruckContainerEmpty => new() { Name = "fa-truck-container-empty" };
    public static FontAwesomeIcon TruckContainer => new() { Name = "fa-truck-container" };
    public static FontAwesomeIcon TruckDroplet => new() { Name = "fa-truck-droplet" };
    public static FontAwesomeIcon TruckFast => new() { Name = "fa-truck-fast" };
    /// <summary>
    /// A two-letter final part is still its own segment. TruckFieldUn yields "fa-truck-field-un",
    /// and TruckField just below yields "fa-truck-field".
    /// </summary>
    public static FontAwesomeIcon TruckFieldUn => new() { Name = "fa-truck-field-un" };
    public static FontAwesomeIcon TruckField => new() { Name = "fa-truck-field" };
    public static FontAwesomeIcon TruckFlatbed => new() { Name = "fa-truck-flatbed" };
    public static FontAwesomeIcon TruckFront => new() { Name = "fa-truck-front" };
    public static FontAwesomeIcon TruckMedical => new() { Name = "fa-truck-medical" };
    public static FontAwesomeIcon TruckMonster => new() { Name = "fa-truck-monster" };
    public static FontAwesomeIcon TruckMoving => new() { Name = "fa-truck-moving" };
    public static FontAwesomeIcon TruckPickup => new() { Name = "fa-truck-pickup" };
    public static FontAwesomeIcon TruckPlane => new() { Name = "fa-truck-plane" };
    public static FontAwesomeIcon TruckPlow => new() { Name = "fa-truck-plow" };
    public static FontAwesomeIcon TruckRampBox => new() { Name = "fa-truck-ramp-box" };
    public static FontAwesomeIcon TruckRampCouch => new() { Name = "fa-truck-ramp-couch" };
    public static FontAwesomeIcon TruckRamp => new() { Name = "fa-truck-ramp" };
    public static FontAwesomeIcon TruckTow => new() { Name = "fa-truck-tow" };
    public static FontAwesomeIcon Truck => new() { Name = "fa-truck" };
    public static FontAwesomeIcon Trumpet => new() { Name = "fa-trumpet" };
    /// <summary>
    /// Tty is written with only its first letter capital, so it forms one lower-cased segment.
    /// TtyAnswer maps to "fa-tty-answer". A name with several capitals in a row would split
    /// differently under the same rule.
    /// </summary>
    public static FontAwesomeIcon TtyAnswer => new() { Name = "fa-tty-answer" };
    public static FontAwesomeIcon Tty => new() { Name = "fa-tty" };
    public static FontAwesomeIcon TugrikSign => new() { Name = "fa-tugrik-sign" };
    public static FontAwesomeIcon Turkey => new() { Name = "fa-turkey" };
    /// <summary>
    /// TurkishLiraSign closes the range that runs from Sunset, and it keeps the currency suffix:
    /// Turkish, Lira and Sign give "fa-turkish-lira-sign".
    /// </summary>
    public static FontAwesomeIcon TurkishLiraSign => new() { Name = "fa-turkish-lira-sign" };
}
