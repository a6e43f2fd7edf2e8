/*
 * Exposes ready-made FontAwesomeIcon values as static properties, from PenNib through RampLoading,
 * each setting Name to a Font Awesome CSS class string. The using directive brings IconBase into
 * scope as the class's base type. Nothing is cached: every read of a property runs its own object
 * initializer and returns a distinct instance. In every entry here, Name is "fa-" followed by the
 * property name split at each capital letter or digit run, lowercased and joined with hyphens, so
 * the C# identifier and the CSS class can be matched by eye.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons
{
    public partial class FontAwesomeIcon : IconBase
    {
        /// <summary>
        /// Because the property is expression-bodied (=&gt;) rather than auto-initialized, reading
        /// FontAwesomeIcon.PenNib twice yields two separate objects. Name is assigned by the object
        /// initializer after the parameterless constructor runs. Worked mapping: PenNib splits into
        /// "Pen" and "Nib", which become "pen-nib" and then "fa-pen-nib".
        /// </summary>
        public static FontAwesomeIcon PenNib => new() { Name = "fa-pen-nib" };
        public static FontAwesomeIcon PenPaintbrush => new() { Name = "fa-pen-paintbrush" };
        public static FontAwesomeIcon PenRuler => new() { Name = "fa-pen-ruler" };
        public static FontAwesomeIcon PenSlash => new() { Name = "fa-pen-slash" };
        public static FontAwesomeIcon PenSwirl => new() { Name = "fa-pen-swirl" };
        /// <summary>
        /// Multi-word names keep every segment, including small words. For example, PenToSquare
        /// splits into Pen, To and Square, which gives "fa-pen-to-square". Dropping "to" would
        /// produce a different class string from the one shown here.
        /// </summary>
        public static FontAwesomeIcon PenToSquare => new() { Name = "fa-pen-to-square" };
        /// <summary>
        /// The bare Pen entry comes after its longer variants (PenNib through PenToSquare) rather
        /// than before them. The same placement is used for People, Person, Phone, Plane, Plug and
        /// Plus below. A new Pen-prefixed entry fits the existing layout if it goes above this
        /// line.
        /// </summary>
        public static FontAwesomeIcon Pen => new() { Name = "fa-pen" };
        public static FontAwesomeIcon PencilMechanical => new() { Name = "fa-pencil-mechanical" };
        public static FontAwesomeIcon PencilSlash => new() { Name = "fa-pencil-slash" };
        public static FontAwesomeIcon Pencil => new() { Name = "fa-pencil" };
        /// <summary>
        /// The People group runs from PeopleArrows to the bare People entry. Each Name keeps the
        /// "fa-people-" prefix followed by the remaining segments. For example, PeopleCarryBox maps
        /// to "fa-people-carry-box".
        /// </summary>
        public static FontAwesomeIcon PeopleArrows => new() { Name = "fa-people-arrows" };
        public static FontAwesomeIcon PeopleCarryBox => new() { Name = "fa-people-carry-box" };
        public static FontAwesomeIcon PeopleDressSimple => new() { Name = "fa-people-dress-simple" };
        public static FontAwesomeIcon PeopleDress => new() { Name = "fa-people-dress" };
        public static FontAwesomeIcon PeopleGroup => new() { Name = "fa-people-group" };
        public static FontAwesomeIcon PeopleLine => new() { Name = "fa-people-line" };
        public static FontAwesomeIcon PeoplePantsSimple => new() { Name = "fa-people-pants-simple" };
        public static FontAwesomeIcon PeoplePants => new() { Name = "fa-people-pants" };
        public static FontAwesomeIcon PeoplePulling => new() { Name = "fa-people-pulling" };
        public static FontAwesomeIcon PeopleRobbery => new() { Name = "fa-people-robbery" };
        public static FontAwesomeIcon PeopleRoof => new() { Name = "fa-people-roof" };
        public static FontAwesomeIcon PeopleSimple => new() { Name = "fa-people-simple" };
        /// <summary>
        /// The bare People entry closes its group, matching the placement of Pen above. Its Name
        /// has only the prefix and one segment, "fa-people".
        /// </summary>
        public static FontAwesomeIcon People => new() { Name = "fa-people" };
        public static FontAwesomeIcon PepperHot => new() { Name = "fa-pepper-hot" };
        public static FontAwesomeIcon Pepper => new() { Name = "fa-pepper" };
        public static FontAwesomeIcon Percent => new() { Name = "fa-percent" };
        public static FontAwesomeIcon Period => new() { Name = "fa-period" };
        /// <summary>
        /// Four-segment example: PersonArrowDownToLine splits into Person, Arrow, Down, To and
        /// Line, giving "fa-person-arrow-down-to-line".
        /// </summary>
        public static FontAwesomeIcon PersonArrowDownToLine => new() { Name = "fa-person-arrow-down-to-line" };
        public static FontAwesomeIcon PersonArrowUpFromLine => new() { Name = "fa-person-arrow-up-from-line" };
        public static FontAwesomeIcon PersonBikingMountain => new() { Name = "fa-person-biking-mountain" };
        public static FontAwesomeIcon PersonBiking => new() { Name = "fa-person-biking" };
        public static FontAwesomeIcon PersonBooth => new() { Name = "fa-person-booth" };
        public static FontAwesomeIcon PersonBreastfeeding => new() { Name = "fa-person-breastfeeding" };
        public static FontAwesomeIcon PersonBurst => new() { Name = "fa-person-burst" };
        public static FontAwesomeIcon PersonCane => new() { Name = "fa-person-cane" };
        public static FontAwesomeIcon PersonCarryBox => new() { Name = "fa-person-carry-box" };
        public static FontAwesomeIcon PersonChalkboard => new() { Name = "fa-person-chalkboard" };
        public static FontAwesomeIcon PersonCircleCheck => new() { Name = "fa-person-circle-check" };
        public static FontAwesomeIcon PersonCircleExclamation => new() { Name = "fa-person-circle-exclamation" };
        public static FontAwesomeIcon PersonCircleMinus => new() { Name = "fa-person-circle-minus" };
        public static FontAwesomeIcon PersonCirclePlus => new() { Name = "fa-person-circle-plus" };
        public static FontAwesomeIcon PersonCircleQuestion => new() { Name = "fa-person-circle-question" };
        public static FontAwesomeIcon PersonCircleXmark => new() { Name = "fa-person-circle-xmark" };
        public static FontAwesomeIcon PersonDigging => new() { Name = "fa-person-digging" };
        public static FontAwesomeIcon PersonDollyEmpty => new() { Name = "fa-person-dolly-empty" };
        public static FontAwesomeIcon PersonDolly => new() { Name = "fa-person-dolly" };
        public static FontAwesomeIcon PersonDotsFromLine => new() { Name = "fa-person-dots-from-line" };
        public static FontAwesomeIcon PersonDressBurst => new() { Name = "fa-person-dress-burst" };
        public static FontAwesomeIcon PersonDressFairy => new() { Name = "fa-person-dress-fairy" };
        public static FontAwesomeIcon PersonDressSimple => new() { Name = "fa-person-dress-simple" };
        public static FontAwesomeIcon PersonDress => new() { Name = "fa-person-dress" };
        public static FontAwesomeIcon PersonDrowning => new() { Name = "fa-person-drowning" };
        public static FontAwesomeIcon PersonFairy => new() { Name = "fa-person-fairy" };
        public static FontAwesomeIcon PersonFallingBurst => new() { Name = "fa-person-falling-burst" };
        public static FontAwesomeIcon PersonFalling => new() { Name = "fa-person-falling" };
        public static FontAwesomeIcon PersonFromPortal => new() { Name = "fa-person-from-portal" };
        public static FontAwesomeIcon PersonHalfDress => new() { Name = "fa-person-half-dress" };
        public static FontAwesomeIcon PersonHarassing => new() { Name = "fa-person-harassing" };
        public static FontAwesomeIcon PersonHiking => new() { Name = "fa-person-hiking" };
        public static FontAwesomeIcon PersonMilitaryPointing => new() { Name = "fa-person-military-pointing" };
        public static FontAwesomeIcon PersonMilitaryRifle => new() { Name = "fa-person-military-rifle" };
        public static FontAwesomeIcon PersonMilitaryToPerson => new() { Name = "fa-person-military-to-person" };
        public static FontAwesomeIcon PersonPinball => new() { Name = "fa-person-pinball" };
        public static FontAwesomeIcon PersonPraying => new() { Name = "fa-person-praying" };
        public static FontAwesomeIcon PersonPregnant => new() { Name = "fa-person-pregnant" };
        public static FontAwesomeIcon PersonRays => new() { Name = "fa-person-rays" };
        public static FontAwesomeIcon PersonRifle => new() { Name = "fa-person-rifle" };
        public static FontAwesomeIcon PersonRunningFast => new() { Name = "fa-person-running-fast" };
        public static FontAwesomeIcon PersonRunning => new() { Name = "fa-person-running" };
        public static FontAwesomeIcon PersonSeatReclined => new() { Name = "fa-person-seat-reclined" };
        public static FontAwesomeIcon PersonSeat => new() { Name = "fa-person-seat" };
        public static FontAwesomeIcon PersonShelter => new() { Name = "fa-person-shelter" };
        public static FontAwesomeIcon PersonSign => new() { Name = "fa-person-sign" };
        public static FontAwesomeIcon PersonSimple => new() { Name = "fa-person-simple" };
        public static FontAwesomeIcon PersonSkating => new() { Name = "fa-person-skating" };
        public static FontAwesomeIcon PersonSkiJumping => new() { Name = "fa-person-ski-jumping" };
        public static FontAwesomeIcon PersonSkiLift => new() { Name = "fa-person-ski-lift" };
        public static FontAwesomeIcon PersonSkiingNordic => new() { Name = "fa-person-skiing-nordic" };
        public static FontAwesomeIcon PersonSkiing => new() { Name = "fa-person-skiing" };
        public static FontAwesomeIcon PersonSledding => new() { Name = "fa-person-sledding" };
        public static FontAwesomeIcon PersonSnowboarding => new() { Name = "fa-person-snowboarding" };
        public static FontAwesomeIcon PersonSnowmobiling => new() { Name = "fa-person-snowmobiling" };
        public static FontAwesomeIcon PersonSwimming => new() { Name = "fa-person-swimming" };
        public static FontAwesomeIcon PersonThroughWindow => new() { Name = "fa-person-through-window" };
        public static FontAwesomeIcon PersonToDoor => new() { Name = "fa-person-to-door" };
        public static FontAwesomeIcon PersonToPortal => new() { Name = "fa-person-to-portal" };
        /// <summary>
        /// This is the longest family in the file. PersonWalkingArrowLoopLeft splits into six
        /// segments and maps to "fa-person-walking-arrow-loop-left". The variants that follow share
        /// the "fa-person-walking-" prefix before the bare PersonWalking entry.
        /// </summary>
        public static FontAwesomeIcon PersonWalkingArrowLoopLeft => new() { Name = "fa-person-walking-arrow-loop-left" };
        public static FontAwesomeIcon PersonWalkingArrowRight => new() { Name = "fa-person-walking-arrow-right" };
        public static FontAwesomeIcon PersonWalkingDashedLineArrowRight => new() { Name = "fa-person-walking-dashed-line-arrow-right" };
        public static FontAwesomeIcon PersonWalkingLuggage => new() { Name = "fa-person-walking-luggage" };
        public static FontAwesomeIcon PersonWalkingWithCane => new() { Name = "fa-person-walking-with-cane" };
        public static FontAwesomeIcon PersonWalking => new() { Name = "fa-person-walking" };
        /// <summary>
        /// The bare Person entry follows every Person-prefixed variant, from PersonArrowDownToLine
        /// through PersonWalking. Its Name is just "fa-person".
        /// </summary>
        public static FontAwesomeIcon Person => new() { Name = "fa-person" };
        public static FontAwesomeIcon PesetaSign => new() { Name = "fa-peseta-sign" };
        public static FontAwesomeIcon PesoSign => new() { Name = "fa-peso-sign" };
        public static FontAwesomeIcon PhoneArrowDownLeft => new() { Name = "fa-phone-arrow-down-left" };
        public static FontAwesomeIcon PhoneArrowRight => new() { Name = "fa-phone-arrow-right" };
        public static FontAwesomeIcon PhoneArrowUpRight => new() { Name = "fa-phone-arrow-up-right" };
        public static FontAwesomeIcon PhoneFlip => new() { Name = "fa-phone-flip" };
        public static FontAwesomeIcon PhoneHangup => new() { Name = "fa-phone-hangup" };
        public static FontAwesomeIcon PhoneIntercom => new() { Name = "fa-phone-intercom" };
        public static FontAwesomeIcon PhoneMissed => new() { Name = "fa-phone-missed" };
        public static FontAwesomeIcon PhoneOffice => new() { Name = "fa-phone-office" };
        public static FontAwesomeIcon PhonePlus => new() { Name = "fa-phone-plus" };
        public static FontAwesomeIcon PhoneRotary => new() { Name = "fa-phone-rotary" };
        public static FontAwesomeIcon PhoneSlash => new() { Name = "fa-phone-slash" };
        public static FontAwesomeIcon PhoneVolume => new() { Name = "fa-phone-volume" };
        public static FontAwesomeIcon PhoneXmark => new() { Name = "fa-phone-xmark" };
        /// <summary>
        /// Phone closes the Phone group that starts at PhoneArrowDownLeft. As with Pen and Person,
        /// the single-word entry is last in its run.
        /// </summary>
        public static FontAwesomeIcon Phone => new() { Name = "fa-phone" };
        public static FontAwesomeIcon PhotoFilmMusic => new() { Name = "fa-photo-film-music" };
        public static FontAwesomeIcon PhotoFilm => new() { Name = "fa-photo-film" };
        public static FontAwesomeIcon Pi => new() { Name = "fa-pi" };
        public static FontAwesomeIcon PianoKeyboard => new() { Name = "fa-piano-keyboard" };
        public static FontAwesomeIcon Piano => new() { Name = "fa-piano" };
        public static FontAwesomeIcon Pickaxe => new() { Name = "fa-pickaxe" };
        public static FontAwesomeIcon Pickleball => new() { Name = "fa-pickleball" };
        public static FontAwesomeIcon Pie => new() { Name = "fa-pie" };
        public static FontAwesomeIcon Pig => new() { Name = "fa-pig" };
        public static FontAwesomeIcon PiggyBank => new() { Name = "fa-piggy-bank" };
        public static FontAwesomeIcon Pills => new() { Name = "fa-pills" };
        public static FontAwesomeIcon Pinata => new() { Name = "fa-pinata" };
        public static FontAwesomeIcon Pinball => new() { Name = "fa-pinball" };
        public static FontAwesomeIcon Pineapple => new() { Name = "fa-pineapple" };
        public static FontAwesomeIcon PipeCircleCheck => new() { Name = "fa-pipe-circle-check" };
        public static FontAwesomeIcon PipeCollar => new() { Name = "fa-pipe-collar" };
        public static FontAwesomeIcon PipeSection => new() { Name = "fa-pipe-section" };
        public static FontAwesomeIcon PipeSmoking => new() { Name = "fa-pipe-smoking" };
        public static FontAwesomeIcon PipeValve => new() { Name = "fa-pipe-valve" };
        public static FontAwesomeIcon Pipe => new() { Name = "fa-pipe" };
        public static FontAwesomeIcon PizzaSlice => new() { Name = "fa-pizza-slice" };
        public static FontAwesomeIcon Pizza => new() { Name = "fa-pizza" };
        public static FontAwesomeIcon PlaceOfWorship => new() { Name = "fa-place-of-worship" };
        public static FontAwesomeIcon PlaneArrival => new() { Name = "fa-plane-arrival" };
        public static FontAwesomeIcon PlaneCircleCheck => new() { Name = "fa-plane-circle-check" };
        public static FontAwesomeIcon PlaneCircleExclamation => new() { Name = "fa-plane-circle-exclamation" };
        public static FontAwesomeIcon PlaneCircleXmark => new() { Name = "fa-plane-circle-xmark" };
        public static FontAwesomeIcon PlaneDeparture => new() { Name = "fa-plane-departure" };
        public static FontAwesomeIcon PlaneEngines => new() { Name = "fa-plane-engines" };
        public static FontAwesomeIcon PlaneLock => new() { Name = "fa-plane-lock" };
        public static FontAwesomeIcon PlaneProp => new() { Name = "fa-plane-prop" };
        public static FontAwesomeIcon PlaneSlash => new() { Name = "fa-plane-slash" };
        public static FontAwesomeIcon PlaneTail => new() { Name = "fa-plane-tail" };
        public static FontAwesomeIcon PlaneUpSlash => new() { Name = "fa-plane-up-slash" };
        public static FontAwesomeIcon PlaneUp => new() { Name = "fa-plane-up" };
        /// <summary>
        /// Plane follows its variants, from PlaneArrival to PlaneUp. PlaneUpSlash maps to
        /// "fa-plane-up-slash" and sits directly before PlaneUp, so three-segment and two-segment
        /// names in one family are interleaved by their text.
        /// </summary>
        public static FontAwesomeIcon Plane => new() { Name = "fa-plane" };
        public static FontAwesomeIcon PlanetMoon => new() { Name = "fa-planet-moon" };
        public static FontAwesomeIcon PlanetRinged => new() { Name = "fa-planet-ringed" };
        public static FontAwesomeIcon PlantWilt => new() { Name = "fa-plant-wilt" };
        public static FontAwesomeIcon PlateUtensils => new() { Name = "fa-plate-utensils" };
        public static FontAwesomeIcon PlateWheat => new() { Name = "fa-plate-wheat" };
        public static FontAwesomeIcon PlayPause => new() { Name = "fa-play-pause" };
        public static FontAwesomeIcon Play => new() { Name = "fa-play" };
        public static FontAwesomeIcon PlugCircleBolt => new() { Name = "fa-plug-circle-bolt" };
        public static FontAwesomeIcon PlugCircleCheck => new() { Name = "fa-plug-circle-check" };
        public static FontAwesomeIcon PlugCircleExclamation => new() { Name = "fa-plug-circle-exclamation" };
        public static FontAwesomeIcon PlugCircleMinus => new() { Name = "fa-plug-circle-minus" };
        public static FontAwesomeIcon PlugCirclePlus => new() { Name = "fa-plug-circle-plus" };
        public static FontAwesomeIcon PlugCircleXmark => new() { Name = "fa-plug-circle-xmark" };
        /// <summary>
        /// Plug ends the run of six PlugCircle variants. Each of those variants maps to
        /// "fa-plug-circle-" plus one final segment, for example "fa-plug-circle-bolt".
        /// </summary>
        public static FontAwesomeIcon Plug => new() { Name = "fa-plug" };
        public static FontAwesomeIcon PlusLarge => new() { Name = "fa-plus-large" };
        public static FontAwesomeIcon PlusMinus => new() { Name = "fa-plus-minus" };
        /// <summary>
        /// Plus follows PlusLarge and PlusMinus, which map to "fa-plus-large" and "fa-plus-minus".
        /// </summary>
        public static FontAwesomeIcon Plus => new() { Name = "fa-plus" };
        public static FontAwesomeIcon Podcast => new() { Name = "fa-podcast" };
        public static FontAwesomeIcon PodiumStar => new() { Name = "fa-podium-star" };
        public static FontAwesomeIcon Podium => new() { Name = "fa-podium" };
        public static FontAwesomeIcon PoliceBox => new() { Name = "fa-police-box" };
        public static FontAwesomeIcon PollPeople => new() { Name = "fa-poll-people" };
        /// <summary>
        /// Pompebled has a single capital letter, so it yields one segment and maps directly to
        /// "fa-pompebled".
        /// </summary>
        public static FontAwesomeIcon Pompebled => new() { Name = "fa-pompebled" };
        public static FontAwesomeIcon PooStorm => new() { Name = "fa-poo-storm" };
        public static FontAwesomeIcon Poo => new() { Name = "fa-poo" };
        /// <summary>
        /// A digit run forms its own segment. Pool8Ball splits into Pool, 8 and Ball, which gives
        /// "fa-pool-8-ball".
        /// </summary>
        public static FontAwesomeIcon Pool8Ball => new() { Name = "fa-pool-8-ball" };
        public static FontAwesomeIcon Poop => new() { Name = "fa-poop" };
        public static FontAwesomeIcon Popcorn => new() { Name = "fa-popcorn" };
        public static FontAwesomeIcon Popsicle => new() { Name = "fa-popsicle" };
        public static FontAwesomeIcon PotFood => new() { Name = "fa-pot-food" };
        public static FontAwesomeIcon Potato => new() { Name = "fa-potato" };
        public static FontAwesomeIcon PowerOff => new() { Name = "fa-power-off" };
        public static FontAwesomeIcon PrescriptionBottleMedical => new() { Name = "fa-prescription-bottle-medical" };
        public static FontAwesomeIcon PrescriptionBottlePill => new() { Name = "fa-prescription-bottle-pill" };
        /// <summary>
        /// PrescriptionBottle sits after its two longer variants, and the bare Prescription entry
        /// follows on the next line. This keeps the ordering where longer names sharing a prefix
        /// come first.
        /// </summary>
        public static FontAwesomeIcon PrescriptionBottle => new() { Name = "fa-prescription-bottle" };
        public static FontAwesomeIcon Prescription => new() { Name = "fa-prescription" };
        public static FontAwesomeIcon PresentationScreen => new() { Name = "fa-presentation-screen" };
        public static FontAwesomeIcon Pretzel => new() { Name = "fa-pretzel" };
        public static FontAwesomeIcon PrintMagnifyingGlass => new() { Name = "fa-print-magnifying-glass" };
        public static FontAwesomeIcon PrintSlash => new() { Name = "fa-print-slash" };
        public static FontAwesomeIcon Print => new() { Name = "fa-print" };
        public static FontAwesomeIcon Projector => new() { Name = "fa-projector" };
        public static FontAwesomeIcon PumpMedical => new() { Name = "fa-pump-medical" };
        public static FontAwesomeIcon PumpSoap => new() { Name = "fa-pump-soap" };
        public static FontAwesomeIcon Pump => new() { Name = "fa-pump" };
        public static FontAwesomeIcon Pumpkin => new() { Name = "fa-pumpkin" };
        public static FontAwesomeIcon PuzzlePieceSimple => new() { Name = "fa-puzzle-piece-simple" };
        public static FontAwesomeIcon PuzzlePiece => new() { Name = "fa-puzzle-piece" };
        public static FontAwesomeIcon Puzzle => new() { Name = "fa-puzzle" };
        /// <summary>
        /// The identifier is a single uppercase letter, so the mapping has one segment: Q maps to
        /// "fa-q".
        /// </summary>
        public static FontAwesomeIcon Q => new() { Name = "fa-q" };
        /// <summary>
        /// Qrcode has only its leading capital, so no hyphen is inserted and the result is
        /// "fa-qrcode". A name spelled QrCode would map to "fa-qr-code" under the same rule.
        /// </summary>
        public static FontAwesomeIcon Qrcode => new() { Name = "fa-qrcode" };
        public static FontAwesomeIcon Question => new() { Name = "fa-question" };
        public static FontAwesomeIcon QuoteLeft => new() { Name = "fa-quote-left" };
        public static FontAwesomeIcon QuoteRight => new() { Name = "fa-quote-right" };
        public static FontAwesomeIcon Quotes => new() { Name = "fa-quotes" };
        /// <summary>
        /// As with Q above, a one-letter identifier maps to the prefix plus that lowercase letter,
        /// giving "fa-r".
        /// </summary>
        public static FontAwesomeIcon R => new() { Name = "fa-r" };
        public static FontAwesomeIcon RabbitRunning => new() { Name = "fa-rabbit-running" };
        public static FontAwesomeIcon Rabbit => new() { Name = "fa-rabbit" };
        public static FontAwesomeIcon Raccoon => new() { Name = "fa-raccoon" };
        public static FontAwesomeIcon Racquet => new() { Name = "fa-racquet" };
        public static FontAwesomeIcon Radar => new() { Name = "fa-radar" };
        public static FontAwesomeIcon Radiation => new() { Name = "fa-radiation" };
        public static FontAwesomeIcon RadioTuner => new() { Name = "fa-radio-tuner" };
        public static FontAwesomeIcon Radio => new() { Name = "fa-radio" };
        public static FontAwesomeIcon Rainbow => new() { Name = "fa-rainbow" };
        public static FontAwesomeIcon Raindrops => new() { Name = "fa-raindrops" };
        public static FontAwesomeIcon Ram => new() { Name = "fa-ram" };
        /// <summary>
        /// RampLoading is the last entry in this file and maps to "fa-ramp-loading". Each property
        /// above follows the same shape: a static, expression-bodied getter that builds a new
        /// instance and sets only Name.
        /// </summary>
        public static FontAwesomeIcon RampLoading => new() { Name = "fa-ramp-loading" };
    }
}
