/*
 * Provides a catalogue of ready-made FontAwesomeIcon values for the Havit Blazor icon model, one
 * static read-only property per glyph. Each property builds a new FontAwesomeIcon and sets its
 * Name to a Font Awesome icon name ("fa-" followed by the glyph name in lower-case words joined by
 * hyphens). Callers read a property such as FontAwesomeIcon.Lock instead of writing the string
 * themselves. No state is shared between reads, because every getter returns a newly constructed
 * object.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
    /// <summary>
    /// Every entry is an expression-bodied getter (=&gt;), not a field initialiser, so each read
    /// allocates a new instance. Changing another property on a returned icon therefore never
    /// affects the next read, and ReferenceEquals(FontAwesomeIcon.Images, FontAwesomeIcon.Images)
    /// is false.
    /// </summary>
    public static FontAwesomeIcon Images => new FontAwesomeIcon { Name = "fa-images" };
    /// <summary>
    /// Names come from the property name: split the PascalCase words, lower-case them, join them
    /// with hyphens and prefix "fa-". For example, InboxFull becomes "inbox" + "full", which gives
    /// "fa-inbox-full". Within a family, the hyphenated variants come before the bare base name, as
    /// InboxFull, InboxIn and InboxOut come before Inbox.
    /// </summary>
    public static FontAwesomeIcon InboxFull => new FontAwesomeIcon { Name = "fa-inbox-full" };
    public static FontAwesomeIcon InboxIn => new FontAwesomeIcon { Name = "fa-inbox-in" };
    public static FontAwesomeIcon InboxOut => new FontAwesomeIcon { Name = "fa-inbox-out" };
    public static FontAwesomeIcon Inbox => new FontAwesomeIcon { Name = "fa-inbox" };
    public static FontAwesomeIcon Inboxes => new FontAwesomeIcon { Name = "fa-inboxes" };
    public static FontAwesomeIcon Indent => new FontAwesomeIcon { Name = "fa-indent" };
    /// <summary>
    /// The Name value is an ordinary string literal, so the compiler does not check it against any
    /// icon set. A misspelled name such as "fa-indian-rupee-sin" would still build, so the property
    /// name and its string must be kept in step by hand.
    /// </summary>
    public static FontAwesomeIcon IndianRupeeSign => new FontAwesomeIcon { Name = "fa-indian-rupee-sign" };
    public static FontAwesomeIcon IndustryWindows => new FontAwesomeIcon { Name = "fa-industry-windows" };
    public static FontAwesomeIcon Industry => new FontAwesomeIcon { Name = "fa-industry" };
    public static FontAwesomeIcon Infinity => new FontAwesomeIcon { Name = "fa-infinity" };
    public static FontAwesomeIcon Info => new FontAwesomeIcon { Name = "fa-info" };
    public static FontAwesomeIcon Inhaler => new FontAwesomeIcon { Name = "fa-inhaler" };
    /// <summary>
    /// A multi-word property becomes one hyphenated segment per word. InputNumeric, InputPipe and
    /// InputText all share the "fa-input-" stem and differ only in the last segment.
    /// </summary>
    public static FontAwesomeIcon InputNumeric => new FontAwesomeIcon { Name = "fa-input-numeric" };
    public static FontAwesomeIcon InputPipe => new FontAwesomeIcon { Name = "fa-input-pipe" };
    public static FontAwesomeIcon InputText => new FontAwesomeIcon { Name = "fa-input-text" };
    public static FontAwesomeIcon Integral => new FontAwesomeIcon { Name = "fa-integral" };
    public static FontAwesomeIcon Interrobang => new FontAwesomeIcon { Name = "fa-interrobang" };
    public static FontAwesomeIcon Intersection => new FontAwesomeIcon { Name = "fa-intersection" };
    public static FontAwesomeIcon IslandTropical => new FontAwesomeIcon { Name = "fa-island-tropical" };
    public static FontAwesomeIcon Italic => new FontAwesomeIcon { Name = "fa-italic" };
    public static FontAwesomeIcon J => new FontAwesomeIcon { Name = "fa-j" };
    /// <summary>
    /// A single-letter word still gets its own segment. JackOLantern splits into Jack, O and
    /// Lantern, which gives "fa-jack-o-lantern", not "fa-jacko-lantern".
    /// </summary>
    public static FontAwesomeIcon JackOLantern => new FontAwesomeIcon { Name = "fa-jack-o-lantern" };
    public static FontAwesomeIcon JarWheat => new FontAwesomeIcon { Name = "fa-jar-wheat" };
    public static FontAwesomeIcon Jar => new FontAwesomeIcon { Name = "fa-jar" };
    public static FontAwesomeIcon Jedi => new FontAwesomeIcon { Name = "fa-jedi" };
    public static FontAwesomeIcon JetFighterUp => new FontAwesomeIcon { Name = "fa-jet-fighter-up" };
    public static FontAwesomeIcon JetFighter => new FontAwesomeIcon { Name = "fa-jet-fighter" };
    public static FontAwesomeIcon Joint => new FontAwesomeIcon { Name = "fa-joint" };
    public static FontAwesomeIcon Joystick => new FontAwesomeIcon { Name = "fa-joystick" };
    public static FontAwesomeIcon JugBottle => new FontAwesomeIcon { Name = "fa-jug-bottle" };
    public static FontAwesomeIcon JugDetergent => new FontAwesomeIcon { Name = "fa-jug-detergent" };
    public static FontAwesomeIcon Jug => new FontAwesomeIcon { Name = "fa-jug" };
    public static FontAwesomeIcon K => new FontAwesomeIcon { Name = "fa-k" };
    public static FontAwesomeIcon Kaaba => new FontAwesomeIcon { Name = "fa-kaaba" };
    public static FontAwesomeIcon Kazoo => new FontAwesomeIcon { Name = "fa-kazoo" };
    public static FontAwesomeIcon Kerning => new FontAwesomeIcon { Name = "fa-kerning" };
    /// <summary>
    /// Longer variants are listed before shorter ones that share their stem. KeySkeletonLeftRight
    /// comes before KeySkeleton, which comes before Key, and Key comes before the separate Keyboard
    /// family.
    /// </summary>
    public static FontAwesomeIcon KeySkeletonLeftRight => new FontAwesomeIcon { Name = "fa-key-skeleton-left-right" };
    public static FontAwesomeIcon KeySkeleton => new FontAwesomeIcon { Name = "fa-key-skeleton" };
    public static FontAwesomeIcon Key => new FontAwesomeIcon { Name = "fa-key" };
    public static FontAwesomeIcon KeyboardBrightnessLow => new FontAwesomeIcon { Name = "fa-keyboard-brightness-low" };
    public static FontAwesomeIcon KeyboardBrightness => new FontAwesomeIcon { Name = "fa-keyboard-brightness" };
    public static FontAwesomeIcon KeyboardDown => new FontAwesomeIcon { Name = "fa-keyboard-down" };
    public static FontAwesomeIcon KeyboardLeft => new FontAwesomeIcon { Name = "fa-keyboard-left" };
    public static FontAwesomeIcon Keyboard => new FontAwesomeIcon { Name = "fa-keyboard" };
    public static FontAwesomeIcon Keynote => new FontAwesomeIcon { Name = "fa-keynote" };
    public static FontAwesomeIcon Khanda => new FontAwesomeIcon { Name = "fa-khanda" };
    public static FontAwesomeIcon Kidneys => new FontAwesomeIcon { Name = "fa-kidneys" };
    public static FontAwesomeIcon KipSign => new FontAwesomeIcon { Name = "fa-kip-sign" };
    public static FontAwesomeIcon KitMedical => new FontAwesomeIcon { Name = "fa-kit-medical" };
    public static FontAwesomeIcon KitchenSet => new FontAwesomeIcon { Name = "fa-kitchen-set" };
    public static FontAwesomeIcon Kite => new FontAwesomeIcon { Name = "fa-kite" };
    public static FontAwesomeIcon KiwiBird => new FontAwesomeIcon { Name = "fa-kiwi-bird" };
    public static FontAwesomeIcon KiwiFruit => new FontAwesomeIcon { Name = "fa-kiwi-fruit" };
    public static FontAwesomeIcon KnifeKitchen => new FontAwesomeIcon { Name = "fa-knife-kitchen" };
    public static FontAwesomeIcon Knife => new FontAwesomeIcon { Name = "fa-knife" };
    public static FontAwesomeIcon L => new FontAwesomeIcon { Name = "fa-l" };
    /// <summary>
    /// A new icon belongs in its family according to the same ordering. LacrosseStickBall, the
    /// longer variant, is placed before its base LacrosseStick.
    /// </summary>
    public static FontAwesomeIcon LacrosseStickBall => new FontAwesomeIcon { Name = "fa-lacrosse-stick-ball" };
    public static FontAwesomeIcon LacrosseStick => new FontAwesomeIcon { Name = "fa-lacrosse-stick" };
    public static FontAwesomeIcon Lambda => new FontAwesomeIcon { Name = "fa-lambda" };
    public static FontAwesomeIcon LampDesk => new FontAwesomeIcon { Name = "fa-lamp-desk" };
    public static FontAwesomeIcon LampFloor => new FontAwesomeIcon { Name = "fa-lamp-floor" };
    public static FontAwesomeIcon LampStreet => new FontAwesomeIcon { Name = "fa-lamp-street" };
    public static FontAwesomeIcon Lamp => new FontAwesomeIcon { Name = "fa-lamp" };
    public static FontAwesomeIcon LandMineOn => new FontAwesomeIcon { Name = "fa-land-mine-on" };
    public static FontAwesomeIcon LandmarkDome => new FontAwesomeIcon { Name = "fa-landmark-dome" };
    public static FontAwesomeIcon LandmarkFlag => new FontAwesomeIcon { Name = "fa-landmark-flag" };
    public static FontAwesomeIcon Landmark => new FontAwesomeIcon { Name = "fa-landmark" };
    public static FontAwesomeIcon Language => new FontAwesomeIcon { Name = "fa-language" };
    public static FontAwesomeIcon LaptopArrowDown => new FontAwesomeIcon { Name = "fa-laptop-arrow-down" };
    public static FontAwesomeIcon LaptopBinary => new FontAwesomeIcon { Name = "fa-laptop-binary" };
    public static FontAwesomeIcon LaptopCode => new FontAwesomeIcon { Name = "fa-laptop-code" };
    public static FontAwesomeIcon LaptopFile => new FontAwesomeIcon { Name = "fa-laptop-file" };
    public static FontAwesomeIcon LaptopMedical => new FontAwesomeIcon { Name = "fa-laptop-medical" };
    public static FontAwesomeIcon LaptopMobile => new FontAwesomeIcon { Name = "fa-laptop-mobile" };
    public static FontAwesomeIcon LaptopSlash => new FontAwesomeIcon { Name = "fa-laptop-slash" };
    public static FontAwesomeIcon Laptop => new FontAwesomeIcon { Name = "fa-laptop" };
    public static FontAwesomeIcon LariSign => new FontAwesomeIcon { Name = "fa-lari-sign" };
    public static FontAwesomeIcon LassoSparkles => new FontAwesomeIcon { Name = "fa-lasso-sparkles" };
    public static FontAwesomeIcon Lasso => new FontAwesomeIcon { Name = "fa-lasso" };
    public static FontAwesomeIcon LayerGroup => new FontAwesomeIcon { Name = "fa-layer-group" };
    public static FontAwesomeIcon LayerMinus => new FontAwesomeIcon { Name = "fa-layer-minus" };
    public static FontAwesomeIcon LayerPlus => new FontAwesomeIcon { Name = "fa-layer-plus" };
    public static FontAwesomeIcon LeafHeart => new FontAwesomeIcon { Name = "fa-leaf-heart" };
    public static FontAwesomeIcon LeafMaple => new FontAwesomeIcon { Name = "fa-leaf-maple" };
    public static FontAwesomeIcon LeafOak => new FontAwesomeIcon { Name = "fa-leaf-oak" };
    public static FontAwesomeIcon Leaf => new FontAwesomeIcon { Name = "fa-leaf" };
    public static FontAwesomeIcon LeafyGreen => new FontAwesomeIcon { Name = "fa-leafy-green" };
    public static FontAwesomeIcon LeftFromLine => new FontAwesomeIcon { Name = "fa-left-from-line" };
    /// <summary>
    /// Direction words each become a separate segment. LeftLongToLine gives "fa-left-long-to-line",
    /// and the base Left only follows after all "fa-left-" variants.
    /// </summary>
    public static FontAwesomeIcon LeftLongToLine => new FontAwesomeIcon { Name = "fa-left-long-to-line" };
    public static FontAwesomeIcon LeftLong => new FontAwesomeIcon { Name = "fa-left-long" };
    public static FontAwesomeIcon LeftRight => new FontAwesomeIcon { Name = "fa-left-right" };
    public static FontAwesomeIcon LeftToLine => new FontAwesomeIcon { Name = "fa-left-to-line" };
    public static FontAwesomeIcon Left => new FontAwesomeIcon { Name = "fa-left" };
    public static FontAwesomeIcon Lemon => new FontAwesomeIcon { Name = "fa-lemon" };
    public static FontAwesomeIcon LessThanEqual => new FontAwesomeIcon { Name = "fa-less-than-equal" };
    public static FontAwesomeIcon LessThan => new FontAwesomeIcon { Name = "fa-less-than" };
    public static FontAwesomeIcon LifeRing => new FontAwesomeIcon { Name = "fa-life-ring" };
    public static FontAwesomeIcon LightCeiling => new FontAwesomeIcon { Name = "fa-light-ceiling" };
    public static FontAwesomeIcon LightEmergencyOn => new FontAwesomeIcon { Name = "fa-light-emergency-on" };
    public static FontAwesomeIcon LightEmergency => new FontAwesomeIcon { Name = "fa-light-emergency" };
    public static FontAwesomeIcon LightSwitchOff => new FontAwesomeIcon { Name = "fa-light-switch-off" };
    public static FontAwesomeIcon LightSwitchOn => new FontAwesomeIcon { Name = "fa-light-switch-on" };
    public static FontAwesomeIcon LightSwitch => new FontAwesomeIcon { Name = "fa-light-switch" };
    /// <summary>
    /// Acronym-like words are treated as normal words and lower-cased. LightbulbCflOn gives
    /// "fa-lightbulb-cfl-on", and the property name keeps only the first letter of Cfl in upper
    /// case.
    /// </summary>
    public static FontAwesomeIcon LightbulbCflOn => new FontAwesomeIcon { Name = "fa-lightbulb-cfl-on" };
    public static FontAwesomeIcon LightbulbCfl => new FontAwesomeIcon { Name = "fa-lightbulb-cfl" };
    public static FontAwesomeIcon LightbulbDollar => new FontAwesomeIcon { Name = "fa-lightbulb-dollar" };
    public static FontAwesomeIcon LightbulbExclamationOn => new FontAwesomeIcon { Name = "fa-lightbulb-exclamation-on" };
    public static FontAwesomeIcon LightbulbExclamation => new FontAwesomeIcon { Name = "fa-lightbulb-exclamation" };
    public static FontAwesomeIcon LightbulbGear => new FontAwesomeIcon { Name = "fa-lightbulb-gear" };
    public static FontAwesomeIcon LightbulbOn => new FontAwesomeIcon { Name = "fa-lightbulb-on" };
    public static FontAwesomeIcon LightbulbSlash => new FontAwesomeIcon { Name = "fa-lightbulb-slash" };
    public static FontAwesomeIcon Lightbulb => new FontAwesomeIcon { Name = "fa-lightbulb" };
    public static FontAwesomeIcon Lighthouse => new FontAwesomeIcon { Name = "fa-lighthouse" };
    public static FontAwesomeIcon LightsHoliday => new FontAwesomeIcon { Name = "fa-lights-holiday" };
    public static FontAwesomeIcon LineColumns => new FontAwesomeIcon { Name = "fa-line-columns" };
    public static FontAwesomeIcon LineHeight => new FontAwesomeIcon { Name = "fa-line-height" };
    public static FontAwesomeIcon LinesLeaning => new FontAwesomeIcon { Name = "fa-lines-leaning" };
    public static FontAwesomeIcon LinkHorizontalSlash => new FontAwesomeIcon { Name = "fa-link-horizontal-slash" };
    public static FontAwesomeIcon LinkHorizontal => new FontAwesomeIcon { Name = "fa-link-horizontal" };
    public static FontAwesomeIcon LinkSimpleSlash => new FontAwesomeIcon { Name = "fa-link-simple-slash" };
    public static FontAwesomeIcon LinkSimple => new FontAwesomeIcon { Name = "fa-link-simple" };
    public static FontAwesomeIcon LinkSlash => new FontAwesomeIcon { Name = "fa-link-slash" };
    public static FontAwesomeIcon Link => new FontAwesomeIcon { Name = "fa-link" };
    public static FontAwesomeIcon Lips => new FontAwesomeIcon { Name = "fa-lips" };
    public static FontAwesomeIcon LiraSign => new FontAwesomeIcon { Name = "fa-lira-sign" };
    public static FontAwesomeIcon ListCheck => new FontAwesomeIcon { Name = "fa-list-check" };
    public static FontAwesomeIcon ListDropdown => new FontAwesomeIcon { Name = "fa-list-dropdown" };
    public static FontAwesomeIcon ListMusic => new FontAwesomeIcon { Name = "fa-list-music" };
    /// <summary>
    /// Two-letter words such as Ol and Ul follow the same rule: ListOl gives "fa-list-ol" and
    /// ListUl gives "fa-list-ul". The base List comes after all "fa-list-" variants and before
    /// LitecoinSign.
    /// </summary>
    public static FontAwesomeIcon ListOl => new FontAwesomeIcon { Name = "fa-list-ol" };
    public static FontAwesomeIcon ListRadio => new FontAwesomeIcon { Name = "fa-list-radio" };
    public static FontAwesomeIcon ListTimeline => new FontAwesomeIcon { Name = "fa-list-timeline" };
    public static FontAwesomeIcon ListTree => new FontAwesomeIcon { Name = "fa-list-tree" };
    public static FontAwesomeIcon ListUl => new FontAwesomeIcon { Name = "fa-list-ul" };
    public static FontAwesomeIcon List => new FontAwesomeIcon { Name = "fa-list" };
    public static FontAwesomeIcon LitecoinSign => new FontAwesomeIcon { Name = "fa-litecoin-sign" };
    public static FontAwesomeIcon Loader => new FontAwesomeIcon { Name = "fa-loader" };
    public static FontAwesomeIcon Lobster => new FontAwesomeIcon { Name = "fa-lobster" };
    public static FontAwesomeIcon LocationArrow => new FontAwesomeIcon { Name = "fa-location-arrow" };
    public static FontAwesomeIcon LocationCheck => new FontAwesomeIcon { Name = "fa-location-check" };
    public static FontAwesomeIcon LocationCrosshairsSlash => new FontAwesomeIcon { Name = "fa-location-crosshairs-slash" };
    public static FontAwesomeIcon LocationCrosshairs => new FontAwesomeIcon { Name = "fa-location-crosshairs" };
    public static FontAwesomeIcon LocationDotSlash => new FontAwesomeIcon { Name = "fa-location-dot-slash" };
    public static FontAwesomeIcon LocationDot => new FontAwesomeIcon { Name = "fa-location-dot" };
    public static FontAwesomeIcon LocationExclamation => new FontAwesomeIcon { Name = "fa-location-exclamation" };
    public static FontAwesomeIcon LocationMinus => new FontAwesomeIcon { Name = "fa-location-minus" };
    public static FontAwesomeIcon LocationPen => new FontAwesomeIcon { Name = "fa-location-pen" };
    public static FontAwesomeIcon LocationPinLock => new FontAwesomeIcon { Name = "fa-location-pin-lock" };
    public static FontAwesomeIcon LocationPinSlash => new FontAwesomeIcon { Name = "fa-location-pin-slash" };
    public static FontAwesomeIcon LocationPin => new FontAwesomeIcon { Name = "fa-location-pin" };
    public static FontAwesomeIcon LocationPlus => new FontAwesomeIcon { Name = "fa-location-plus" };
    public static FontAwesomeIcon LocationQuestion => new FontAwesomeIcon { Name = "fa-location-question" };
    public static FontAwesomeIcon LocationSmile => new FontAwesomeIcon { Name = "fa-location-smile" };
    public static FontAwesomeIcon LocationXmark => new FontAwesomeIcon { Name = "fa-location-xmark" };
    /// <summary>
    /// The Lock family shows how the ordering works: LockA through LockOpen come first, then the
    /// base Lock. Locust follows because its stem differs and is not a variant of Lock.
    /// </summary>
    public static FontAwesomeIcon LockA => new FontAwesomeIcon { Name = "fa-lock-a" };
    public static FontAwesomeIcon LockHashtag => new FontAwesomeIcon { Name = "fa-lock-hashtag" };
    public static FontAwesomeIcon LockKeyholeOpen => new FontAwesomeIcon { Name = "fa-lock-keyhole-open" };
    public static FontAwesomeIcon LockKeyhole => new FontAwesomeIcon { Name = "fa-lock-keyhole" };
    public static FontAwesomeIcon LockOpen => new FontAwesomeIcon { Name = "fa-lock-open" };
    public static FontAwesomeIcon Lock => new FontAwesomeIcon { Name = "fa-lock" };
    public static FontAwesomeIcon Locust => new FontAwesomeIcon { Name = "fa-locust" };
    public static FontAwesomeIcon Lollipop => new FontAwesomeIcon { Name = "fa-lollipop" };
    public static FontAwesomeIcon Loveseat => new FontAwesomeIcon { Name = "fa-loveseat" };
    public static FontAwesomeIcon LuchadorMask => new FontAwesomeIcon { Name = "fa-luchador-mask" };
    public static FontAwesomeIcon LungsVirus => new FontAwesomeIcon { Name = "fa-lungs-virus" };
    public static FontAwesomeIcon Lungs => new FontAwesomeIcon { Name = "fa-lungs" };
    public static FontAwesomeIcon M => new FontAwesomeIcon { Name = "fa-m" };
    public static FontAwesomeIcon Mace => new FontAwesomeIcon { Name = "fa-mace" };
    public static FontAwesomeIcon Magnet => new FontAwesomeIcon { Name = "fa-magnet" };
    /// <summary>
    /// Long compound names keep every word as its own segment. MagnifyingGlassArrowRight becomes
    /// "fa-magnifying-glass-arrow-right", so a property's string can be predicted entirely from its
    /// name.
    /// </summary>
    public static FontAwesomeIcon MagnifyingGlassArrowRight => new FontAwesomeIcon { Name = "fa-magnifying-glass-arrow-right" };
    public static FontAwesomeIcon MagnifyingGlassChart => new FontAwesomeIcon { Name = "fa-magnifying-glass-chart" };
    public static FontAwesomeIcon MagnifyingGlassDollar => new FontAwesomeIcon { Name = "fa-magnifying-glass-dollar" };
    public static FontAwesomeIcon MagnifyingGlassLocation => new FontAwesomeIcon { Name = "fa-magnifying-glass-location" };
    public static FontAwesomeIcon MagnifyingGlassMinus => new FontAwesomeIcon { Name = "fa-magnifying-glass-minus" };
    public static FontAwesomeIcon MagnifyingGlassPlus => new FontAwesomeIcon { Name = "fa-magnifying-glass-plus" };
    public static FontAwesomeIcon MagnifyingGlass => new FontAwesomeIcon { Name = "fa-magnifying-glass" };
    public static FontAwesomeIcon MailboxFlagUp => new FontAwesomeIcon { Name = "fa-mailbox-flag-up" };
    public static FontAwesomeIcon Mailbox => new FontAwesomeIcon { Name = "fa-mailbox" };
    public static FontAwesomeIcon ManatSign => new FontAwesomeIcon { Name = "fa-manat-sign" };
    public static FontAwesomeIcon Mandolin => new FontAwesomeIcon { Name = "fa-mandolin" };
    public static FontAwesomeIcon Mango => new FontAwesomeIcon { Name = "fa-mango" };
    public static FontAwesomeIcon Manhole => new FontAwesomeIcon { Name = "fa-manhole" };
    public static FontAwesomeIcon MapLocationDot => new FontAwesomeIcon { Name = "fa-map-location-dot" };
    public static FontAwesomeIcon MapLocation => new FontAwesomeIcon { Name = "fa-map-location" };
    public static FontAwesomeIcon MapPin => new FontAwesomeIcon { Name = "fa-map-pin" };
    public static FontAwesomeIcon Map => new FontAwesomeIcon { Name = "fa-map" };
    public static FontAwesomeIcon Marker => new FontAwesomeIcon { Name = "fa-marker" };
    /// <summary>
    /// Connecting words such as And are kept as segments too. MarsAndVenusBurst gives
    /// "fa-mars-and-venus-burst", and the plain Mars entry comes after all its variants.
    /// </summary>
    public static FontAwesomeIcon MarsAndVenusBurst => new FontAwesomeIcon { Name = "fa-mars-and-venus-burst" };
    public static FontAwesomeIcon MarsAndVenus => new FontAwesomeIcon { Name = "fa-mars-and-venus" };
    public static FontAwesomeIcon MarsDouble => new FontAwesomeIcon { Name = "fa-mars-double" };
    public static FontAwesomeIcon MarsStrokeRight => new FontAwesomeIcon { Name = "fa-mars-stroke-right" };
    public static FontAwesomeIcon MarsStrokeUp => new FontAwesomeIcon { Name = "fa-mars-stroke-up" };
    public static FontAwesomeIcon MarsStroke => new FontAwesomeIcon { Name = "fa-mars-stroke" };
    public static FontAwesomeIcon Mars => new FontAwesomeIcon { Name = "fa-mars" };
    public static FontAwesomeIcon MartiniGlassCitrus => new FontAwesomeIcon { Name = "fa-martini-glass-citrus" };
    public static FontAwesomeIcon MartiniGlassEmpty => new FontAwesomeIcon { Name = "fa-martini-glass-empty" };
    public static FontAwesomeIcon MartiniGlass => new FontAwesomeIcon { Name = "fa-martini-glass" };
    public static FontAwesomeIcon MaskFace => new FontAwesomeIcon { Name = "fa-mask-face" };
    public static FontAwesomeIcon MaskSnorkel => new FontAwesomeIcon { Name = "fa-mask-snorkel" };
    public static FontAwesomeIcon MaskVentilator => new FontAwesomeIcon { Name = "fa-mask-ventilator" };
    public static FontAwesomeIcon Mask => new FontAwesomeIcon { Name = "fa-mask" };
    public static FontAwesomeIcon MasksTheater => new FontAwesomeIcon { Name = "fa-masks-theater" };
    public static FontAwesomeIcon MattressPillow => new FontAwesomeIcon { Name = "fa-mattress-pillow" };
    public static FontAwesomeIcon Maximize => new FontAwesomeIcon { Name = "fa-maximize" };
    public static FontAwesomeIcon Meat => new FontAwesomeIcon { Name = "fa-meat" };
    public static FontAwesomeIcon Medal => new FontAwesomeIcon { Name = "fa-medal" };
    public static FontAwesomeIcon Megaphone => new FontAwesomeIcon { Name = "fa-megaphone" };
    public static FontAwesomeIcon MelonSlice => new FontAwesomeIcon { Name = "fa-melon-slice" };
    public static FontAwesomeIcon Melon => new FontAwesomeIcon { Name = "fa-melon" };
    /// <summary>
    /// MemoCircleCheck, MemoCircleInfo and MemoPad come before the base Memo. Memory follows as a
    /// separate stem, so a new "fa-memo-" variant belongs above Memo.
    /// </summary>
    public static FontAwesomeIcon MemoCircleCheck => new FontAwesomeIcon { Name = "fa-memo-circle-check" };
    public static FontAwesomeIcon MemoCircleInfo => new FontAwesomeIcon { Name = "fa-memo-circle-info" };
    public static FontAwesomeIcon MemoPad => new FontAwesomeIcon { Name = "fa-memo-pad" };
    public static FontAwesomeIcon Memo => new FontAwesomeIcon { Name = "fa-memo" };
    public static FontAwesomeIcon Memory => new FontAwesomeIcon { Name = "fa-memory" };
    public static FontAwesomeIcon Menorah => new FontAwesomeIcon { Name = "fa-menorah" };
    public static FontAwesomeIcon Mercury => new FontAwesomeIcon { Name = "fa-mercury" };
    /// <summary>
    /// Merge is the last entry in this alphabetical run. Any further icon added here must keep the
    /// same pattern of a new object with a hand-matched Name string.
    /// </summary>
    public static FontAwesomeIcon Merge => new FontAwesomeIcon { Name = "fa-merge" };
}
