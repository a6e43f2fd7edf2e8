/*
 * Supplies named Font Awesome icons for Blazor markup, each as a static property that builds a new
 * FontAwesomeIcon, which derives from Havit's IconBase and carries the icon's CSS class string in
 * Name. No field or cache holds state, so nothing is shared between reads and no call order
 * matters. A caller reads a property such as FontAwesomeIcon.Upload and passes the result anywhere
 * an IconBase is accepted. Each property name is the PascalCase form of its class without the
 * "fa-" prefix, so either can be derived from the other.
 */
using System.Linq;

using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon
	: IconBase
{
	/// <summary>
	/// The expression body with new() runs on every read, so reading TurnDownLeft twice gives two
	/// distinct objects: comparing them by reference is false, and changing Name on one leaves
	/// later reads unaffected. Target-typed new takes FontAwesomeIcon from the property's declared
	/// type.
	/// </summary>
	public static FontAwesomeIcon TurnDownLeft => new() { Name = "fa-turn-down-left" };

	/// <summary>
	/// Name comes from the property name by splitting before each capital, lowercasing the parts
	/// and joining them with hyphens after "fa-". For example, TurnDownRight splits into turn, down
	/// and right, giving "fa-turn-down-right". A new entry should follow the same mapping so that
	/// the name and the class stay in step.
	/// </summary>
	public static FontAwesomeIcon TurnDownRight => new() { Name = "fa-turn-down-right" };

	/// <summary>
	/// A bare name sits after its longer variants, as TurnDown follows TurnDownLeft and
	/// TurnDownRight. The same layout recurs further down for User, Users, Virus and Wand, so a new
	/// variant goes just above its base entry.
	/// </summary>
	public static FontAwesomeIcon TurnDown => new() { Name = "fa-turn-down" };

	public static FontAwesomeIcon TurnUp => new() { Name = "fa-turn-up" };

	/// <summary>
	/// Turntable has one capital, so its class is the single segment "fa-turntable". A hyphen
	/// appears in Name only where the property name has a new capital letter.
	/// </summary>
	public static FontAwesomeIcon Turntable => new() { Name = "fa-turntable" };

	public static FontAwesomeIcon Turtle => new() { Name = "fa-turtle" };

	public static FontAwesomeIcon TvMusic => new() { Name = "fa-tv-music" };

	public static FontAwesomeIcon TvRetro => new() { Name = "fa-tv-retro" };

	public static FontAwesomeIcon Tv => new() { Name = "fa-tv" };

	public static FontAwesomeIcon Typewriter => new() { Name = "fa-typewriter" };

	/// <summary>
	/// A one-letter property maps the same way. U produces Name "fa-u", the rule applied to a
	/// single capital with nothing to split.
	/// </summary>
	public static FontAwesomeIcon U => new() { Name = "fa-u" };

	public static FontAwesomeIcon UfoBeam => new() { Name = "fa-ufo-beam" };

	public static FontAwesomeIcon Ufo => new() { Name = "fa-ufo" };

	public static FontAwesomeIcon UmbrellaBeach => new() { Name = "fa-umbrella-beach" };

	public static FontAwesomeIcon UmbrellaSimple => new() { Name = "fa-umbrella-simple" };

	public static FontAwesomeIcon Umbrella => new() { Name = "fa-umbrella" };

	public static FontAwesomeIcon Underline => new() { Name = "fa-underline" };

	public static FontAwesomeIcon Unicorn => new() { Name = "fa-unicorn" };

	/// <summary>
	/// Three capitals give three segments. UniformMartialArts becomes uniform, martial and arts, so
	/// Name is "fa-uniform-martial-arts".
	/// </summary>
	public static FontAwesomeIcon UniformMartialArts => new() { Name = "fa-uniform-martial-arts" };

	public static FontAwesomeIcon Union => new() { Name = "fa-union" };

	public static FontAwesomeIcon UniversalAccess => new() { Name = "fa-universal-access" };

	/// <summary>
	/// The object initializer sets only Name. Every other member of the new icon keeps the default
	/// its type gives it, so two icons built here differ only in this string.
	/// </summary>
	public static FontAwesomeIcon UnlockKeyhole => new() { Name = "fa-unlock-keyhole" };

	public static FontAwesomeIcon Unlock => new() { Name = "fa-unlock" };

	public static FontAwesomeIcon UpDownLeftRight => new() { Name = "fa-up-down-left-right" };

	public static FontAwesomeIcon UpDown => new() { Name = "fa-up-down" };

	public static FontAwesomeIcon UpFromBracket => new() { Name = "fa-up-from-bracket" };

	public static FontAwesomeIcon UpFromDottedLine => new() { Name = "fa-up-from-dotted-line" };

	public static FontAwesomeIcon UpFromLine => new() { Name = "fa-up-from-line" };

	public static FontAwesomeIcon UpLeft => new() { Name = "fa-up-left" };

	public static FontAwesomeIcon UpLong => new() { Name = "fa-up-long" };

	/// <summary>
	/// This is the longest mapping in the list. Seven capitals split into up, right, and, down,
	/// left, from and center, which gives "fa-up-right-and-down-left-from-center", with the joining
	/// word kept as its own segment.
	/// </summary>
	public static FontAwesomeIcon UpRightAndDownLeftFromCenter => new() { Name = "fa-up-right-and-down-left-from-center" };

	public static FontAwesomeIcon UpRightFromSquare => new() { Name = "fa-up-right-from-square" };

	public static FontAwesomeIcon UpRight => new() { Name = "fa-up-right" };

	/// <summary>
	/// UpToDottedLine and UpFromDottedLine differ by one word. Name is a plain string that nothing
	/// in this class checks against a list of classes, so a misspelled value still compiles.
	/// </summary>
	public static FontAwesomeIcon UpToDottedLine => new() { Name = "fa-up-to-dotted-line" };

	public static FontAwesomeIcon UpToLine => new() { Name = "fa-up-to-line" };

	public static FontAwesomeIcon Up => new() { Name = "fa-up" };

	public static FontAwesomeIcon Upload => new() { Name = "fa-upload" };

	/// <summary>
	/// Usb is written as one capitalised word, so it yields the single segment usb and Name becomes
	/// "fa-usb-drive".
	/// </summary>
	public static FontAwesomeIcon UsbDrive => new() { Name = "fa-usb-drive" };

	public static FontAwesomeIcon UserAlien => new() { Name = "fa-user-alien" };

	public static FontAwesomeIcon UserAstronaut => new() { Name = "fa-user-astronaut" };

	public static FontAwesomeIcon UserBountyHunter => new() { Name = "fa-user-bounty-hunter" };

	public static FontAwesomeIcon UserCheck => new() { Name = "fa-user-check" };

	public static FontAwesomeIcon UserChef => new() { Name = "fa-user-chef" };

	public static FontAwesomeIcon UserClock => new() { Name = "fa-user-clock" };

	public static FontAwesomeIcon UserCowboy => new() { Name = "fa-user-cowboy" };

	public static FontAwesomeIcon UserCrown => new() { Name = "fa-user-crown" };

	/// <summary>
	/// The variant-before-base layout holds at each level: UserDoctorHairLong precedes
	/// UserDoctorHair, and both, along with UserDoctorMessage, precede UserDoctor.
	/// </summary>
	public static FontAwesomeIcon UserDoctorHairLong => new() { Name = "fa-user-doctor-hair-long" };

	public static FontAwesomeIcon UserDoctorHair => new() { Name = "fa-user-doctor-hair" };

	public static FontAwesomeIcon UserDoctorMessage => new() { Name = "fa-user-doctor-message" };

	public static FontAwesomeIcon UserDoctor => new() { Name = "fa-user-doctor" };

	public static FontAwesomeIcon UserGear => new() { Name = "fa-user-gear" };

	public static FontAwesomeIcon UserGraduate => new() { Name = "fa-user-graduate" };

	public static FontAwesomeIcon UserGroupCrown => new() { Name = "fa-user-group-crown" };

	public static FontAwesomeIcon UserGroupSimple => new() { Name = "fa-user-group-simple" };

	public static FontAwesomeIcon UserGroup => new() { Name = "fa-user-group" };

	public static FontAwesomeIcon UserHairBuns => new() { Name = "fa-user-hair-buns" };

	public static FontAwesomeIcon UserHairLong => new() { Name = "fa-user-hair-long" };

	public static FontAwesomeIcon UserHairMullet => new() { Name = "fa-user-hair-mullet" };

	public static FontAwesomeIcon UserHair => new() { Name = "fa-user-hair" };

	public static FontAwesomeIcon UserHeadset => new() { Name = "fa-user-headset" };

	public static FontAwesomeIcon UserHelmetSafety => new() { Name = "fa-user-helmet-safety" };

	public static FontAwesomeIcon UserInjured => new() { Name = "fa-user-injured" };

	public static FontAwesomeIcon UserLargeSlash => new() { Name = "fa-user-large-slash" };

	public static FontAwesomeIcon UserLarge => new() { Name = "fa-user-large" };

	public static FontAwesomeIcon UserLock => new() { Name = "fa-user-lock" };

	public static FontAwesomeIcon UserMagnifyingGlass => new() { Name = "fa-user-magnifying-glass" };

	public static FontAwesomeIcon UserMinus => new() { Name = "fa-user-minus" };

	public static FontAwesomeIcon UserMusic => new() { Name = "fa-user-music" };

	public static FontAwesomeIcon UserNinja => new() { Name = "fa-user-ninja" };

	public static FontAwesomeIcon UserNurseHairLong => new() { Name = "fa-user-nurse-hair-long" };

	public static FontAwesomeIcon UserNurseHair => new() { Name = "fa-user-nurse-hair" };

	public static FontAwesomeIcon UserNurse => new() { Name = "fa-user-nurse" };

	public static FontAwesomeIcon UserPen => new() { Name = "fa-user-pen" };

	public static FontAwesomeIcon UserPilotTie => new() { Name = "fa-user-pilot-tie" };

	public static FontAwesomeIcon UserPilot => new() { Name = "fa-user-pilot" };

	public static FontAwesomeIcon UserPlus => new() { Name = "fa-user-plus" };

	public static FontAwesomeIcon UserPoliceTie => new() { Name = "fa-user-police-tie" };

	public static FontAwesomeIcon UserPolice => new() { Name = "fa-user-police" };

	/// <summary>
	/// Xmarks carries only one capital, so it stays the single segment xmarks, giving
	/// "fa-user-robot-xmarks". Compare UserXmark below, which maps to "fa-user-xmark".
	/// </summary>
	public static FontAwesomeIcon UserRobotXmarks => new() { Name = "fa-user-robot-xmarks" };

	public static FontAwesomeIcon UserRobot => new() { Name = "fa-user-robot" };

	public static FontAwesomeIcon UserSecret => new() { Name = "fa-user-secret" };

	public static FontAwesomeIcon UserShakespeare => new() { Name = "fa-user-shakespeare" };

	public static FontAwesomeIcon UserShield => new() { Name = "fa-user-shield" };

	public static FontAwesomeIcon UserSlash => new() { Name = "fa-user-slash" };

	public static FontAwesomeIcon UserTag => new() { Name = "fa-user-tag" };

	public static FontAwesomeIcon UserTieHairLong => new() { Name = "fa-user-tie-hair-long" };

	public static FontAwesomeIcon UserTieHair => new() { Name = "fa-user-tie-hair" };

	public static FontAwesomeIcon UserTie => new() { Name = "fa-user-tie" };

	public static FontAwesomeIcon UserUnlock => new() { Name = "fa-user-unlock" };

	public static FontAwesomeIcon UserVisor => new() { Name = "fa-user-visor" };

	/// <summary>
	/// Vneck is one capitalised word, so it maps to vneck with no inner hyphen. UserVneckHairLong
	/// therefore becomes "fa-user-vneck-hair-long".
	/// </summary>
	public static FontAwesomeIcon UserVneckHairLong => new() { Name = "fa-user-vneck-hair-long" };

	public static FontAwesomeIcon UserVneckHair => new() { Name = "fa-user-vneck-hair" };

	public static FontAwesomeIcon UserVneck => new() { Name = "fa-user-vneck" };

	public static FontAwesomeIcon UserXmark => new() { Name = "fa-user-xmark" };

	/// <summary>
	/// The plain "fa-user" stands after every User-prefixed variant and before UsersBetweenLines,
	/// because the Users entries form their own group ending in Users.
	/// </summary>
	public static FontAwesomeIcon User => new() { Name = "fa-user" };

	public static FontAwesomeIcon UsersBetweenLines => new() { Name = "fa-users-between-lines" };

	public static FontAwesomeIcon UsersGear => new() { Name = "fa-users-gear" };

	public static FontAwesomeIcon UsersLine => new() { Name = "fa-users-line" };

	public static FontAwesomeIcon UsersMedical => new() { Name = "fa-users-medical" };

	public static FontAwesomeIcon UsersRays => new() { Name = "fa-users-rays" };

	public static FontAwesomeIcon UsersRectangle => new() { Name = "fa-users-rectangle" };

	public static FontAwesomeIcon UsersSlash => new() { Name = "fa-users-slash" };

	public static FontAwesomeIcon UsersViewfinder => new() { Name = "fa-users-viewfinder" };

	public static FontAwesomeIcon Users => new() { Name = "fa-users" };

	/// <summary>
	/// A Slash suffix produces a separate property with its own class string, not a modifier
	/// applied to the base icon. UtensilsSlash and Utensils are therefore two unrelated values,
	/// like VideoSlash, VirusSlash, VolumeSlash and WifiSlash further down.
	/// </summary>
	public static FontAwesomeIcon UtensilsSlash => new() { Name = "fa-utensils-slash" };

	public static FontAwesomeIcon Utensils => new() { Name = "fa-utensils" };

	public static FontAwesomeIcon UtilityPoleDouble => new() { Name = "fa-utility-pole-double" };

	public static FontAwesomeIcon UtilityPole => new() { Name = "fa-utility-pole" };

	/// <summary>
	/// Like U, V maps a lone capital to "fa-v". Here too each read creates a new instance.
	/// </summary>
	public static FontAwesomeIcon V => new() { Name = "fa-v" };

	public static FontAwesomeIcon VacuumRobot => new() { Name = "fa-vacuum-robot" };

	public static FontAwesomeIcon Vacuum => new() { Name = "fa-vacuum" };

	public static FontAwesomeIcon ValueAbsolute => new() { Name = "fa-value-absolute" };

	public static FontAwesomeIcon VanShuttle => new() { Name = "fa-van-shuttle" };

	public static FontAwesomeIcon Vault => new() { Name = "fa-vault" };

	public static FontAwesomeIcon VectorCircle => new() { Name = "fa-vector-circle" };

	public static FontAwesomeIcon VectorPolygon => new() { Name = "fa-vector-polygon" };

	public static FontAwesomeIcon VectorSquare => new() { Name = "fa-vector-square" };

	public static FontAwesomeIcon VentDamper => new() { Name = "fa-vent-damper" };

	public static FontAwesomeIcon VenusDouble => new() { Name = "fa-venus-double" };

	public static FontAwesomeIcon VenusMars => new() { Name = "fa-venus-mars" };

	public static FontAwesomeIcon Venus => new() { Name = "fa-venus" };

	public static FontAwesomeIcon VestPatches => new() { Name = "fa-vest-patches" };

	public static FontAwesomeIcon Vest => new() { Name = "fa-vest" };

	/// <summary>
	/// Two inner capitals after Vial give "fa-vial-circle-check". Vials further down is a separate
	/// entry whose class "fa-vials" keeps the plural as one word.
	/// </summary>
	public static FontAwesomeIcon VialCircleCheck => new() { Name = "fa-vial-circle-check" };

	public static FontAwesomeIcon VialVirus => new() { Name = "fa-vial-virus" };

	public static FontAwesomeIcon Vial => new() { Name = "fa-vial" };

	public static FontAwesomeIcon Vials => new() { Name = "fa-vials" };

	/// <summary>
	/// Direction words each become a segment, so VideoArrowDownLeft maps to
	/// "fa-video-arrow-down-left" and VideoArrowUpRight to "fa-video-arrow-up-right".
	/// </summary>
	public static FontAwesomeIcon VideoArrowDownLeft => new() { Name = "fa-video-arrow-down-left" };

	public static FontAwesomeIcon VideoArrowUpRight => new() { Name = "fa-video-arrow-up-right" };

	public static FontAwesomeIcon VideoPlus => new() { Name = "fa-video-plus" };

	public static FontAwesomeIcon VideoSlash => new() { Name = "fa-video-slash" };

	public static FontAwesomeIcon Video => new() { Name = "fa-video" };

	public static FontAwesomeIcon Vihara => new() { Name = "fa-vihara" };

	public static FontAwesomeIcon Violin => new() { Name = "fa-violin" };

	public static FontAwesomeIcon VirusCovidSlash => new() { Name = "fa-virus-covid-slash" };

	public static FontAwesomeIcon VirusCovid => new() { Name = "fa-virus-covid" };

	public static FontAwesomeIcon VirusSlash => new() { Name = "fa-virus-slash" };

	public static FontAwesomeIcon Virus => new() { Name = "fa-virus" };

	/// <summary>
	/// Viruses is its own class, "fa-viruses", and is not built from Virus. It sits after Virus and
	/// its variants, just as Vials sits after Vial.
	/// </summary>
	public static FontAwesomeIcon Viruses => new() { Name = "fa-viruses" };

	public static FontAwesomeIcon Voicemail => new() { Name = "fa-voicemail" };

	public static FontAwesomeIcon Volcano => new() { Name = "fa-volcano" };

	public static FontAwesomeIcon Volleyball => new() { Name = "fa-volleyball" };

	public static FontAwesomeIcon VolumeHigh => new() { Name = "fa-volume-high" };

	public static FontAwesomeIcon VolumeLow => new() { Name = "fa-volume-low" };

	public static FontAwesomeIcon VolumeOff => new() { Name = "fa-volume-off" };

	public static FontAwesomeIcon VolumeSlash => new() { Name = "fa-volume-slash" };

	public static FontAwesomeIcon VolumeXmark => new() { Name = "fa-volume-xmark" };

	/// <summary>
	/// Volume closes its group after VolumeHigh, VolumeLow, VolumeOff, VolumeSlash and VolumeXmark.
	/// Each of these sets a distinct class and shares nothing with the others.
	/// </summary>
	public static FontAwesomeIcon Volume => new() { Name = "fa-volume" };

	public static FontAwesomeIcon VrCardboard => new() { Name = "fa-vr-cardboard" };

	/// <summary>
	/// W follows the one-letter mapping, giving "fa-w". It opens the run of W entries, which ends
	/// at WrenchSimple.
	/// </summary>
	public static FontAwesomeIcon W => new() { Name = "fa-w" };

	public static FontAwesomeIcon Waffle => new() { Name = "fa-waffle" };

	public static FontAwesomeIcon WagonCovered => new() { Name = "fa-wagon-covered" };

	public static FontAwesomeIcon Walker => new() { Name = "fa-walker" };

	public static FontAwesomeIcon WalkieTalkie => new() { Name = "fa-walkie-talkie" };

	public static FontAwesomeIcon Wallet => new() { Name = "fa-wallet" };

	public static FontAwesomeIcon WandMagicSparkles => new() { Name = "fa-wand-magic-sparkles" };

	public static FontAwesomeIcon WandMagic => new() { Name = "fa-wand-magic" };

	public static FontAwesomeIcon WandSparkles => new() { Name = "fa-wand-sparkles" };

	/// <summary>
	/// Wand comes after WandMagicSparkles, WandMagic and WandSparkles. WandMagic itself precedes
	/// WandSparkles, so variants stay in name order among themselves before the base.
	/// </summary>
	public static FontAwesomeIcon Wand => new() { Name = "fa-wand" };

	public static FontAwesomeIcon WarehouseFull => new() { Name = "fa-warehouse-full" };

	public static FontAwesomeIcon Warehouse => new() { Name = "fa-warehouse" };

	public static FontAwesomeIcon WashingMachine => new() { Name = "fa-washing-machine" };

	public static FontAwesomeIcon WatchApple => new() { Name = "fa-watch-apple" };

	public static FontAwesomeIcon WatchCalculator => new() { Name = "fa-watch-calculator" };

	public static FontAwesomeIcon WatchFitness => new() { Name = "fa-watch-fitness" };

	public static FontAwesomeIcon WatchSmart => new() { Name = "fa-watch-smart" };

	public static FontAwesomeIcon Watch => new() { Name = "fa-watch" };

	public static FontAwesomeIcon WaterArrowDown => new() { Name = "fa-water-arrow-down" };

	public static FontAwesomeIcon WaterArrowUp => new() { Name = "fa-water-arrow-up" };

	public static FontAwesomeIcon WaterLadder => new() { Name = "fa-water-ladder" };

	public static FontAwesomeIcon Water => new() { Name = "fa-water" };

	/// <summary>
	/// WatermelonSlice comes after Water because Watermelon is a single word beginning with Water.
	/// Its class is therefore "fa-watermelon-slice", not a Water variant.
	/// </summary>
	public static FontAwesomeIcon WatermelonSlice => new() { Name = "fa-watermelon-slice" };

	public static FontAwesomeIcon WavePulse => new() { Name = "fa-wave-pulse" };

	public static FontAwesomeIcon WaveSine => new() { Name = "fa-wave-sine" };

	public static FontAwesomeIcon WaveSquare => new() { Name = "fa-wave-square" };

	public static FontAwesomeIcon WaveTriangle => new() { Name = "fa-wave-triangle" };

	public static FontAwesomeIcon WaveformLines => new() { Name = "fa-waveform-lines" };

	/// <summary>
	/// Waveform is one word, so Name is "fa-waveform" rather than a hyphenated wave and form.
	/// WaveformLines likewise becomes "fa-waveform-lines".
	/// </summary>
	public static FontAwesomeIcon Waveform => new() { Name = "fa-waveform" };

	public static FontAwesomeIcon Webhook => new() { Name = "fa-webhook" };

	public static FontAwesomeIcon WeightHanging => new() { Name = "fa-weight-hanging" };

	public static FontAwesomeIcon WeightScale => new() { Name = "fa-weight-scale" };

	public static FontAwesomeIcon Whale => new() { Name = "fa-whale" };

	/// <summary>
	/// Four capitals give four segments after the prefix: wheat, awn, circle and exclamation form
	/// "fa-wheat-awn-circle-exclamation".
	/// </summary>
	public static FontAwesomeIcon WheatAwnCircleExclamation => new() { Name = "fa-wheat-awn-circle-exclamation" };

	public static FontAwesomeIcon WheatAwnSlash => new() { Name = "fa-wheat-awn-slash" };

	public static FontAwesomeIcon WheatAwn => new() { Name = "fa-wheat-awn" };

	public static FontAwesomeIcon WheatSlash => new() { Name = "fa-wheat-slash" };

	public static FontAwesomeIcon Wheat => new() { Name = "fa-wheat" };

	public static FontAwesomeIcon WheelchairMove => new() { Name = "fa-wheelchair-move" };

	public static FontAwesomeIcon Wheelchair => new() { Name = "fa-wheelchair" };

	public static FontAwesomeIcon WhiskeyGlassIce => new() { Name = "fa-whiskey-glass-ice" };

	public static FontAwesomeIcon WhiskeyGlass => new() { Name = "fa-whiskey-glass" };

	public static FontAwesomeIcon Whistle => new() { Name = "fa-whistle" };

	public static FontAwesomeIcon WifiExclamation => new() { Name = "fa-wifi-exclamation" };

	public static FontAwesomeIcon WifiFair => new() { Name = "fa-wifi-fair" };

	public static FontAwesomeIcon WifiSlash => new() { Name = "fa-wifi-slash" };

	public static FontAwesomeIcon WifiWeak => new() { Name = "fa-wifi-weak" };

	public static FontAwesomeIcon Wifi => new() { Name = "fa-wifi" };

	public static FontAwesomeIcon WindTurbine => new() { Name = "fa-wind-turbine" };

	public static FontAwesomeIcon WindWarning => new() { Name = "fa-wind-warning" };

	/// <summary>
	/// Wind closes its own group, and WindowFlip follows it because Window is a separate word. Its
	/// class is "fa-window-flip", not a Wind variant.
	/// </summary>
	public static FontAwesomeIcon Wind => new() { Name = "fa-wind" };

	public static FontAwesomeIcon WindowFlip => new() { Name = "fa-window-flip" };

	public static FontAwesomeIcon WindowFrameOpen => new() { Name = "fa-window-frame-open" };

	public static FontAwesomeIcon WindowFrame => new() { Name = "fa-window-frame" };

	public static FontAwesomeIcon WindowMaximize => new() { Name = "fa-window-maximize" };

	public static FontAwesomeIcon WindowMinimize => new() { Name = "fa-window-minimize" };

	public static FontAwesomeIcon WindowRestore => new() { Name = "fa-window-restore" };

	public static FontAwesomeIcon Window => new() { Name = "fa-window" };

	public static FontAwesomeIcon Windsock => new() { Name = "fa-windsock" };

	public static FontAwesomeIcon WineBottle => new() { Name = "fa-wine-bottle" };

	public static FontAwesomeIcon WineGlassCrack => new() { Name = "fa-wine-glass-crack" };

	public static FontAwesomeIcon WineGlassEmpty => new() { Name = "fa-wine-glass-empty" };

	/// <summary>
	/// WineGlass comes after WineGlassCrack and WineGlassEmpty, and all three follow WineBottle,
	/// which keeps variants grouped under their shared stem.
	/// </summary>
	public static FontAwesomeIcon WineGlass => new() { Name = "fa-wine-glass" };

	public static FontAwesomeIcon WonSign => new() { Name = "fa-won-sign" };

	public static FontAwesomeIcon Worm => new() { Name = "fa-worm" };

	public static FontAwesomeIcon WreathLaurel => new() { Name = "fa-wreath-laurel" };

	public static FontAwesomeIcon Wreath => new() { Name = "fa-wreath" };

	/// <summary>
	/// A Simple suffix yields its own class string, here "fa-wrench-simple", as with UmbrellaSimple
	/// and UserGroupSimple above. This last property, like every other, returns a new icon on each
	/// read.
	/// </summary>
	public static FontAwesomeIcon WrenchSimple => new() { Name = "fa-wrench-simple" };
}
