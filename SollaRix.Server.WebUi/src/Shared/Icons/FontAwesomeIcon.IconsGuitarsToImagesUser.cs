/*
 * Supplies a catalogue of ready-made icon values, one static read-only property per icon, each
 * building a FontAwesomeIcon whose Name holds a fixed string in Font Awesome's "fa-" class-name
 * form. The class derives from IconBase from the Havit.Blazor.Components.Web namespace imported
 * here, so every value can be passed wherever that base type is accepted. There are no fields and
 * no shared state, so the properties can be read in any order and none of them needs setup first.
 * Each member name maps to its string by splitting the PascalCase name into words, lowercasing
 * them, joining them with hyphens and prefixing "fa-".
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons
{
    public partial class FontAwesomeIcon : IconBase
    {
        /// <summary>
        /// Every getter below follows this shape: it calls the parameterless constructor and then
        /// assigns Name in an object initializer. The class therefore needs an accessible
        /// parameterless constructor and a Name that an initializer may set. Nothing is cached, so
        /// reading Guitars twice yields two separate objects, each with Name "fa-guitars". Changing
        /// one returned object cannot affect what a later read of the same property returns.
        /// </summary>
        public static FontAwesomeIcon Guitars { get { return new FontAwesomeIcon() { Name = "fa-guitars" }; } }
        /// <summary>
        /// Worked mapping: GunSlash splits into Gun and Slash, which lowercase to "gun" and
        /// "slash". Joined with a hyphen and prefixed, that gives "fa-gun-slash", which is the
        /// literal stored here.
        /// </summary>
        public static FontAwesomeIcon GunSlash { get { return new FontAwesomeIcon() { Name = "fa-gun-slash" }; } }
        public static FontAwesomeIcon GunSquirt { get { return new FontAwesomeIcon() { Name = "fa-gun-squirt" }; } }
        /// <summary>
        /// The base Gun comes after its variants GunSlash and GunSquirt, as Hammer, HandHolding,
        /// Hand and others do further down. Declaration order has no effect, because each property
        /// stands alone and callers reach it by member name.
        /// </summary>
        public static FontAwesomeIcon Gun { get { return new FontAwesomeIcon() { Name = "fa-gun" }; } }
        /// <summary>
        /// A one-letter member follows the same rule: the single word "H" lowercases to "h", giving
        /// "fa-h" with no hyphen inside.
        /// </summary>
        public static FontAwesomeIcon H { get { return new FontAwesomeIcon() { Name = "fa-h" }; } }
        /// <summary>
        /// A digit stays attached to the letter before it, so H1 becomes "fa-h1" and not "fa-h-1".
        /// Words are split only where a new capital letter begins, and digits never start a new
        /// segment.
        /// </summary>
        public static FontAwesomeIcon H1 { get { return new FontAwesomeIcon() { Name = "fa-h1" }; } }
        public static FontAwesomeIcon H2 { get { return new FontAwesomeIcon() { Name = "fa-h2" }; } }
        public static FontAwesomeIcon H3 { get { return new FontAwesomeIcon() { Name = "fa-h3" }; } }
        public static FontAwesomeIcon H4 { get { return new FontAwesomeIcon() { Name = "fa-h4" }; } }
        public static FontAwesomeIcon H5 { get { return new FontAwesomeIcon() { Name = "fa-h5" }; } }
        /// <summary>
        /// H6 closes the H1 to H6 run, and each of these members holds a distinct literal. The
        /// string is an ordinary literal, so the compiler accepts any text here. A misspelled icon
        /// name still builds and is returned unchanged in Name.
        /// </summary>
        public static FontAwesomeIcon H6 { get { return new FontAwesomeIcon() { Name = "fa-h6" }; } }
        /// <summary>
        /// The two-word form again: HammerCrash gives "fa-hammer-crash". Sibling variants such as
        /// HammerWar and Hammer each carry their own full literal and do not derive their value
        /// from one another.
        /// </summary>
        public static FontAwesomeIcon HammerCrash { get { return new FontAwesomeIcon() { Name = "fa-hammer-crash" }; } }
        public static FontAwesomeIcon HammerWar { get { return new FontAwesomeIcon() { Name = "fa-hammer-war" }; } }
        public static FontAwesomeIcon Hammer { get { return new FontAwesomeIcon() { Name = "fa-hammer" }; } }
        public static FontAwesomeIcon Hamsa { get { return new FontAwesomeIcon() { Name = "fa-hamsa" }; } }
        /// <summary>
        /// Three words map to two hyphens: HandBackFist gives "fa-hand-back-fist". Adding another
        /// word to a member name adds another hyphen-separated segment to its string.
        /// </summary>
        public static FontAwesomeIcon HandBackFist { get { return new FontAwesomeIcon() { Name = "fa-hand-back-fist" }; } }
        public static FontAwesomeIcon HandBackPointDown { get { return new FontAwesomeIcon() { Name = "fa-hand-back-point-down" }; } }
        public static FontAwesomeIcon HandBackPointLeft { get { return new FontAwesomeIcon() { Name = "fa-hand-back-point-left" }; } }
        /// <summary>
        /// Four words: HandBackPointRibbon splits into Hand, Back, Point and Ribbon, giving
        /// "fa-hand-back-point-ribbon". The same four-word pattern with Down, Left, Right or Up
        /// gives the neighbouring members.
        /// </summary>
        public static FontAwesomeIcon HandBackPointRibbon { get { return new FontAwesomeIcon() { Name = "fa-hand-back-point-ribbon" }; } }
        public static FontAwesomeIcon HandBackPointRight { get { return new FontAwesomeIcon() { Name = "fa-hand-back-point-right" }; } }
        public static FontAwesomeIcon HandBackPointUp { get { return new FontAwesomeIcon() { Name = "fa-hand-back-point-up" }; } }
        public static FontAwesomeIcon HandDots { get { return new FontAwesomeIcon() { Name = "fa-hand-dots" }; } }
        public static FontAwesomeIcon HandFingersCrossed { get { return new FontAwesomeIcon() { Name = "fa-hand-fingers-crossed" }; } }
        public static FontAwesomeIcon HandFist { get { return new FontAwesomeIcon() { Name = "fa-hand-fist" }; } }
        public static FontAwesomeIcon HandHeart { get { return new FontAwesomeIcon() { Name = "fa-hand-heart" }; } }
        public static FontAwesomeIcon HandHoldingBox { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-box" }; } }
        /// <summary>
        /// HandHoldingDollar follows the three-word pattern and gives "fa-hand-holding-dollar".
        /// HandsHoldingDollar further down differs only in the plural first word, and its literal
        /// starts "fa-hands-" to match.
        /// </summary>
        public static FontAwesomeIcon HandHoldingDollar { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-dollar" }; } }
        public static FontAwesomeIcon HandHoldingDroplet { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-droplet" }; } }
        public static FontAwesomeIcon HandHoldingHand { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-hand" }; } }
        public static FontAwesomeIcon HandHoldingHeart { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-heart" }; } }
        public static FontAwesomeIcon HandHoldingMagic { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-magic" }; } }
        public static FontAwesomeIcon HandHoldingMedical { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-medical" }; } }
        public static FontAwesomeIcon HandHoldingSeedling { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-seedling" }; } }
        public static FontAwesomeIcon HandHoldingSkull { get { return new FontAwesomeIcon() { Name = "fa-hand-holding-skull" }; } }
        /// <summary>
        /// HandHolding is the shorter base of the HandHolding* group above it. Its literal is
        /// exactly "fa-hand-holding", with no trailing segment.
        /// </summary>
        public static FontAwesomeIcon HandHolding { get { return new FontAwesomeIcon() { Name = "fa-hand-holding" }; } }
        public static FontAwesomeIcon HandHorns { get { return new FontAwesomeIcon() { Name = "fa-hand-horns" }; } }
        public static FontAwesomeIcon HandLizard { get { return new FontAwesomeIcon() { Name = "fa-hand-lizard" }; } }
        public static FontAwesomeIcon HandLove { get { return new FontAwesomeIcon() { Name = "fa-hand-love" }; } }
        public static FontAwesomeIcon HandMiddleFinger { get { return new FontAwesomeIcon() { Name = "fa-hand-middle-finger" }; } }
        public static FontAwesomeIcon HandPeace { get { return new FontAwesomeIcon() { Name = "fa-hand-peace" }; } }
        public static FontAwesomeIcon HandPointDown { get { return new FontAwesomeIcon() { Name = "fa-hand-point-down" }; } }
        public static FontAwesomeIcon HandPointLeft { get { return new FontAwesomeIcon() { Name = "fa-hand-point-left" }; } }
        public static FontAwesomeIcon HandPointRibbon { get { return new FontAwesomeIcon() { Name = "fa-hand-point-ribbon" }; } }
        public static FontAwesomeIcon HandPointRight { get { return new FontAwesomeIcon() { Name = "fa-hand-point-right" }; } }
        public static FontAwesomeIcon HandPointUp { get { return new FontAwesomeIcon() { Name = "fa-hand-point-up" }; } }
        public static FontAwesomeIcon HandPointer { get { return new FontAwesomeIcon() { Name = "fa-hand-pointer" }; } }
        public static FontAwesomeIcon HandScissors { get { return new FontAwesomeIcon() { Name = "fa-hand-scissors" }; } }
        public static FontAwesomeIcon HandSparkles { get { return new FontAwesomeIcon() { Name = "fa-hand-sparkles" }; } }
        public static FontAwesomeIcon HandSpock { get { return new FontAwesomeIcon() { Name = "fa-hand-spock" }; } }
        public static FontAwesomeIcon HandWave { get { return new FontAwesomeIcon() { Name = "fa-hand-wave" }; } }
        /// <summary>
        /// Hand gives the one-segment string "fa-hand". It is a separate member from Hands below,
        /// not an alias, and the two literals differ by the trailing "s".
        /// </summary>
        public static FontAwesomeIcon Hand { get { return new FontAwesomeIcon() { Name = "fa-hand" }; } }
        public static FontAwesomeIcon Handcuffs { get { return new FontAwesomeIcon() { Name = "fa-handcuffs" }; } }
        /// <summary>
        /// The abbreviation is written Asl, with one capital, so it forms a single segment and the
        /// string reads "fa-hands-asl-interpreting". If the member were spelled with all capitals,
        /// the word-splitting rule would no longer line the name up with the literal.
        /// </summary>
        public static FontAwesomeIcon HandsAslInterpreting { get { return new FontAwesomeIcon() { Name = "fa-hands-asl-interpreting" }; } }
        public static FontAwesomeIcon HandsBound { get { return new FontAwesomeIcon() { Name = "fa-hands-bound" }; } }
        public static FontAwesomeIcon HandsBubbles { get { return new FontAwesomeIcon() { Name = "fa-hands-bubbles" }; } }
        public static FontAwesomeIcon HandsClapping { get { return new FontAwesomeIcon() { Name = "fa-hands-clapping" }; } }
        public static FontAwesomeIcon HandsHoldingChild { get { return new FontAwesomeIcon() { Name = "fa-hands-holding-child" }; } }
        public static FontAwesomeIcon HandsHoldingCircle { get { return new FontAwesomeIcon() { Name = "fa-hands-holding-circle" }; } }
        public static FontAwesomeIcon HandsHoldingDiamond { get { return new FontAwesomeIcon() { Name = "fa-hands-holding-diamond" }; } }
        public static FontAwesomeIcon HandsHoldingDollar { get { return new FontAwesomeIcon() { Name = "fa-hands-holding-dollar" }; } }
        public static FontAwesomeIcon HandsHoldingHeart { get { return new FontAwesomeIcon() { Name = "fa-hands-holding-heart" }; } }
        public static FontAwesomeIcon HandsHolding { get { return new FontAwesomeIcon() { Name = "fa-hands-holding" }; } }
        public static FontAwesomeIcon HandsPraying { get { return new FontAwesomeIcon() { Name = "fa-hands-praying" }; } }
        /// <summary>
        /// Hands maps to "fa-hands". The plural forms are independent members with their own
        /// literals, so removing or renaming Hand would leave this member untouched.
        /// </summary>
        public static FontAwesomeIcon Hands { get { return new FontAwesomeIcon() { Name = "fa-hands" }; } }
        public static FontAwesomeIcon HandshakeAngle { get { return new FontAwesomeIcon() { Name = "fa-handshake-angle" }; } }
        public static FontAwesomeIcon HandshakeSimpleSlash { get { return new FontAwesomeIcon() { Name = "fa-handshake-simple-slash" }; } }
        public static FontAwesomeIcon HandshakeSimple { get { return new FontAwesomeIcon() { Name = "fa-handshake-simple" }; } }
        public static FontAwesomeIcon HandshakeSlash { get { return new FontAwesomeIcon() { Name = "fa-handshake-slash" }; } }
        public static FontAwesomeIcon Handshake { get { return new FontAwesomeIcon() { Name = "fa-handshake" }; } }
        public static FontAwesomeIcon Hanukiah { get { return new FontAwesomeIcon() { Name = "fa-hanukiah" }; } }
        /// <summary>
        /// HardDrive gives "fa-hard-drive". The two words of the member name become the two
        /// hyphen-joined segments after the prefix.
        /// </summary>
        public static FontAwesomeIcon HardDrive { get { return new FontAwesomeIcon() { Name = "fa-hard-drive" }; } }
        public static FontAwesomeIcon HashtagLock { get { return new FontAwesomeIcon() { Name = "fa-hashtag-lock" }; } }
        public static FontAwesomeIcon Hashtag { get { return new FontAwesomeIcon() { Name = "fa-hashtag" }; } }
        public static FontAwesomeIcon HatBeach { get { return new FontAwesomeIcon() { Name = "fa-hat-beach" }; } }
        public static FontAwesomeIcon HatChef { get { return new FontAwesomeIcon() { Name = "fa-hat-chef" }; } }
        public static FontAwesomeIcon HatCowboySide { get { return new FontAwesomeIcon() { Name = "fa-hat-cowboy-side" }; } }
        public static FontAwesomeIcon HatCowboy { get { return new FontAwesomeIcon() { Name = "fa-hat-cowboy" }; } }
        public static FontAwesomeIcon HatSanta { get { return new FontAwesomeIcon() { Name = "fa-hat-santa" }; } }
        public static FontAwesomeIcon HatWinter { get { return new FontAwesomeIcon() { Name = "fa-hat-winter" }; } }
        public static FontAwesomeIcon HatWitch { get { return new FontAwesomeIcon() { Name = "fa-hat-witch" }; } }
        public static FontAwesomeIcon HatWizard { get { return new FontAwesomeIcon() { Name = "fa-hat-wizard" }; } }
        public static FontAwesomeIcon HeadSideBrain { get { return new FontAwesomeIcon() { Name = "fa-head-side-brain" }; } }
        public static FontAwesomeIcon HeadSideCoughSlash { get { return new FontAwesomeIcon() { Name = "fa-head-side-cough-slash" }; } }
        public static FontAwesomeIcon HeadSideCough { get { return new FontAwesomeIcon() { Name = "fa-head-side-cough" }; } }
        public static FontAwesomeIcon HeadSideGear { get { return new FontAwesomeIcon() { Name = "fa-head-side-gear" }; } }
        public static FontAwesomeIcon HeadSideGoggles { get { return new FontAwesomeIcon() { Name = "fa-head-side-goggles" }; } }
        public static FontAwesomeIcon HeadSideHeadphones { get { return new FontAwesomeIcon() { Name = "fa-head-side-headphones" }; } }
        public static FontAwesomeIcon HeadSideHeart { get { return new FontAwesomeIcon() { Name = "fa-head-side-heart" }; } }
        public static FontAwesomeIcon HeadSideMask { get { return new FontAwesomeIcon() { Name = "fa-head-side-mask" }; } }
        public static FontAwesomeIcon HeadSideMedical { get { return new FontAwesomeIcon() { Name = "fa-head-side-medical" }; } }
        public static FontAwesomeIcon HeadSideVirus { get { return new FontAwesomeIcon() { Name = "fa-head-side-virus" }; } }
        public static FontAwesomeIcon HeadSide { get { return new FontAwesomeIcon() { Name = "fa-head-side" }; } }
        /// <summary>
        /// Heading maps to "fa-heading", and Headphones and Headset below each keep one segment. A
        /// shared start in the name does not imply shared words, since only capital letters mark a
        /// split.
        /// </summary>
        public static FontAwesomeIcon Heading { get { return new FontAwesomeIcon() { Name = "fa-heading" }; } }
        public static FontAwesomeIcon HeadphonesSimple { get { return new FontAwesomeIcon() { Name = "fa-headphones-simple" }; } }
        public static FontAwesomeIcon Headphones { get { return new FontAwesomeIcon() { Name = "fa-headphones" }; } }
        public static FontAwesomeIcon Headset { get { return new FontAwesomeIcon() { Name = "fa-headset" }; } }
        public static FontAwesomeIcon HeartCircleBolt { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-bolt" }; } }
        public static FontAwesomeIcon HeartCircleCheck { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-check" }; } }
        public static FontAwesomeIcon HeartCircleExclamation { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-exclamation" }; } }
        public static FontAwesomeIcon HeartCircleMinus { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-minus" }; } }
        public static FontAwesomeIcon HeartCirclePlus { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-plus" }; } }
        public static FontAwesomeIcon HeartCircleXmark { get { return new FontAwesomeIcon() { Name = "fa-heart-circle-xmark" }; } }
        public static FontAwesomeIcon HeartCrack { get { return new FontAwesomeIcon() { Name = "fa-heart-crack" }; } }
        /// <summary>
        /// Three words give "fa-heart-half-stroke". It sits next to HeartHalf, whose string
        /// "fa-heart-half" is a prefix of this one, but the two members stay independent values.
        /// </summary>
        public static FontAwesomeIcon HeartHalfStroke { get { return new FontAwesomeIcon() { Name = "fa-heart-half-stroke" }; } }
        public static FontAwesomeIcon HeartHalf { get { return new FontAwesomeIcon() { Name = "fa-heart-half" }; } }
        public static FontAwesomeIcon HeartPulse { get { return new FontAwesomeIcon() { Name = "fa-heart-pulse" }; } }
        public static FontAwesomeIcon Heart { get { return new FontAwesomeIcon() { Name = "fa-heart" }; } }
        public static FontAwesomeIcon Heat { get { return new FontAwesomeIcon() { Name = "fa-heat" }; } }
        public static FontAwesomeIcon HelicopterSymbol { get { return new FontAwesomeIcon() { Name = "fa-helicopter-symbol" }; } }
        public static FontAwesomeIcon Helicopter { get { return new FontAwesomeIcon() { Name = "fa-helicopter" }; } }
        public static FontAwesomeIcon HelmetBattle { get { return new FontAwesomeIcon() { Name = "fa-helmet-battle" }; } }
        public static FontAwesomeIcon HelmetSafety { get { return new FontAwesomeIcon() { Name = "fa-helmet-safety" }; } }
        /// <summary>
        /// HelmetUn gives "fa-helmet-un". The short second word is lowercased like any other word,
        /// so the mapping needs no special case for it.
        /// </summary>
        public static FontAwesomeIcon HelmetUn { get { return new FontAwesomeIcon() { Name = "fa-helmet-un" }; } }
        public static FontAwesomeIcon HexagonCheck { get { return new FontAwesomeIcon() { Name = "fa-hexagon-check" }; } }
        public static FontAwesomeIcon HexagonDivide { get { return new FontAwesomeIcon() { Name = "fa-hexagon-divide" }; } }
        public static FontAwesomeIcon HexagonExclamation { get { return new FontAwesomeIcon() { Name = "fa-hexagon-exclamation" }; } }
        public static FontAwesomeIcon HexagonImage { get { return new FontAwesomeIcon() { Name = "fa-hexagon-image" }; } }
        public static FontAwesomeIcon HexagonMinus { get { return new FontAwesomeIcon() { Name = "fa-hexagon-minus" }; } }
        public static FontAwesomeIcon HexagonPlus { get { return new FontAwesomeIcon() { Name = "fa-hexagon-plus" }; } }
        /// <summary>
        /// HexagonVerticalNftSlanted splits into four words and gives
        /// "fa-hexagon-vertical-nft-slanted". Nft, like Asl, is written with one capital, so it
        /// stays a single segment.
        /// </summary>
        public static FontAwesomeIcon HexagonVerticalNftSlanted { get { return new FontAwesomeIcon() { Name = "fa-hexagon-vertical-nft-slanted" }; } }
        public static FontAwesomeIcon HexagonVerticalNft { get { return new FontAwesomeIcon() { Name = "fa-hexagon-vertical-nft" }; } }
        public static FontAwesomeIcon HexagonXmark { get { return new FontAwesomeIcon() { Name = "fa-hexagon-xmark" }; } }
        public static FontAwesomeIcon Hexagon { get { return new FontAwesomeIcon() { Name = "fa-hexagon" }; } }
        public static FontAwesomeIcon HighDefinition { get { return new FontAwesomeIcon() { Name = "fa-high-definition" }; } }
        public static FontAwesomeIcon HighlighterLine { get { return new FontAwesomeIcon() { Name = "fa-highlighter-line" }; } }
        public static FontAwesomeIcon Highlighter { get { return new FontAwesomeIcon() { Name = "fa-highlighter" }; } }
        public static FontAwesomeIcon HillAvalanche { get { return new FontAwesomeIcon() { Name = "fa-hill-avalanche" }; } }
        public static FontAwesomeIcon HillRockslide { get { return new FontAwesomeIcon() { Name = "fa-hill-rockslide" }; } }
        public static FontAwesomeIcon Hippo { get { return new FontAwesomeIcon() { Name = "fa-hippo" }; } }
        public static FontAwesomeIcon HockeyMask { get { return new FontAwesomeIcon() { Name = "fa-hockey-mask" }; } }
        public static FontAwesomeIcon HockeyPuck { get { return new FontAwesomeIcon() { Name = "fa-hockey-puck" }; } }
        public static FontAwesomeIcon HockeyStickPuck { get { return new FontAwesomeIcon() { Name = "fa-hockey-stick-puck" }; } }
        public static FontAwesomeIcon HockeySticks { get { return new FontAwesomeIcon() { Name = "fa-hockey-sticks" }; } }
        public static FontAwesomeIcon HollyBerry { get { return new FontAwesomeIcon() { Name = "fa-holly-berry" }; } }
        public static FontAwesomeIcon HoneyPot { get { return new FontAwesomeIcon() { Name = "fa-honey-pot" }; } }
        public static FontAwesomeIcon HoodCloak { get { return new FontAwesomeIcon() { Name = "fa-hood-cloak" }; } }
        public static FontAwesomeIcon HorizontalRule { get { return new FontAwesomeIcon() { Name = "fa-horizontal-rule" }; } }
        public static FontAwesomeIcon HorseHead { get { return new FontAwesomeIcon() { Name = "fa-horse-head" }; } }
        public static FontAwesomeIcon HorseSaddle { get { return new FontAwesomeIcon() { Name = "fa-horse-saddle" }; } }
        public static FontAwesomeIcon Horse { get { return new FontAwesomeIcon() { Name = "fa-horse" }; } }
        public static FontAwesomeIcon HoseReel { get { return new FontAwesomeIcon() { Name = "fa-hose-reel" }; } }
        public static FontAwesomeIcon Hose { get { return new FontAwesomeIcon() { Name = "fa-hose" }; } }
        public static FontAwesomeIcon HospitalUser { get { return new FontAwesomeIcon() { Name = "fa-hospital-user" }; } }
        /// <summary>
        /// Hospital ("fa-hospital") and Hospitals ("fa-hospitals") are distinct members.
        /// HospitalUser, declared before them, gives "fa-hospital-user".
        /// </summary>
        public static FontAwesomeIcon Hospital { get { return new FontAwesomeIcon() { Name = "fa-hospital" }; } }
        public static FontAwesomeIcon Hospitals { get { return new FontAwesomeIcon() { Name = "fa-hospitals" }; } }
        public static FontAwesomeIcon HotTubPerson { get { return new FontAwesomeIcon() { Name = "fa-hot-tub-person" }; } }
        /// <summary>
        /// Hotdog has a single capital, so it stays one segment and gives "fa-hotdog", not
        /// "fa-hot-dog". The literal always follows how the member name is capitalised.
        /// </summary>
        public static FontAwesomeIcon Hotdog { get { return new FontAwesomeIcon() { Name = "fa-hotdog" }; } }
        public static FontAwesomeIcon Hotel { get { return new FontAwesomeIcon() { Name = "fa-hotel" }; } }
        public static FontAwesomeIcon HourglassClock { get { return new FontAwesomeIcon() { Name = "fa-hourglass-clock" }; } }
        public static FontAwesomeIcon HourglassEnd { get { return new FontAwesomeIcon() { Name = "fa-hourglass-end" }; } }
        public static FontAwesomeIcon HourglassHalf { get { return new FontAwesomeIcon() { Name = "fa-hourglass-half" }; } }
        public static FontAwesomeIcon HourglassStart { get { return new FontAwesomeIcon() { Name = "fa-hourglass-start" }; } }
        public static FontAwesomeIcon Hourglass { get { return new FontAwesomeIcon() { Name = "fa-hourglass" }; } }
        public static FontAwesomeIcon HouseBlank { get { return new FontAwesomeIcon() { Name = "fa-house-blank" }; } }
        public static FontAwesomeIcon HouseBuilding { get { return new FontAwesomeIcon() { Name = "fa-house-building" }; } }
        public static FontAwesomeIcon HouseChimneyBlank { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-blank" }; } }
        public static FontAwesomeIcon HouseChimneyCrack { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-crack" }; } }
        public static FontAwesomeIcon HouseChimneyHeart { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-heart" }; } }
        public static FontAwesomeIcon HouseChimneyMedical { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-medical" }; } }
        public static FontAwesomeIcon HouseChimneyUser { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-user" }; } }
        public static FontAwesomeIcon HouseChimneyWindow { get { return new FontAwesomeIcon() { Name = "fa-house-chimney-window" }; } }
        public static FontAwesomeIcon HouseChimney { get { return new FontAwesomeIcon() { Name = "fa-house-chimney" }; } }
        public static FontAwesomeIcon HouseCircleCheck { get { return new FontAwesomeIcon() { Name = "fa-house-circle-check" }; } }
        public static FontAwesomeIcon HouseCircleExclamation { get { return new FontAwesomeIcon() { Name = "fa-house-circle-exclamation" }; } }
        public static FontAwesomeIcon HouseCircleXmark { get { return new FontAwesomeIcon() { Name = "fa-house-circle-xmark" }; } }
        public static FontAwesomeIcon HouseCrack { get { return new FontAwesomeIcon() { Name = "fa-house-crack" }; } }
        public static FontAwesomeIcon HouseDay { get { return new FontAwesomeIcon() { Name = "fa-house-day" }; } }
        public static FontAwesomeIcon HouseFire { get { return new FontAwesomeIcon() { Name = "fa-house-fire" }; } }
        public static FontAwesomeIcon HouseFlag { get { return new FontAwesomeIcon() { Name = "fa-house-flag" }; } }
        /// <summary>
        /// This is one of the longest names in the catalogue. Its six words, House, Flood, Water,
        /// Circle, Arrow and Right, give "fa-house-flood-water-circle-arrow-right". HouseFloodWater
        /// on the next line is its two-segment-shorter sibling.
        /// </summary>
        public static FontAwesomeIcon HouseFloodWaterCircleArrowRight { get { return new FontAwesomeIcon() { Name = "fa-house-flood-water-circle-arrow-right" }; } }
        public static FontAwesomeIcon HouseFloodWater { get { return new FontAwesomeIcon() { Name = "fa-house-flood-water" }; } }
        public static FontAwesomeIcon HouseHeart { get { return new FontAwesomeIcon() { Name = "fa-house-heart" }; } }
        public static FontAwesomeIcon HouseLaptop { get { return new FontAwesomeIcon() { Name = "fa-house-laptop" }; } }
        public static FontAwesomeIcon HouseLock { get { return new FontAwesomeIcon() { Name = "fa-house-lock" }; } }
        public static FontAwesomeIcon HouseMedicalCircleCheck { get { return new FontAwesomeIcon() { Name = "fa-house-medical-circle-check" }; } }
        public static FontAwesomeIcon HouseMedicalCircleExclamation { get { return new FontAwesomeIcon() { Name = "fa-house-medical-circle-exclamation" }; } }
        public static FontAwesomeIcon HouseMedicalCircleXmark { get { return new FontAwesomeIcon() { Name = "fa-house-medical-circle-xmark" }; } }
        public static FontAwesomeIcon HouseMedicalFlag { get { return new FontAwesomeIcon() { Name = "fa-house-medical-flag" }; } }
        public static FontAwesomeIcon HouseMedical { get { return new FontAwesomeIcon() { Name = "fa-house-medical" }; } }
        public static FontAwesomeIcon HouseNight { get { return new FontAwesomeIcon() { Name = "fa-house-night" }; } }
        public static FontAwesomeIcon HousePersonLeave { get { return new FontAwesomeIcon() { Name = "fa-house-person-leave" }; } }
        public static FontAwesomeIcon HousePersonReturn { get { return new FontAwesomeIcon() { Name = "fa-house-person-return" }; } }
        public static FontAwesomeIcon HouseSignal { get { return new FontAwesomeIcon() { Name = "fa-house-signal" }; } }
        public static FontAwesomeIcon HouseTree { get { return new FontAwesomeIcon() { Name = "fa-house-tree" }; } }
        public static FontAwesomeIcon HouseTsunami { get { return new FontAwesomeIcon() { Name = "fa-house-tsunami" }; } }
        public static FontAwesomeIcon HouseTurret { get { return new FontAwesomeIcon() { Name = "fa-house-turret" }; } }
        public static FontAwesomeIcon HouseUser { get { return new FontAwesomeIcon() { Name = "fa-house-user" }; } }
        public static FontAwesomeIcon HouseWater { get { return new FontAwesomeIcon() { Name = "fa-house-water" }; } }
        public static FontAwesomeIcon HouseWindow { get { return new FontAwesomeIcon() { Name = "fa-house-window" }; } }
        public static FontAwesomeIcon House { get { return new FontAwesomeIcon() { Name = "fa-house" }; } }
        public static FontAwesomeIcon HryvniaSign { get { return new FontAwesomeIcon() { Name = "fa-hryvnia-sign" }; } }
        /// <summary>
        /// HundredPoints gives "fa-hundred-points". The words are spelled out in the member name,
        /// and the literal follows them exactly.
        /// </summary>
        public static FontAwesomeIcon HundredPoints { get { return new FontAwesomeIcon() { Name = "fa-hundred-points" }; } }
        public static FontAwesomeIcon Hurricane { get { return new FontAwesomeIcon() { Name = "fa-hurricane" }; } }
        public static FontAwesomeIcon Hyphen { get { return new FontAwesomeIcon() { Name = "fa-hyphen" }; } }
        public static FontAwesomeIcon ICursor { get { return new FontAwesomeIcon() { Name = "fa-i-cursor" }; } }
        public static FontAwesomeIcon I { get { return new FontAwesomeIcon() { Name = "fa-i" }; } }
        public static FontAwesomeIcon IceCream { get { return new FontAwesomeIcon() { Name = "fa-ice-cream" }; } }
        public static FontAwesomeIcon IceSkate { get { return new FontAwesomeIcon() { Name = "fa-ice-skate" }; } }
        public static FontAwesomeIcon Icicles { get { return new FontAwesomeIcon() { Name = "fa-icicles" }; } }
        /// <summary>
        /// Although named in the plural, Icons returns one FontAwesomeIcon whose Name is
        /// "fa-icons", not a collection of icons.
        /// </summary>
        public static FontAwesomeIcon Icons { get { return new FontAwesomeIcon() { Name = "fa-icons" }; } }
        public static FontAwesomeIcon IdBadge { get { return new FontAwesomeIcon() { Name = "fa-id-badge" }; } }
        public static FontAwesomeIcon IdCardClip { get { return new FontAwesomeIcon() { Name = "fa-id-card-clip" }; } }
        public static FontAwesomeIcon IdCard { get { return new FontAwesomeIcon() { Name = "fa-id-card" }; } }
        public static FontAwesomeIcon Igloo { get { return new FontAwesomeIcon() { Name = "fa-igloo" }; } }
        public static FontAwesomeIcon ImageLandscape { get { return new FontAwesomeIcon() { Name = "fa-image-landscape" }; } }
        public static FontAwesomeIcon ImagePolaroidUser { get { return new FontAwesomeIcon() { Name = "fa-image-polaroid-user" }; } }
        public static FontAwesomeIcon ImagePolaroid { get { return new FontAwesomeIcon() { Name = "fa-image-polaroid" }; } }
        public static FontAwesomeIcon ImagePortrait { get { return new FontAwesomeIcon() { Name = "fa-image-portrait" }; } }
        public static FontAwesomeIcon ImageSlash { get { return new FontAwesomeIcon() { Name = "fa-image-slash" }; } }
        public static FontAwesomeIcon ImageUser { get { return new FontAwesomeIcon() { Name = "fa-image-user" }; } }
        /// <summary>
        /// Image is the base of the Image* group and gives "fa-image". The variants around it
        /// append their extra words as further segments, as in ImagePolaroidUser giving
        /// "fa-image-polaroid-user".
        /// </summary>
        public static FontAwesomeIcon Image { get { return new FontAwesomeIcon() { Name = "fa-image" }; } }
        /// <summary>
        /// ImagesUser gives "fa-images-user" and differs from ImageUser only by the plural first
        /// word. A new icon is added by copying this shape with a new member name and literal.
        /// Renaming a property breaks callers that use that name, while editing only the literal
        /// changes just the Name value the property returns.
        /// </summary>
        public static FontAwesomeIcon ImagesUser { get { return new FontAwesomeIcon() { Name = "fa-images-user" }; } }
    }
}
