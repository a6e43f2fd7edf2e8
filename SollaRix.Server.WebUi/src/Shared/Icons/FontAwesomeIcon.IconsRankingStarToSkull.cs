/*
 * Supplies ready-made icon values for the Havit Blazor icon components through static properties
 * on the partial FontAwesomeIcon class, which derives from the library's IconBase. Each property
 * getter builds a new FontAwesomeIcon and sets its Name to a fixed string, so nothing is cached
 * and reads can come in any order. Each Name literal reads as "fa-" followed by the property name
 * in lower case, with a hyphen at each word boundary; for example, RankingStar gives
 * "fa-ranking-star". A caller picks an icon by property name and can pass the result wherever an
 * IconBase is expected.
 */
using Havit.Blazor.Components.Web;
using System.Linq;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
    /// <summary>
    /// This is a computed property, not a stored icon. There is no backing field, so two reads give
    /// two separate objects, and ReferenceEquals(RankingStar, RankingStar) is false.
    /// </summary>
    public static FontAwesomeIcon RankingStar
    {
        // The getter body runs on every read and nothing is memoized. A caller that needs one
        // shared instance must keep the returned reference itself.
        get
        {
            // The object initializer runs the parameterless constructor first and then assigns
            // Name. The $ prefix has no interpolation holes, so the value is exactly
            // "fa-ranking-star": two words joined by a hyphen after the prefix.
            return new FontAwesomeIcon { Name = $"fa-ranking-star" };
        }
    }
    public static FontAwesomeIcon Raygun
    {
        get
        {
            // Raygun is a single word, so the literal has just one segment after the prefix:
            // "fa-raygun".
            return new FontAwesomeIcon { Name = $"fa-raygun" };
        }
    }
    public static FontAwesomeIcon Receipt
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-receipt" };
        }
    }
    public static FontAwesomeIcon RecordVinyl
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-record-vinyl" };
        }
    }
    /// <summary>
    /// This starts the Rectangle family: thirteen variants from RectangleAd to RectangleXmark,
    /// listed alphabetically by suffix, followed by the bare Rectangle.
    /// </summary>
    public static FontAwesomeIcon RectangleAd
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-ad" };
        }
    }
    public static FontAwesomeIcon RectangleBarcode
    {
        get
        {
            // Barcode is one word in the property name, so the literal keeps "barcode" as one
            // segment rather than splitting it into bar and code.
            return new FontAwesomeIcon { Name = $"fa-rectangle-barcode" };
        }
    }
    public static FontAwesomeIcon RectangleCode
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-code" };
        }
    }
    public static FontAwesomeIcon RectangleHistoryCirclePlus
    {
        get
        {
            // This is the longest name in its family. Rectangle, History, Circle and Plus become
            // four segments after "fa", giving five hyphen-separated parts in all.
            return new FontAwesomeIcon { Name = $"fa-rectangle-history-circle-plus" };
        }
    }
    public static FontAwesomeIcon RectangleHistoryCircleUser
    {
        get
        {
            // This shares the "rectangle-history-circle-" stem with the previous property; the two
            // literals differ only in the final segment, "plus" versus "user".
            return new FontAwesomeIcon { Name = $"fa-rectangle-history-circle-user" };
        }
    }
    /// <summary>
    /// The base History variant comes after its CirclePlus and CircleUser extensions, in line with
    /// the family order where a shorter name follows the longer names that extend it.
    /// </summary>
    public static FontAwesomeIcon RectangleHistory
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-history" };
        }
    }
    public static FontAwesomeIcon RectangleList
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-list" };
        }
    }
    public static FontAwesomeIcon RectanglePro
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-pro" };
        }
    }
    public static FontAwesomeIcon RectangleTerminal
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-terminal" };
        }
    }
    public static FontAwesomeIcon RectangleVerticalHistory
    {
        get
        {
            // Three PascalCase words, Rectangle, Vertical and History, become three segments:
            // "rectangle-vertical-history".
            return new FontAwesomeIcon { Name = $"fa-rectangle-vertical-history" };
        }
    }
    /// <summary>
    /// RectangleVertical follows RectangleVerticalHistory, again placing the shorter base after its
    /// extension.
    /// </summary>
    public static FontAwesomeIcon RectangleVertical
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-vertical" };
        }
    }
    public static FontAwesomeIcon RectangleWide
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-wide" };
        }
    }
    public static FontAwesomeIcon RectangleXmark
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle-xmark" };
        }
    }
    /// <summary>
    /// The bare family name sits after RectangleXmark but before RectanglesMixed. A search for
    /// Rectangle entries by position needs to look both above and below it.
    /// </summary>
    public static FontAwesomeIcon Rectangle
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rectangle" };
        }
    }
    public static FontAwesomeIcon RectanglesMixed
    {
        get
        {
            // RectanglesMixed uses the plural stem "rectangles", so its literal begins
            // "fa-rectangles-" and it is not one of the Rectangle variants.
            return new FontAwesomeIcon { Name = $"fa-rectangles-mixed" };
        }
    }
    public static FontAwesomeIcon Recycle
    {
        get
        {
            // Recycle is a single word with no variants here. Every read still allocates a new
            // instance.
            return new FontAwesomeIcon { Name = $"fa-recycle" };
        }
    }
    public static FontAwesomeIcon Reel
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-reel" };
        }
    }
    public static FontAwesomeIcon Refrigerator
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-refrigerator" };
        }
    }
    public static FontAwesomeIcon Registered
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-registered" };
        }
    }
    /// <summary>
    /// The digit is its own segment: Repeat1 becomes "fa-repeat-1", with a hyphen before the 1 even
    /// though the property name has no separator there.
    /// </summary>
    public static FontAwesomeIcon Repeat1
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-repeat-1" };
        }
    }
    public static FontAwesomeIcon Repeat
    {
        get
        {
            // The bare Repeat comes after Repeat1, keeping the variant-then-base order.
            return new FontAwesomeIcon { Name = $"fa-repeat" };
        }
    }
    public static FontAwesomeIcon ReplyAll
    {
        get
        {
            // ReplyAll and ReplyClock come before the bare Reply, which follows at the end of this
            // small family.
            return new FontAwesomeIcon { Name = $"fa-reply-all" };
        }
    }
    public static FontAwesomeIcon ReplyClock
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-reply-clock" };
        }
    }
    public static FontAwesomeIcon Reply
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-reply" };
        }
    }
    public static FontAwesomeIcon Republican
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-republican" };
        }
    }
    /// <summary>
    /// RestroomSimple comes before Restroom, following the same variant-first order.
    /// </summary>
    public static FontAwesomeIcon RestroomSimple
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-restroom-simple" };
        }
    }
    public static FontAwesomeIcon Restroom
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-restroom" };
        }
    }
    public static FontAwesomeIcon Retweet
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-retweet" };
        }
    }
    public static FontAwesomeIcon Rhombus
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rhombus" };
        }
    }
    public static FontAwesomeIcon Ribbon
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ribbon" };
        }
    }
    /// <summary>
    /// This opens the Right family. RightFromBracket and RightToBracket differ only in the middle
    /// word, so their literals differ only in "from" versus "to".
    /// </summary>
    public static FontAwesomeIcon RightFromBracket
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-from-bracket" };
        }
    }
    public static FontAwesomeIcon RightFromLine
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-from-line" };
        }
    }
    public static FontAwesomeIcon RightLeftLarge
    {
        get
        {
            // RightLeftLarge comes before RightLeft; the Large variant adds one trailing segment,
            // "-large".
            return new FontAwesomeIcon { Name = $"fa-right-left-large" };
        }
    }
    public static FontAwesomeIcon RightLeft
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-left" };
        }
    }
    public static FontAwesomeIcon RightLongToLine
    {
        get
        {
            // Four words give four segments: "right-long-to-line". It comes before RightLong, its
            // shorter base.
            return new FontAwesomeIcon { Name = $"fa-right-long-to-line" };
        }
    }
    public static FontAwesomeIcon RightLong
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-long" };
        }
    }
    public static FontAwesomeIcon RightToBracket
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-to-bracket" };
        }
    }
    public static FontAwesomeIcon RightToLine
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-right-to-line" };
        }
    }
    public static FontAwesomeIcon Right
    {
        get
        {
            // The bare Right closes its family after RightToLine, giving the single segment
            // "fa-right".
            return new FontAwesomeIcon { Name = $"fa-right" };
        }
    }
    public static FontAwesomeIcon RingDiamond
    {
        get
        {
            // RingDiamond and Ring form the singular Ring family; RingsWedding follows them.
            return new FontAwesomeIcon { Name = $"fa-ring-diamond" };
        }
    }
    public static FontAwesomeIcon Ring
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ring" };
        }
    }
    public static FontAwesomeIcon RingsWedding
    {
        get
        {
            // RingsWedding uses the plural stem "rings", so it sorts after the bare Ring rather
            // than among the Ring variants.
            return new FontAwesomeIcon { Name = $"fa-rings-wedding" };
        }
    }
    public static FontAwesomeIcon RoadBarrier
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-barrier" };
        }
    }
    public static FontAwesomeIcon RoadBridge
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-bridge" };
        }
    }
    /// <summary>
    /// The Road family uses the CircleCheck, CircleExclamation and CircleXmark trio that the School
    /// family repeats below. Each suffix becomes the same two segments, such as "circle-check".
    /// </summary>
    public static FontAwesomeIcon RoadCircleCheck
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-circle-check" };
        }
    }
    public static FontAwesomeIcon RoadCircleExclamation
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-circle-exclamation" };
        }
    }
    public static FontAwesomeIcon RoadCircleXmark
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-circle-xmark" };
        }
    }
    public static FontAwesomeIcon RoadLock
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road-lock" };
        }
    }
    public static FontAwesomeIcon RoadSpikes
    {
        get
        {
            // RoadSpikes is the last Road variant; the bare Road follows it.
            return new FontAwesomeIcon { Name = $"fa-road-spikes" };
        }
    }
    public static FontAwesomeIcon Road
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-road" };
        }
    }
    public static FontAwesomeIcon RobotAstromech
    {
        get
        {
            // RobotAstromech comes before Robot, one more instance of the extension-before-base
            // order.
            return new FontAwesomeIcon { Name = $"fa-robot-astromech" };
        }
    }
    public static FontAwesomeIcon Robot
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-robot" };
        }
    }
    public static FontAwesomeIcon RocketLaunch
    {
        get
        {
            // RocketLaunch becomes "rocket-launch", and the bare Rocket comes next.
            return new FontAwesomeIcon { Name = $"fa-rocket-launch" };
        }
    }
    public static FontAwesomeIcon Rocket
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rocket" };
        }
    }
    public static FontAwesomeIcon RollerCoaster
    {
        get
        {
            // RollerCoaster is two words, so the literal becomes "roller-coaster", not
            // "rollercoaster".
            return new FontAwesomeIcon { Name = $"fa-roller-coaster" };
        }
    }
    public static FontAwesomeIcon RotateExclamation
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rotate-exclamation" };
        }
    }
    public static FontAwesomeIcon RotateLeft
    {
        get
        {
            // RotateLeft and RotateRight differ only in their last segment. Both come before the
            // bare Rotate.
            return new FontAwesomeIcon { Name = $"fa-rotate-left" };
        }
    }
    public static FontAwesomeIcon RotateRight
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rotate-right" };
        }
    }
    public static FontAwesomeIcon Rotate
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rotate" };
        }
    }
    public static FontAwesomeIcon RouteHighway
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-route-highway" };
        }
    }
    public static FontAwesomeIcon RouteInterstate
    {
        get
        {
            // RouteHighway and RouteInterstate come before the bare Route.
            return new FontAwesomeIcon { Name = $"fa-route-interstate" };
        }
    }
    public static FontAwesomeIcon Route
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-route" };
        }
    }
    /// <summary>
    /// Router is one word rather than Route plus a suffix, so its literal "fa-router" has no hyphen
    /// before the r, and it sits after Route.
    /// </summary>
    public static FontAwesomeIcon Router
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-router" };
        }
    }
    public static FontAwesomeIcon Rss
    {
        get
        {
            // The literal "fa-rss" keeps the acronym as one lower-case segment, matching the
            // single capital in the property spelling Rss.
            return new FontAwesomeIcon { Name = $"fa-rss" };
        }
    }
    public static FontAwesomeIcon RubleSign
    {
        get
        {
            // RubleSign, RupeeSign and RupiahSign share the trailing "-sign" segment, so each
            // literal ends in "-sign".
            return new FontAwesomeIcon { Name = $"fa-ruble-sign" };
        }
    }
    public static FontAwesomeIcon Rug
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rug" };
        }
    }
    /// <summary>
    /// RugbyBall comes after Rug because Rugby is a different word, not a Rug variant. Here the
    /// shorter name comes first.
    /// </summary>
    public static FontAwesomeIcon RugbyBall
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rugby-ball" };
        }
    }
    /// <summary>
    /// The Ruler family has four variants (Combined, Horizontal, Triangle, Vertical), and the bare
    /// Ruler comes after RulerVertical.
    /// </summary>
    public static FontAwesomeIcon RulerCombined
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ruler-combined" };
        }
    }
    public static FontAwesomeIcon RulerHorizontal
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ruler-horizontal" };
        }
    }
    public static FontAwesomeIcon RulerTriangle
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ruler-triangle" };
        }
    }
    public static FontAwesomeIcon RulerVertical
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ruler-vertical" };
        }
    }
    public static FontAwesomeIcon Ruler
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ruler" };
        }
    }
    public static FontAwesomeIcon RupeeSign
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rupee-sign" };
        }
    }
    public static FontAwesomeIcon RupiahSign
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rupiah-sign" };
        }
    }
    /// <summary>
    /// The two-letter property Rv gives "fa-rv". Its lower-case v keeps it one segment, unlike
    /// RightLeft, where the second capital starts a new segment.
    /// </summary>
    public static FontAwesomeIcon Rv
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-rv" };
        }
    }
    /// <summary>
    /// This single-letter property returns a new instance with Name "fa-s". At four characters, it
    /// is the shortest literal in this class body.
    /// </summary>
    public static FontAwesomeIcon S
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-s" };
        }
    }
    public static FontAwesomeIcon SackDollar
    {
        get
        {
            // SackDollar and SackXmark come before the bare Sack.
            return new FontAwesomeIcon { Name = $"fa-sack-dollar" };
        }
    }
    public static FontAwesomeIcon SackXmark
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sack-xmark" };
        }
    }
    public static FontAwesomeIcon Sack
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sack" };
        }
    }
    public static FontAwesomeIcon Sailboat
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sailboat" };
        }
    }
    public static FontAwesomeIcon Salad
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-salad" };
        }
    }
    public static FontAwesomeIcon SaltShaker
    {
        get
        {
            // SaltShaker becomes "salt-shaker", two segments after the prefix.
            return new FontAwesomeIcon { Name = $"fa-salt-shaker" };
        }
    }
    public static FontAwesomeIcon Sandwich
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sandwich" };
        }
    }
    public static FontAwesomeIcon SatelliteDish
    {
        get
        {
            // SatelliteDish comes before the bare Satellite, in line with the usual family order.
            return new FontAwesomeIcon { Name = $"fa-satellite-dish" };
        }
    }
    public static FontAwesomeIcon Satellite
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-satellite" };
        }
    }
    public static FontAwesomeIcon Sausage
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sausage" };
        }
    }
    public static FontAwesomeIcon SaxophoneFire
    {
        get
        {
            // SaxophoneFire comes before Saxophone; the two literals differ only by the "-fire"
            // suffix.
            return new FontAwesomeIcon { Name = $"fa-saxophone-fire" };
        }
    }
    public static FontAwesomeIcon Saxophone
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-saxophone" };
        }
    }
    public static FontAwesomeIcon ScaleBalanced
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scale-balanced" };
        }
    }
    public static FontAwesomeIcon ScaleUnbalancedFlip
    {
        get
        {
            // Three words give "scale-unbalanced-flip". It comes before ScaleUnbalanced,
            // consistent with the variant-before-base order.
            return new FontAwesomeIcon { Name = $"fa-scale-unbalanced-flip" };
        }
    }
    public static FontAwesomeIcon ScaleUnbalanced
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scale-unbalanced" };
        }
    }
    public static FontAwesomeIcon ScalpelLineDashed
    {
        get
        {
            // ScalpelLineDashed becomes three segments, "scalpel-line-dashed", and comes before
            // the bare Scalpel.
            return new FontAwesomeIcon { Name = $"fa-scalpel-line-dashed" };
        }
    }
    public static FontAwesomeIcon Scalpel
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scalpel" };
        }
    }
    public static FontAwesomeIcon ScannerGun
    {
        get
        {
            // ScannerGun, ScannerImage, ScannerKeyboard and ScannerTouchscreen each build their
            // own instance with a "fa-scanner-" literal.
            return new FontAwesomeIcon { Name = $"fa-scanner-gun" };
        }
    }
    public static FontAwesomeIcon ScannerImage
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scanner-image" };
        }
    }
    public static FontAwesomeIcon ScannerKeyboard
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scanner-keyboard" };
        }
    }
    public static FontAwesomeIcon ScannerTouchscreen
    {
        get
        {
            // Touchscreen is written with a single capital, so the literal keeps "touchscreen" as
            // one segment.
            return new FontAwesomeIcon { Name = $"fa-scanner-touchscreen" };
        }
    }
    public static FontAwesomeIcon Scarecrow
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scarecrow" };
        }
    }
    public static FontAwesomeIcon Scarf
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scarf" };
        }
    }
    public static FontAwesomeIcon SchoolCircleCheck
    {
        get
        {
            // The School circle trio mirrors the Road trio: check, exclamation and xmark, each
            // after "school-circle-".
            return new FontAwesomeIcon { Name = $"fa-school-circle-check" };
        }
    }
    public static FontAwesomeIcon SchoolCircleExclamation
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-school-circle-exclamation" };
        }
    }
    public static FontAwesomeIcon SchoolCircleXmark
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-school-circle-xmark" };
        }
    }
    public static FontAwesomeIcon SchoolFlag
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-school-flag" };
        }
    }
    public static FontAwesomeIcon SchoolLock
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-school-lock" };
        }
    }
    public static FontAwesomeIcon School
    {
        get
        {
            // The bare School comes after SchoolCircleXmark, SchoolFlag and SchoolLock.
            return new FontAwesomeIcon { Name = $"fa-school" };
        }
    }
    public static FontAwesomeIcon Scissors
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scissors" };
        }
    }
    public static FontAwesomeIcon ScreenUsers
    {
        get
        {
            // ScreenUsers comes before Screencast. In ordinal comparison, the hyphen (0x2D) in
            // "screen-users" sorts before the c (0x63) in "screencast", which matches the order
            // here.
            return new FontAwesomeIcon { Name = $"fa-screen-users" };
        }
    }
    public static FontAwesomeIcon Screencast
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-screencast" };
        }
    }
    public static FontAwesomeIcon ScrewdriverWrench
    {
        get
        {
            // ScrewdriverWrench comes before Screwdriver; the literal adds the single segment
            // "-wrench".
            return new FontAwesomeIcon { Name = $"fa-screwdriver-wrench" };
        }
    }
    public static FontAwesomeIcon Screwdriver
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-screwdriver" };
        }
    }
    public static FontAwesomeIcon Scribble
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scribble" };
        }
    }
    public static FontAwesomeIcon ScrollOld
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scroll-old" };
        }
    }
    /// <summary>
    /// ScrollOld and ScrollTorah come before the bare Scroll.
    /// </summary>
    public static FontAwesomeIcon ScrollTorah
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scroll-torah" };
        }
    }
    public static FontAwesomeIcon Scroll
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scroll" };
        }
    }
    public static FontAwesomeIcon Scrubber
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scrubber" };
        }
    }
    public static FontAwesomeIcon Scythe
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-scythe" };
        }
    }
    public static FontAwesomeIcon SdCard
    {
        get
        {
            // SdCard precedes its plural SdCards. The two literals differ only by the trailing s,
            // and each read still creates its own object.
            return new FontAwesomeIcon { Name = $"fa-sd-card" };
        }
    }
    public static FontAwesomeIcon SdCards
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sd-cards" };
        }
    }
    public static FontAwesomeIcon SealExclamation
    {
        get
        {
            // SealExclamation and SealQuestion come before the bare Seal.
            return new FontAwesomeIcon { Name = $"fa-seal-exclamation" };
        }
    }
    public static FontAwesomeIcon SealQuestion
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-seal-question" };
        }
    }
    public static FontAwesomeIcon Seal
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-seal" };
        }
    }
    public static FontAwesomeIcon SeatAirline
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-seat-airline" };
        }
    }
    public static FontAwesomeIcon Section
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-section" };
        }
    }
    public static FontAwesomeIcon Seedling
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-seedling" };
        }
    }
    /// <summary>
    /// Semicolon is one word here, so the literal is "fa-semicolon" with no hyphen inside.
    /// </summary>
    public static FontAwesomeIcon Semicolon
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-semicolon" };
        }
    }
    public static FontAwesomeIcon SendBack
    {
        get
        {
            // "fa-send-back" is a prefix of "fa-send-backward", so a StartsWith test on Name with
            // the shorter literal would also match SendBackward.
            return new FontAwesomeIcon { Name = $"fa-send-back" };
        }
    }
    public static FontAwesomeIcon SendBackward
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-send-backward" };
        }
    }
    public static FontAwesomeIcon SensorCloud
    {
        get
        {
            // The Sensor family lists Cloud, Fire, On and TriangleExclamation before the bare
            // Sensor.
            return new FontAwesomeIcon { Name = $"fa-sensor-cloud" };
        }
    }
    public static FontAwesomeIcon SensorFire
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sensor-fire" };
        }
    }
    public static FontAwesomeIcon SensorOn
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sensor-on" };
        }
    }
    public static FontAwesomeIcon SensorTriangleExclamation
    {
        get
        {
            // TriangleExclamation adds two segments, so this literal has four words after the
            // prefix: "sensor-triangle-exclamation".
            return new FontAwesomeIcon { Name = $"fa-sensor-triangle-exclamation" };
        }
    }
    public static FontAwesomeIcon Sensor
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sensor" };
        }
    }
    public static FontAwesomeIcon Server
    {
        get
        {
            // Server has no variants next to it. Like every property here, it builds a fresh
            // object on each read.
            return new FontAwesomeIcon { Name = $"fa-server" };
        }
    }
    public static FontAwesomeIcon Shapes
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shapes" };
        }
    }
    public static FontAwesomeIcon ShareAll
    {
        get
        {
            // ShareAll, ShareFromSquare and ShareNodes come before the bare Share.
            return new FontAwesomeIcon { Name = $"fa-share-all" };
        }
    }
    public static FontAwesomeIcon ShareFromSquare
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-share-from-square" };
        }
    }
    public static FontAwesomeIcon ShareNodes
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-share-nodes" };
        }
    }
    public static FontAwesomeIcon Share
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-share" };
        }
    }
    public static FontAwesomeIcon Sheep
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sheep" };
        }
    }
    public static FontAwesomeIcon SheetPlastic
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sheet-plastic" };
        }
    }
    public static FontAwesomeIcon ShekelSign
    {
        get
        {
            // ShekelSign ends in "-sign", like the other currency properties above.
            return new FontAwesomeIcon { Name = $"fa-shekel-sign" };
        }
    }
    public static FontAwesomeIcon ShelvesEmpty
    {
        get
        {
            // ShelvesEmpty comes before Shelves; the literal adds "-empty".
            return new FontAwesomeIcon { Name = $"fa-shelves-empty" };
        }
    }
    public static FontAwesomeIcon Shelves
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shelves" };
        }
    }
    public static FontAwesomeIcon ShieldCat
    {
        get
        {
            // The Shield family is the largest in this class body: fourteen variants from
            // ShieldCat to ShieldXmark, then the bare Shield.
            return new FontAwesomeIcon { Name = $"fa-shield-cat" };
        }
    }
    public static FontAwesomeIcon ShieldCheck
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-check" };
        }
    }
    public static FontAwesomeIcon ShieldCross
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-cross" };
        }
    }
    public static FontAwesomeIcon ShieldDog
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-dog" };
        }
    }
    public static FontAwesomeIcon ShieldExclamation
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-exclamation" };
        }
    }
    public static FontAwesomeIcon ShieldHalved
    {
        get
        {
            // ShieldHalved is two words, so the literal is "shield-halved". It sits alphabetically
            // between Exclamation and Heart.
            return new FontAwesomeIcon { Name = $"fa-shield-halved" };
        }
    }
    public static FontAwesomeIcon ShieldHeart
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-heart" };
        }
    }
    public static FontAwesomeIcon ShieldKeyhole
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-keyhole" };
        }
    }
    public static FontAwesomeIcon ShieldMinus
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-minus" };
        }
    }
    public static FontAwesomeIcon ShieldPlus
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-plus" };
        }
    }
    public static FontAwesomeIcon ShieldQuartered
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-quartered" };
        }
    }
    public static FontAwesomeIcon ShieldSlash
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-slash" };
        }
    }
    public static FontAwesomeIcon ShieldVirus
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-virus" };
        }
    }
    public static FontAwesomeIcon ShieldXmark
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shield-xmark" };
        }
    }
    public static FontAwesomeIcon Shield
    {
        get
        {
            // The bare Shield closes the fourteen Shield variants above it.
            return new FontAwesomeIcon { Name = $"fa-shield" };
        }
    }
    public static FontAwesomeIcon Ship
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ship" };
        }
    }
    public static FontAwesomeIcon ShirtLongSleeve
    {
        get
        {
            // LongSleeve adds two segments, giving "shirt-long-sleeve". Three Shirt variants come
            // before the bare Shirt.
            return new FontAwesomeIcon { Name = $"fa-shirt-long-sleeve" };
        }
    }
    public static FontAwesomeIcon ShirtRunning
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shirt-running" };
        }
    }
    public static FontAwesomeIcon ShirtTankTop
    {
        get
        {
            // TankTop becomes two segments, so the literal is "shirt-tank-top".
            return new FontAwesomeIcon { Name = $"fa-shirt-tank-top" };
        }
    }
    public static FontAwesomeIcon Shirt
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shirt" };
        }
    }
    public static FontAwesomeIcon ShishKebab
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shish-kebab" };
        }
    }
    public static FontAwesomeIcon ShoePrints
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shoe-prints" };
        }
    }
    public static FontAwesomeIcon ShopLock
    {
        get
        {
            // ShopLock and ShopSlash come before the bare Shop.
            return new FontAwesomeIcon { Name = $"fa-shop-lock" };
        }
    }
    public static FontAwesomeIcon ShopSlash
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shop-slash" };
        }
    }
    public static FontAwesomeIcon Shop
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shop" };
        }
    }
    public static FontAwesomeIcon ShovelSnow
    {
        get
        {
            // ShovelSnow comes before the bare Shovel, keeping the extension-first order.
            return new FontAwesomeIcon { Name = $"fa-shovel-snow" };
        }
    }
    public static FontAwesomeIcon Shovel
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shovel" };
        }
    }
    public static FontAwesomeIcon ShowerDown
    {
        get
        {
            // ShowerDown comes before the bare Shower, keeping the extension-first order.
            return new FontAwesomeIcon { Name = $"fa-shower-down" };
        }
    }
    public static FontAwesomeIcon Shower
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shower" };
        }
    }
    public static FontAwesomeIcon Shredder
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shredder" };
        }
    }
    public static FontAwesomeIcon Shrimp
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shrimp" };
        }
    }
    public static FontAwesomeIcon Shuffle
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shuffle" };
        }
    }
    public static FontAwesomeIcon Shutters
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shutters" };
        }
    }
    public static FontAwesomeIcon ShuttleSpace
    {
        get
        {
            // ShuttleSpace comes before Shuttlecock. The hyphen in "shuttle-space" sorts before
            // the c in "shuttlecock" ordinally, as with ScreenUsers and Screencast.
            return new FontAwesomeIcon { Name = $"fa-shuttle-space" };
        }
    }
    public static FontAwesomeIcon Shuttlecock
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-shuttlecock" };
        }
    }
    public static FontAwesomeIcon Sickle
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sickle" };
        }
    }
    public static FontAwesomeIcon SidebarFlip
    {
        get
        {
            // SidebarFlip comes before the bare Sidebar.
            return new FontAwesomeIcon { Name = $"fa-sidebar-flip" };
        }
    }
    public static FontAwesomeIcon Sidebar
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sidebar" };
        }
    }
    public static FontAwesomeIcon Sigma
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sigma" };
        }
    }
    public static FontAwesomeIcon SignHanging
    {
        get
        {
            // SignHanging is listed before the Signal family because "sign-" sorts before "signal"
            // ordinally.
            return new FontAwesomeIcon { Name = $"fa-sign-hanging" };
        }
    }
    public static FontAwesomeIcon SignalBarsFair
    {
        get
        {
            // Signal has two nested sub-families: SignalBars with Fair, Good, Slash and Weak, and
            // SignalStream with Slash. In each, the bare sub-family name comes after its variants.
            return new FontAwesomeIcon { Name = $"fa-signal-bars-fair" };
        }
    }
    public static FontAwesomeIcon SignalBarsGood
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-bars-good" };
        }
    }
    public static FontAwesomeIcon SignalBarsSlash
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-bars-slash" };
        }
    }
    public static FontAwesomeIcon SignalBarsWeak
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-bars-weak" };
        }
    }
    public static FontAwesomeIcon SignalBars
    {
        get
        {
            // The bare SignalBars closes the Bars sub-family, and the plain Signal variants
            // follow.
            return new FontAwesomeIcon { Name = $"fa-signal-bars" };
        }
    }
    public static FontAwesomeIcon SignalFair
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-fair" };
        }
    }
    public static FontAwesomeIcon SignalGood
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-good" };
        }
    }
    public static FontAwesomeIcon SignalSlash
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-slash" };
        }
    }
    public static FontAwesomeIcon SignalStreamSlash
    {
        get
        {
            // SignalStreamSlash precedes SignalStream, repeating the nested order inside the
            // Signal family.
            return new FontAwesomeIcon { Name = $"fa-signal-stream-slash" };
        }
    }
    public static FontAwesomeIcon SignalStream
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-stream" };
        }
    }
    public static FontAwesomeIcon SignalStrong
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-strong" };
        }
    }
    public static FontAwesomeIcon SignalWeak
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signal-weak" };
        }
    }
    public static FontAwesomeIcon Signal
    {
        get
        {
            // The bare Signal closes its family after twelve longer Signal names.
            return new FontAwesomeIcon { Name = $"fa-signal" };
        }
    }
    public static FontAwesomeIcon SignatureLock
    {
        get
        {
            // SignatureLock and SignatureSlash come before the bare Signature.
            return new FontAwesomeIcon { Name = $"fa-signature-lock" };
        }
    }
    public static FontAwesomeIcon SignatureSlash
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signature-slash" };
        }
    }
    public static FontAwesomeIcon Signature
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-signature" };
        }
    }
    public static FontAwesomeIcon SignsPost
    {
        get
        {
            // SignsPost uses the plural stem "signs", so it sorts after the Signature names rather
            // than among the Sign names.
            return new FontAwesomeIcon { Name = $"fa-signs-post" };
        }
    }
    public static FontAwesomeIcon SimCard
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sim-card" };
        }
    }
    public static FontAwesomeIcon SimCards
    {
        get
        {
            // SimCards is the plural of SimCard, and the two literals differ only by the final s.
            return new FontAwesomeIcon { Name = $"fa-sim-cards" };
        }
    }
    public static FontAwesomeIcon Sink
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-sink" };
        }
    }
    public static FontAwesomeIcon SirenOn
    {
        get
        {
            // SirenOn comes before the bare Siren; the literal adds the segment "-on".
            return new FontAwesomeIcon { Name = $"fa-siren-on" };
        }
    }
    public static FontAwesomeIcon Siren
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-siren" };
        }
    }
    public static FontAwesomeIcon Sitemap
    {
        get
        {
            // Sitemap is one word, so the literal is "fa-sitemap", not "fa-site-map".
            return new FontAwesomeIcon { Name = $"fa-sitemap" };
        }
    }
    public static FontAwesomeIcon SkeletonRibs
    {
        get
        {
            // SkeletonRibs comes before the bare Skeleton.
            return new FontAwesomeIcon { Name = $"fa-skeleton-ribs" };
        }
    }
    public static FontAwesomeIcon Skeleton
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-skeleton" };
        }
    }
    public static FontAwesomeIcon SkiBootSki
    {
        get
        {
            // The word ski appears twice: SkiBootSki gives "fa-ski-boot-ski", with ski as both the
            // first and last segment. It comes before SkiBoot.
            return new FontAwesomeIcon { Name = $"fa-ski-boot-ski" };
        }
    }
    public static FontAwesomeIcon SkiBoot
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-ski-boot" };
        }
    }
    public static FontAwesomeIcon SkullCow
    {
        get
        {
            return new FontAwesomeIcon { Name = $"fa-skull-cow" };
        }
    }
    public static FontAwesomeIcon SkullCrossbones
    {
        get
        {
            // SkullCrossbones keeps crossbones as one segment, matching its single capital in the
            // property name.
            return new FontAwesomeIcon { Name = $"fa-skull-crossbones" };
        }
    }
    public static FontAwesomeIcon Skull
    {
        get
        {
            // This is the last property. The bare Skull follows SkullCow and SkullCrossbones and,
            // like every getter here, builds a new instance on each read.
            return new FontAwesomeIcon { Name = $"fa-skull" };
        }
    }
}
