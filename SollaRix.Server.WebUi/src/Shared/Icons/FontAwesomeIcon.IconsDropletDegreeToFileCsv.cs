/*
 * Exposes a catalog of icons as static properties. Each getter builds a new FontAwesomeIcon and
 * initializes only its Name, set to a fixed lowercase, hyphen-joined string that starts with
 * "fa-". The getters are expression-bodied, so nothing is cached: every read constructs a fresh
 * instance, and two reads of the same property give distinct objects that share only the Name
 * text. The type derives from IconBase, imported from Havit.Blazor.Components.Web, so these values
 * can be passed wherever that base type is accepted.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon: IconBase
{
    /// <summary>
    /// In this list, variants come before the plain name. DropletDegree, DropletPercent and
    /// DropletSlash precede Droplet, and the same grouping holds below for Drum, Drumstick, Dryer
    /// and Dumpster. Following it when adding entries keeps each stem's members together.
    /// </summary>
    public static FontAwesomeIcon DropletDegree => new FontAwesomeIcon { Name = "fa-droplet-degree" };
    /// <summary>
    /// The object initializer sets Name after the parameterless constructor runs. Every getter here
    /// therefore relies on FontAwesomeIcon having an accessible parameterless constructor and a
    /// Name with a set or init accessor.
    /// </summary>
    public static FontAwesomeIcon DropletPercent => new FontAwesomeIcon { Name = "fa-droplet-percent" };
    public static FontAwesomeIcon DropletSlash => new FontAwesomeIcon { Name = "fa-droplet-slash" };
    /// <summary>
    /// Droplet yields "fa-droplet". The string is written out rather than derived from the property
    /// name, so renaming the property leaves the emitted name unchanged, and a misspelled string
    /// still compiles.
    /// </summary>
    public static FontAwesomeIcon Droplet => new FontAwesomeIcon { Name = "fa-droplet" };
    /// <summary>
    /// Each read allocates a new instance. A caller that reads DrumSteelpan twice gets two objects
    /// for which reference equality is false, and changing one does not affect the other.
    /// </summary>
    public static FontAwesomeIcon DrumSteelpan => new FontAwesomeIcon { Name = "fa-drum-steelpan" };
    public static FontAwesomeIcon Drum => new FontAwesomeIcon { Name = "fa-drum" };
    public static FontAwesomeIcon DrumstickBite => new FontAwesomeIcon { Name = "fa-drumstick-bite" };
    public static FontAwesomeIcon Drumstick => new FontAwesomeIcon { Name = "fa-drumstick" };
    public static FontAwesomeIcon DryerHeat => new FontAwesomeIcon { Name = "fa-dryer-heat" };
    public static FontAwesomeIcon Dryer => new FontAwesomeIcon { Name = "fa-dryer" };
    public static FontAwesomeIcon Duck => new FontAwesomeIcon { Name = "fa-duck" };
    public static FontAwesomeIcon Dumbbell => new FontAwesomeIcon { Name = "fa-dumbbell" };
    public static FontAwesomeIcon DumpsterFire => new FontAwesomeIcon { Name = "fa-dumpster-fire" };
    public static FontAwesomeIcon Dumpster => new FontAwesomeIcon { Name = "fa-dumpster" };
    public static FontAwesomeIcon Dungeon => new FontAwesomeIcon { Name = "fa-dungeon" };
    public static FontAwesomeIcon E => new FontAwesomeIcon { Name = "fa-e" };
    /// <summary>
    /// Each capitalized word of the property name appears as one lowercase segment joined by
    /// hyphens. For example, EarDeaf gives "fa-ear-deaf" and EarListen gives "fa-ear-listen".
    /// </summary>
    public static FontAwesomeIcon EarDeaf => new FontAwesomeIcon { Name = "fa-ear-deaf" };
    public static FontAwesomeIcon EarListen => new FontAwesomeIcon { Name = "fa-ear-listen" };
    /// <summary>
    /// EarMuffs is written as two words, so its string has two segments after the prefix, "ear" and
    /// "muffs", giving "fa-ear-muffs".
    /// </summary>
    public static FontAwesomeIcon EarMuffs => new FontAwesomeIcon { Name = "fa-ear-muffs" };
    public static FontAwesomeIcon Ear => new FontAwesomeIcon { Name = "fa-ear" };
    /// <summary>
    /// The five Earth properties differ only in their last segment, from "fa-earth-africa" to
    /// "fa-earth-oceania". Each is a separate getter, and this class offers no lookup that picks
    /// one from a region value.
    /// </summary>
    public static FontAwesomeIcon EarthAfrica => new FontAwesomeIcon { Name = "fa-earth-africa" };
    public static FontAwesomeIcon EarthAmericas => new FontAwesomeIcon { Name = "fa-earth-americas" };
    public static FontAwesomeIcon EarthAsia => new FontAwesomeIcon { Name = "fa-earth-asia" };
    public static FontAwesomeIcon EarthEurope => new FontAwesomeIcon { Name = "fa-earth-europe" };
    public static FontAwesomeIcon EarthOceania => new FontAwesomeIcon { Name = "fa-earth-oceania" };
    public static FontAwesomeIcon Eclipse => new FontAwesomeIcon { Name = "fa-eclipse" };
    
    /// <summary>
    /// EggFried precedes Egg under the variant-first grouping. Eggplant comes after Egg because it
    /// is a single word, not an Egg variant, and its string "fa-eggplant" has no inner hyphen.
    /// </summary>
    public static FontAwesomeIcon EggFried => new FontAwesomeIcon { Name = "fa-egg-fried" };
    public static FontAwesomeIcon Egg => new FontAwesomeIcon { Name = "fa-egg" };
    public static FontAwesomeIcon Eggplant => new FontAwesomeIcon { Name = "fa-eggplant" };
    public static FontAwesomeIcon Eject => new FontAwesomeIcon { Name = "fa-eject" };
    public static FontAwesomeIcon Elephant => new FontAwesomeIcon { Name = "fa-elephant" };
    public static FontAwesomeIcon Elevator => new FontAwesomeIcon { Name = "fa-elevator" };
    /// <summary>
    /// The Ellipsis group shows the ordering with two qualifiers: EllipsisStrokeVertical,
    /// EllipsisStroke, EllipsisVertical, then Ellipsis. The longest compound on each stem comes
    /// first, and the bare stem comes last.
    /// </summary>
    public static FontAwesomeIcon EllipsisStrokeVertical => new FontAwesomeIcon { Name = "fa-ellipsis-stroke-vertical" };
    public static FontAwesomeIcon EllipsisStroke => new FontAwesomeIcon { Name = "fa-ellipsis-stroke" };
    public static FontAwesomeIcon EllipsisVertical => new FontAwesomeIcon { Name = "fa-ellipsis-vertical" };
    public static FontAwesomeIcon Ellipsis => new FontAwesomeIcon { Name = "fa-ellipsis" };
    public static FontAwesomeIcon EmptySet => new FontAwesomeIcon { Name = "fa-empty-set" };
    /// <summary>
    /// EngineWarning precedes Engine, matching "fa-engine-warning" before "fa-engine".
    /// </summary>
    public static FontAwesomeIcon EngineWarning => new FontAwesomeIcon { Name = "fa-engine-warning" };
    public static FontAwesomeIcon Engine => new FontAwesomeIcon { Name = "fa-engine" };
    /// <summary>
    /// The Envelope group runs from EnvelopeCircleCheck down to the bare Envelope, with
    /// EnvelopeOpenDollar and EnvelopeOpenText before EnvelopeOpen. EnvelopesBulk and Envelopes
    /// then start their own group, because "fa-envelopes" is a different name from "fa-envelope".
    /// </summary>
    public static FontAwesomeIcon EnvelopeCircleCheck => new FontAwesomeIcon { Name = "fa-envelope-circle-check" };
    public static FontAwesomeIcon EnvelopeDot => new FontAwesomeIcon { Name = "fa-envelope-dot" };
    public static FontAwesomeIcon EnvelopeOpenDollar => new FontAwesomeIcon { Name = "fa-envelope-open-dollar" };
    public static FontAwesomeIcon EnvelopeOpenText => new FontAwesomeIcon { Name = "fa-envelope-open-text" };
    public static FontAwesomeIcon EnvelopeOpen => new FontAwesomeIcon { Name = "fa-envelope-open" };
    public static FontAwesomeIcon Envelope => new FontAwesomeIcon { Name = "fa-envelope" };
    public static FontAwesomeIcon EnvelopesBulk => new FontAwesomeIcon { Name = "fa-envelopes-bulk" };
    public static FontAwesomeIcon Envelopes => new FontAwesomeIcon { Name = "fa-envelopes" };
    /// <summary>
    /// This member shares its name with object's Equals methods. It is a static property that takes
    /// no arguments and returns the "fa-equals" icon; it does not compare anything.
    /// </summary>
    public static FontAwesomeIcon Equals => new FontAwesomeIcon { Name = "fa-equals" };
    public static FontAwesomeIcon Eraser => new FontAwesomeIcon { Name = "fa-eraser" };
    public static FontAwesomeIcon Escalator => new FontAwesomeIcon { Name = "fa-escalator" };
    public static FontAwesomeIcon Ethernet => new FontAwesomeIcon { Name = "fa-ethernet" };
    public static FontAwesomeIcon EuroSign => new FontAwesomeIcon { Name = "fa-euro-sign" };
    public static FontAwesomeIcon Exclamation => new FontAwesomeIcon { Name = "fa-exclamation" };
    /// <summary>
    /// ExpandWide precedes Expand. Its string is "fa-expand-wide", so the qualifier becomes the
    /// trailing segment.
    /// </summary>
    public static FontAwesomeIcon ExpandWide => new FontAwesomeIcon { Name = "fa-expand-wide" };
    public static FontAwesomeIcon Expand => new FontAwesomeIcon { Name = "fa-expand" };
    public static FontAwesomeIcon Explosion => new FontAwesomeIcon { Name = "fa-explosion" };
    /// <summary>
    /// EyeDropperFull and EyeDropperHalf have three segments after the prefix, as in
    /// "fa-eye-dropper-full". They sit inside the Eye group because their strings begin with
    /// "fa-eye-", and both precede the bare EyeDropper.
    /// </summary>
    public static FontAwesomeIcon EyeDropperFull => new FontAwesomeIcon { Name = "fa-eye-dropper-full" };
    public static FontAwesomeIcon EyeDropperHalf => new FontAwesomeIcon { Name = "fa-eye-dropper-half" };
    public static FontAwesomeIcon EyeDropper => new FontAwesomeIcon { Name = "fa-eye-dropper" };
    public static FontAwesomeIcon EyeEvil => new FontAwesomeIcon { Name = "fa-eye-evil" };
    public static FontAwesomeIcon EyeLowVision => new FontAwesomeIcon { Name = "fa-eye-low-vision" };
    public static FontAwesomeIcon EyeSlash => new FontAwesomeIcon { Name = "fa-eye-slash" };
    public static FontAwesomeIcon Eye => new FontAwesomeIcon { Name = "fa-eye" };
    /// <summary>
    /// Eyes follows Eye and yields "fa-eyes". Like Envelopes, the plural is a separate name, not a
    /// variant built on "fa-eye".
    /// </summary>
    public static FontAwesomeIcon Eyes => new FontAwesomeIcon { Name = "fa-eyes" };
    public static FontAwesomeIcon F => new FontAwesomeIcon { Name = "fa-f" };
    /// <summary>
    /// The Face properties form the largest group in this list, and every one of their strings
    /// starts with "fa-face-". FaceAngryHorns comes before FaceAngry under the same variant-first
    /// ordering.
    /// </summary>
    public static FontAwesomeIcon FaceAngryHorns => new FontAwesomeIcon { Name = "fa-face-angry-horns" };
    public static FontAwesomeIcon FaceAngry => new FontAwesomeIcon { Name = "fa-face-angry" };
    public static FontAwesomeIcon FaceAnguished => new FontAwesomeIcon { Name = "fa-face-anguished" };
    public static FontAwesomeIcon FaceAnxiousSweat => new FontAwesomeIcon { Name = "fa-face-anxious-sweat" };
    public static FontAwesomeIcon FaceAstonished => new FontAwesomeIcon { Name = "fa-face-astonished" };
    public static FontAwesomeIcon FaceAwesome => new FontAwesomeIcon { Name = "fa-face-awesome" };
    public static FontAwesomeIcon FaceBeamHandOverMouth => new FontAwesomeIcon { Name = "fa-face-beam-hand-over-mouth" };
    public static FontAwesomeIcon FaceClouds => new FontAwesomeIcon { Name = "fa-face-clouds" };
    public static FontAwesomeIcon FaceConfounded => new FontAwesomeIcon { Name = "fa-face-confounded" };
    public static FontAwesomeIcon FaceConfused => new FontAwesomeIcon { Name = "fa-face-confused" };
    public static FontAwesomeIcon FaceCowboyHat => new FontAwesomeIcon { Name = "fa-face-cowboy-hat" };
    public static FontAwesomeIcon FaceDiagonalMouth => new FontAwesomeIcon { Name = "fa-face-diagonal-mouth" };
    public static FontAwesomeIcon FaceDisappointed => new FontAwesomeIcon { Name = "fa-face-disappointed" };
    public static FontAwesomeIcon FaceDisguise => new FontAwesomeIcon { Name = "fa-face-disguise" };
    public static FontAwesomeIcon FaceDizzy => new FontAwesomeIcon { Name = "fa-face-dizzy" };
    public static FontAwesomeIcon FaceDotted => new FontAwesomeIcon { Name = "fa-face-dotted" };
    public static FontAwesomeIcon FaceDowncastSweat => new FontAwesomeIcon { Name = "fa-face-downcast-sweat" };
    public static FontAwesomeIcon FaceDrooling => new FontAwesomeIcon { Name = "fa-face-drooling" };
    public static FontAwesomeIcon FaceExhaling => new FontAwesomeIcon { Name = "fa-face-exhaling" };
    public static FontAwesomeIcon FaceExplode => new FontAwesomeIcon { Name = "fa-face-explode" };
    public static FontAwesomeIcon FaceExpressionless => new FontAwesomeIcon { Name = "fa-face-expressionless" };
    /// <summary>
    /// Xmarks stays a single segment, so this string is "fa-face-eyes-xmarks" rather than one with
    /// "x" and "marks" split apart. The strings therefore cannot all be regenerated by splitting
    /// property names at capital letters.
    /// </summary>
    public static FontAwesomeIcon FaceEyesXmarks => new FontAwesomeIcon { Name = "fa-face-eyes-xmarks" };
    public static FontAwesomeIcon FaceFearful => new FontAwesomeIcon { Name = "fa-face-fearful" };
    public static FontAwesomeIcon FaceFlushed => new FontAwesomeIcon { Name = "fa-face-flushed" };
    public static FontAwesomeIcon FaceFrownOpen => new FontAwesomeIcon { Name = "fa-face-frown-open" };
    public static FontAwesomeIcon FaceFrownSlight => new FontAwesomeIcon { Name = "fa-face-frown-slight" };
    public static FontAwesomeIcon FaceFrown => new FontAwesomeIcon { Name = "fa-face-frown" };
    public static FontAwesomeIcon FaceGlasses => new FontAwesomeIcon { Name = "fa-face-glasses" };
    public static FontAwesomeIcon FaceGrimace => new FontAwesomeIcon { Name = "fa-face-grimace" };
    /// <summary>
    /// Nested variants go deepest first. FaceGrinBeamSweat precedes FaceGrinBeam, the other Grin
    /// variants follow, and FaceGrin comes last with "fa-face-grin".
    /// </summary>
    public static FontAwesomeIcon FaceGrinBeamSweat => new FontAwesomeIcon { Name = "fa-face-grin-beam-sweat" };
    public static FontAwesomeIcon FaceGrinBeam => new FontAwesomeIcon { Name = "fa-face-grin-beam" };
    public static FontAwesomeIcon FaceGrinHearts => new FontAwesomeIcon { Name = "fa-face-grin-hearts" };
    public static FontAwesomeIcon FaceGrinSquintTears => new FontAwesomeIcon { Name = "fa-face-grin-squint-tears" };
    public static FontAwesomeIcon FaceGrinSquint => new FontAwesomeIcon { Name = "fa-face-grin-squint" };
    public static FontAwesomeIcon FaceGrinStars => new FontAwesomeIcon { Name = "fa-face-grin-stars" };
    public static FontAwesomeIcon FaceGrinTears => new FontAwesomeIcon { Name = "fa-face-grin-tears" };
    /// <summary>
    /// FaceGrinTongueSquint and FaceGrinTongueWink precede FaceGrinTongue. This applies the
    /// variant-first rule one level inside the Grin group.
    /// </summary>
    public static FontAwesomeIcon FaceGrinTongueSquint => new FontAwesomeIcon { Name = "fa-face-grin-tongue-squint" };
    public static FontAwesomeIcon FaceGrinTongueWink => new FontAwesomeIcon { Name = "fa-face-grin-tongue-wink" };
    public static FontAwesomeIcon FaceGrinTongue => new FontAwesomeIcon { Name = "fa-face-grin-tongue" };
    public static FontAwesomeIcon FaceGrinWide => new FontAwesomeIcon { Name = "fa-face-grin-wide" };
    public static FontAwesomeIcon FaceGrinWink => new FontAwesomeIcon { Name = "fa-face-grin-wink" };
    public static FontAwesomeIcon FaceGrin => new FontAwesomeIcon { Name = "fa-face-grin" };
    public static FontAwesomeIcon FaceHandOverMouth => new FontAwesomeIcon { Name = "fa-face-hand-over-mouth" };
    public static FontAwesomeIcon FaceHandPeeking => new FontAwesomeIcon { Name = "fa-face-hand-peeking" };
    public static FontAwesomeIcon FaceHandYawn => new FontAwesomeIcon { Name = "fa-face-hand-yawn" };
    public static FontAwesomeIcon FaceHeadBandage => new FontAwesomeIcon { Name = "fa-face-head-bandage" };
    public static FontAwesomeIcon FaceHoldingBackTears => new FontAwesomeIcon { Name = "fa-face-holding-back-tears" };
    public static FontAwesomeIcon FaceHushed => new FontAwesomeIcon { Name = "fa-face-hushed" };
    public static FontAwesomeIcon FaceIcicles => new FontAwesomeIcon { Name = "fa-face-icicles" };
    public static FontAwesomeIcon FaceKissBeam => new FontAwesomeIcon { Name = "fa-face-kiss-beam" };
    public static FontAwesomeIcon FaceKissClosedEyes => new FontAwesomeIcon { Name = "fa-face-kiss-closed-eyes" };
    public static FontAwesomeIcon FaceKissWinkHeart => new FontAwesomeIcon { Name = "fa-face-kiss-wink-heart" };
    public static FontAwesomeIcon FaceKiss => new FontAwesomeIcon { Name = "fa-face-kiss" };
    public static FontAwesomeIcon FaceLaughBeam => new FontAwesomeIcon { Name = "fa-face-laugh-beam" };
    public static FontAwesomeIcon FaceLaughSquint => new FontAwesomeIcon { Name = "fa-face-laugh-squint" };
    public static FontAwesomeIcon FaceLaughWink => new FontAwesomeIcon { Name = "fa-face-laugh-wink" };
    public static FontAwesomeIcon FaceLaugh => new FontAwesomeIcon { Name = "fa-face-laugh" };
    public static FontAwesomeIcon FaceLying => new FontAwesomeIcon { Name = "fa-face-lying" };
    public static FontAwesomeIcon FaceMask => new FontAwesomeIcon { Name = "fa-face-mask" };
    /// <summary>
    /// FaceMehBlank precedes FaceMeh, giving "fa-face-meh-blank" and then "fa-face-meh".
    /// </summary>
    public static FontAwesomeIcon FaceMehBlank => new FontAwesomeIcon { Name = "fa-face-meh-blank" };
    public static FontAwesomeIcon FaceMeh => new FontAwesomeIcon { Name = "fa-face-meh" };
    public static FontAwesomeIcon FaceMelting => new FontAwesomeIcon { Name = "fa-face-melting" };
    public static FontAwesomeIcon FaceMonocle => new FontAwesomeIcon { Name = "fa-face-monocle" };
    public static FontAwesomeIcon FaceNauseated => new FontAwesomeIcon { Name = "fa-face-nauseated" };
    public static FontAwesomeIcon FaceNoseSteam => new FontAwesomeIcon { Name = "fa-face-nose-steam" };
    public static FontAwesomeIcon FaceParty => new FontAwesomeIcon { Name = "fa-face-party" };
    public static FontAwesomeIcon FacePensive => new FontAwesomeIcon { Name = "fa-face-pensive" };
    public static FontAwesomeIcon FacePersevering => new FontAwesomeIcon { Name = "fa-face-persevering" };
    public static FontAwesomeIcon FacePleading => new FontAwesomeIcon { Name = "fa-face-pleading" };
    public static FontAwesomeIcon FacePouting => new FontAwesomeIcon { Name = "fa-face-pouting" };
    public static FontAwesomeIcon FaceRaisedEyebrow => new FontAwesomeIcon { Name = "fa-face-raised-eyebrow" };
    public static FontAwesomeIcon FaceRelieved => new FontAwesomeIcon { Name = "fa-face-relieved" };
    public static FontAwesomeIcon FaceRollingEyes => new FontAwesomeIcon { Name = "fa-face-rolling-eyes" };
    public static FontAwesomeIcon FaceSadCry => new FontAwesomeIcon { Name = "fa-face-sad-cry" };
    public static FontAwesomeIcon FaceSadSweat => new FontAwesomeIcon { Name = "fa-face-sad-sweat" };
    public static FontAwesomeIcon FaceSadTear => new FontAwesomeIcon { Name = "fa-face-sad-tear" };
    public static FontAwesomeIcon FaceSaluting => new FontAwesomeIcon { Name = "fa-face-saluting" };
    public static FontAwesomeIcon FaceScream => new FontAwesomeIcon { Name = "fa-face-scream" };
    public static FontAwesomeIcon FaceShush => new FontAwesomeIcon { Name = "fa-face-shush" };
    public static FontAwesomeIcon FaceSleeping => new FontAwesomeIcon { Name = "fa-face-sleeping" };
    public static FontAwesomeIcon FaceSleepy => new FontAwesomeIcon { Name = "fa-face-sleepy" };
    /// <summary>
    /// FaceSmileBeam through FaceSmileWink precede FaceSmile. FaceSmilingHands and FaceSmirking
    /// come after it, because their stems are not "smile".
    /// </summary>
    public static FontAwesomeIcon FaceSmileBeam => new FontAwesomeIcon { Name = "fa-face-smile-beam" };
    public static FontAwesomeIcon FaceSmileHalo => new FontAwesomeIcon { Name = "fa-face-smile-halo" };
    public static FontAwesomeIcon FaceSmileHearts => new FontAwesomeIcon { Name = "fa-face-smile-hearts" };
    public static FontAwesomeIcon FaceSmileHorns => new FontAwesomeIcon { Name = "fa-face-smile-horns" };
    public static FontAwesomeIcon FaceSmilePlus => new FontAwesomeIcon { Name = "fa-face-smile-plus" };
    public static FontAwesomeIcon FaceSmileRelaxed => new FontAwesomeIcon { Name = "fa-face-smile-relaxed" };
    public static FontAwesomeIcon FaceSmileTear => new FontAwesomeIcon { Name = "fa-face-smile-tear" };
    public static FontAwesomeIcon FaceSmileTongue => new FontAwesomeIcon { Name = "fa-face-smile-tongue" };
    /// <summary>
    /// UpsideDown gives two segments, so this string has four segments after the prefix: face,
    /// smile, upside, down.
    /// </summary>
    public static FontAwesomeIcon FaceSmileUpsideDown => new FontAwesomeIcon { Name = "fa-face-smile-upside-down" };
    public static FontAwesomeIcon FaceSmileWink => new FontAwesomeIcon { Name = "fa-face-smile-wink" };
    public static FontAwesomeIcon FaceSmile => new FontAwesomeIcon { Name = "fa-face-smile" };
    public static FontAwesomeIcon FaceSmilingHands => new FontAwesomeIcon { Name = "fa-face-smiling-hands" };
    public static FontAwesomeIcon FaceSmirking => new FontAwesomeIcon { Name = "fa-face-smirking" };
    public static FontAwesomeIcon FaceSpiralEyes => new FontAwesomeIcon { Name = "fa-face-spiral-eyes" };
    public static FontAwesomeIcon FaceSunglasses => new FontAwesomeIcon { Name = "fa-face-sunglasses" };
    public static FontAwesomeIcon FaceSurprise => new FontAwesomeIcon { Name = "fa-face-surprise" };
    public static FontAwesomeIcon FaceSwear => new FontAwesomeIcon { Name = "fa-face-swear" };
    public static FontAwesomeIcon FaceThermometer => new FontAwesomeIcon { Name = "fa-face-thermometer" };
    public static FontAwesomeIcon FaceThinking => new FontAwesomeIcon { Name = "fa-face-thinking" };
    public static FontAwesomeIcon FaceTired => new FontAwesomeIcon { Name = "fa-face-tired" };
    public static FontAwesomeIcon FaceTissue => new FontAwesomeIcon { Name = "fa-face-tissue" };
    public static FontAwesomeIcon FaceTongueMoney => new FontAwesomeIcon { Name = "fa-face-tongue-money" };
    public static FontAwesomeIcon FaceTongueSweat => new FontAwesomeIcon { Name = "fa-face-tongue-sweat" };
    public static FontAwesomeIcon FaceUnamused => new FontAwesomeIcon { Name = "fa-face-unamused" };
    public static FontAwesomeIcon FaceViewfinder => new FontAwesomeIcon { Name = "fa-face-viewfinder" };
    public static FontAwesomeIcon FaceVomit => new FontAwesomeIcon { Name = "fa-face-vomit" };
    public static FontAwesomeIcon FaceWeary => new FontAwesomeIcon { Name = "fa-face-weary" };
    public static FontAwesomeIcon FaceWoozy => new FontAwesomeIcon { Name = "fa-face-woozy" };
    public static FontAwesomeIcon FaceWorried => new FontAwesomeIcon { Name = "fa-face-worried" };
    public static FontAwesomeIcon FaceZany => new FontAwesomeIcon { Name = "fa-face-zany" };
    public static FontAwesomeIcon FaceZipper => new FontAwesomeIcon { Name = "fa-face-zipper" };
    public static FontAwesomeIcon Falafel => new FontAwesomeIcon { Name = "fa-falafel" };
    /// <summary>
    /// FamilyDress and FamilyPants precede Family, matching "fa-family-dress", "fa-family-pants"
    /// and "fa-family". FanTable and Fan follow the same pattern.
    /// </summary>
    public static FontAwesomeIcon FamilyDress => new FontAwesomeIcon { Name = "fa-family-dress" };
    public static FontAwesomeIcon FamilyPants => new FontAwesomeIcon { Name = "fa-family-pants" };
    public static FontAwesomeIcon Family => new FontAwesomeIcon { Name = "fa-family" };
    public static FontAwesomeIcon FanTable => new FontAwesomeIcon { Name = "fa-fan-table" };
    public static FontAwesomeIcon Fan => new FontAwesomeIcon { Name = "fa-fan" };
    public static FontAwesomeIcon Farm => new FontAwesomeIcon { Name = "fa-farm" };
    /// <summary>
    /// FaucetDrip precedes Faucet, and FeatherPointed precedes Feather a few entries later. Both
    /// are single-qualifier variants placed ahead of their bare stem.
    /// </summary>
    public static FontAwesomeIcon FaucetDrip => new FontAwesomeIcon { Name = "fa-faucet-drip" };
    public static FontAwesomeIcon Faucet => new FontAwesomeIcon { Name = "fa-faucet" };
    public static FontAwesomeIcon Fax => new FontAwesomeIcon { Name = "fa-fax" };
    public static FontAwesomeIcon FeatherPointed => new FontAwesomeIcon { Name = "fa-feather-pointed" };
    public static FontAwesomeIcon Feather => new FontAwesomeIcon { Name = "fa-feather" };
    public static FontAwesomeIcon Fence => new FontAwesomeIcon { Name = "fa-fence" };
    public static FontAwesomeIcon FerrisWheel => new FontAwesomeIcon { Name = "fa-ferris-wheel" };
    public static FontAwesomeIcon Ferry => new FontAwesomeIcon { Name = "fa-ferry" };
    /// <summary>
    /// FieldHockeyStickBall yields four segments after the prefix, "fa-field-hockey-stick-ball".
    /// Long names follow the same one-word-per-segment pattern as short ones.
    /// </summary>
    public static FontAwesomeIcon FieldHockeyStickBall => new FontAwesomeIcon { Name = "fa-field-hockey-stick-ball" };
    /// <summary>
    /// The File group runs from FileArrowDown to the last entry in this class. Names with direction
    /// or type qualifiers, such as "fa-file-arrow-down" and "fa-file-audio", have no bare File
    /// entry in this list.
    /// </summary>
    public static FontAwesomeIcon FileArrowDown => new FontAwesomeIcon { Name = "fa-file-arrow-down" };
    public static FontAwesomeIcon FileArrowUp => new FontAwesomeIcon { Name = "fa-file-arrow-up" };
    public static FontAwesomeIcon FileAudio => new FontAwesomeIcon { Name = "fa-file-audio" };
    public static FontAwesomeIcon FileBinary => new FontAwesomeIcon { Name = "fa-file-binary" };
    public static FontAwesomeIcon FileCertificate => new FontAwesomeIcon { Name = "fa-file-certificate" };
    public static FontAwesomeIcon FileChartColumn => new FontAwesomeIcon { Name = "fa-file-chart-column" };
    public static FontAwesomeIcon FileChartPie => new FontAwesomeIcon { Name = "fa-file-chart-pie" };
    public static FontAwesomeIcon FileCheck => new FontAwesomeIcon { Name = "fa-file-check" };
    /// <summary>
    /// Each FileCircle variant shares the "fa-file-circle-" stem and differs only in its last
    /// segment, from "check" to "xmark".
    /// </summary>
    public static FontAwesomeIcon FileCircleCheck => new FontAwesomeIcon { Name = "fa-file-circle-check" };
    public static FontAwesomeIcon FileCircleExclamation => new FontAwesomeIcon { Name = "fa-file-circle-exclamation" };
    public static FontAwesomeIcon FileCircleInfo => new FontAwesomeIcon { Name = "fa-file-circle-info" };
    public static FontAwesomeIcon FileCircleMinus => new FontAwesomeIcon { Name = "fa-file-circle-minus" };
    public static FontAwesomeIcon FileCirclePlus => new FontAwesomeIcon { Name = "fa-file-circle-plus" };
    public static FontAwesomeIcon FileCircleQuestion => new FontAwesomeIcon { Name = "fa-file-circle-question" };
    /// <summary>
    /// As in FaceEyesXmarks, Xmark is kept as one segment, giving "fa-file-circle-xmark".
    /// </summary>
    public static FontAwesomeIcon FileCircleXmark => new FontAwesomeIcon { Name = "fa-file-circle-xmark" };
    public static FontAwesomeIcon FileCode => new FontAwesomeIcon { Name = "fa-file-code" };
    public static FontAwesomeIcon FileContract => new FontAwesomeIcon { Name = "fa-file-contract" };
    /// <summary>
    /// FileCsv closes the list with "fa-file-csv". The capitalized Csv becomes the lowercase
    /// segment "csv".
    /// </summary>
    public static FontAwesomeIcon FileCsv => new FontAwesomeIcon { Name = "fa-file-csv" };
}
