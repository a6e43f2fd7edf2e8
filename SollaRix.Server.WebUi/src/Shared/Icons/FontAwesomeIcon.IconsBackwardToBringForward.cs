/*
 * Gives C# and Razor code typed, named shortcuts for a run of icon CSS class strings, so an icon
 * is picked by property instead of by typing its string. Each static property is an
 * expression-bodied getter that builds a new FontAwesomeIcon and sets only its Name, to "fa-"
 * followed by the property name split into lowercase, hyphen-joined words. The class is partial
 * and derives from IconBase, which this using directive brings in from the Havit Blazor web
 * components. Name is the only member these properties set, so anything else keeps whatever a
 * fresh instance starts with. The properties share no field or cache and need no setup, so they
 * can be read in any order.
 */
using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : IconBase
{
	/// <summary>
	/// The getter runs the object initializer on every read, so reading Backward twice yields two
	/// separate objects. Unless the type defines its own equality, == between them compares
	/// references and is false. A change made to one instance never shows up on a later read, so
	/// code that needs one shared, mutable icon must hold its own reference rather than expect the
	/// property to return the same object.
	/// </summary>
	public static FontAwesomeIcon Backward => new FontAwesomeIcon { Name = "fa-backward" };
	public static FontAwesomeIcon Bacon => new FontAwesomeIcon { Name = "fa-bacon" };
	public static FontAwesomeIcon Bacteria => new FontAwesomeIcon { Name = "fa-bacteria" };
	public static FontAwesomeIcon Bacterium => new FontAwesomeIcon { Name = "fa-bacterium" };
	/// <summary>
	/// Where names share a stem, the hyphenated variants come before the bare stem. Here
	/// fa-badge-check through fa-badge-sheriff come first, then fa-badge, then fa-badger-honey. In
	/// effect, the end of a name sorts after a hyphen but before any letter. Placing a new entry by
	/// that rule keeps each block in the order a reader scanning for a stem expects.
	/// </summary>
	public static FontAwesomeIcon BadgeCheck => new FontAwesomeIcon { Name = "fa-badge-check" };
	public static FontAwesomeIcon BadgeDollar => new FontAwesomeIcon { Name = "fa-badge-dollar" };
	public static FontAwesomeIcon BadgePercent => new FontAwesomeIcon { Name = "fa-badge-percent" };
	public static FontAwesomeIcon BadgeSheriff => new FontAwesomeIcon { Name = "fa-badge-sheriff" };
	public static FontAwesomeIcon Badge => new FontAwesomeIcon { Name = "fa-badge" };
	public static FontAwesomeIcon BadgerHoney => new FontAwesomeIcon { Name = "fa-badger-honey" };
	public static FontAwesomeIcon Badminton => new FontAwesomeIcon { Name = "fa-badminton" };
	public static FontAwesomeIcon BagSeedling => new FontAwesomeIcon { Name = "fa-bag-seedling" };
	/// <summary>
	/// The same order puts fa-bag-seedling and fa-bag-shopping before fa-bagel, and fa-bagel before
	/// fa-bags-shopping. After the shared "fa-bag", the hyphen ranks ahead of 'e', and 'e' ranks
	/// ahead of 's'. An entry is placed by its class string, with each word break read as a hyphen.
	/// </summary>
	public static FontAwesomeIcon BagShopping => new FontAwesomeIcon { Name = "fa-bag-shopping" };
	public static FontAwesomeIcon Bagel => new FontAwesomeIcon { Name = "fa-bagel" };
	public static FontAwesomeIcon BagsShopping => new FontAwesomeIcon { Name = "fa-bags-shopping" };
	public static FontAwesomeIcon Baguette => new FontAwesomeIcon { Name = "fa-baguette" };
	public static FontAwesomeIcon Bahai => new FontAwesomeIcon { Name = "fa-bahai" };
	/// <summary>
	/// Currency entries keep Sign as a separate word in both forms, so BahtSign maps to
	/// fa-baht-sign. Any code matching on the string must include the -sign suffix, and a bare
	/// "fa-baht" matches none of these properties.
	/// </summary>
	public static FontAwesomeIcon BahtSign => new FontAwesomeIcon { Name = "fa-baht-sign" };
	public static FontAwesomeIcon BallPile => new FontAwesomeIcon { Name = "fa-ball-pile" };
	public static FontAwesomeIcon Balloon => new FontAwesomeIcon { Name = "fa-balloon" };
	public static FontAwesomeIcon Balloons => new FontAwesomeIcon { Name = "fa-balloons" };
	public static FontAwesomeIcon BallotCheck => new FontAwesomeIcon { Name = "fa-ballot-check" };
	public static FontAwesomeIcon Ballot => new FontAwesomeIcon { Name = "fa-ballot" };
	public static FontAwesomeIcon BanBug => new FontAwesomeIcon { Name = "fa-ban-bug" };
	public static FontAwesomeIcon BanParking => new FontAwesomeIcon { Name = "fa-ban-parking" };
	public static FontAwesomeIcon BanSmoking => new FontAwesomeIcon { Name = "fa-ban-smoking" };
	/// <summary>
	/// The bare Ban follows BanBug, BanParking and BanSmoking and comes before Banana, the same
	/// stem rule as in the badge block. Ban is a separate member from the variants and yields only
	/// fa-ban.
	/// </summary>
	public static FontAwesomeIcon Ban => new FontAwesomeIcon { Name = "fa-ban" };
	public static FontAwesomeIcon Banana => new FontAwesomeIcon { Name = "fa-banana" };
	public static FontAwesomeIcon Bandage => new FontAwesomeIcon { Name = "fa-bandage" };
	/// <summary>
	/// Long names still map one word at a time. The three capitalised words become
	/// fa-bangladeshi-taka-sign, which is 24 characters: 2 for fa, 11, 4 and 4 for the words, and 3
	/// hyphens.
	/// </summary>
	public static FontAwesomeIcon BangladeshiTakaSign => new FontAwesomeIcon { Name = "fa-bangladeshi-taka-sign" };
	public static FontAwesomeIcon Banjo => new FontAwesomeIcon { Name = "fa-banjo" };
	public static FontAwesomeIcon BarcodeRead => new FontAwesomeIcon { Name = "fa-barcode-read" };
	public static FontAwesomeIcon BarcodeScan => new FontAwesomeIcon { Name = "fa-barcode-scan" };
	public static FontAwesomeIcon Barcode => new FontAwesomeIcon { Name = "fa-barcode" };
	public static FontAwesomeIcon BarsFilter => new FontAwesomeIcon { Name = "fa-bars-filter" };
	public static FontAwesomeIcon BarsProgress => new FontAwesomeIcon { Name = "fa-bars-progress" };
	public static FontAwesomeIcon BarsSort => new FontAwesomeIcon { Name = "fa-bars-sort" };
	public static FontAwesomeIcon BarsStaggered => new FontAwesomeIcon { Name = "fa-bars-staggered" };
	/// <summary>
	/// Bars closes the bar group after the filter, progress, sort and staggered variants. A new
	/// bars variant belongs above this line, not below it.
	/// </summary>
	public static FontAwesomeIcon Bars => new FontAwesomeIcon { Name = "fa-bars" };
	/// <summary>
	/// Baseball is one capitalised word, so it becomes baseball, not base-ball. The class string
	/// follows the word breaks the property name actually has. BaseballBatBall therefore gives
	/// fa-baseball-bat-ball, with three hyphens after fa rather than four.
	/// </summary>
	public static FontAwesomeIcon BaseballBatBall => new FontAwesomeIcon { Name = "fa-baseball-bat-ball" };
	public static FontAwesomeIcon Baseball => new FontAwesomeIcon { Name = "fa-baseball" };
	public static FontAwesomeIcon BasketShoppingSimple => new FontAwesomeIcon { Name = "fa-basket-shopping-simple" };
	public static FontAwesomeIcon BasketShopping => new FontAwesomeIcon { Name = "fa-basket-shopping" };
	public static FontAwesomeIcon BasketballHoop => new FontAwesomeIcon { Name = "fa-basketball-hoop" };
	public static FontAwesomeIcon Basketball => new FontAwesomeIcon { Name = "fa-basketball" };
	public static FontAwesomeIcon Bat => new FontAwesomeIcon { Name = "fa-bat" };
	public static FontAwesomeIcon Bath => new FontAwesomeIcon { Name = "fa-bath" };
	/// <summary>
	/// None of the nine battery entries that follow maps to a bare fa-battery. Code that wants a
	/// general battery glyph has to choose one of these, for example BatteryFull, which yields
	/// fa-battery-full.
	/// </summary>
	public static FontAwesomeIcon BatteryBolt => new FontAwesomeIcon { Name = "fa-battery-bolt" };
	public static FontAwesomeIcon BatteryEmpty => new FontAwesomeIcon { Name = "fa-battery-empty" };
	public static FontAwesomeIcon BatteryExclamation => new FontAwesomeIcon { Name = "fa-battery-exclamation" };
	public static FontAwesomeIcon BatteryFull => new FontAwesomeIcon { Name = "fa-battery-full" };
	public static FontAwesomeIcon BatteryHalf => new FontAwesomeIcon { Name = "fa-battery-half" };
	public static FontAwesomeIcon BatteryLow => new FontAwesomeIcon { Name = "fa-battery-low" };
	public static FontAwesomeIcon BatteryQuarter => new FontAwesomeIcon { Name = "fa-battery-quarter" };
	public static FontAwesomeIcon BatterySlash => new FontAwesomeIcon { Name = "fa-battery-slash" };
	/// <summary>
	/// ThreeQuarters splits at both capitals and gives fa-battery-three-quarters. The property name
	/// and the class string therefore differ by two inserted hyphens and the lowercase letters.
	/// </summary>
	public static FontAwesomeIcon BatteryThreeQuarters => new FontAwesomeIcon { Name = "fa-battery-three-quarters" };
	public static FontAwesomeIcon BedBunk => new FontAwesomeIcon { Name = "fa-bed-bunk" };
	public static FontAwesomeIcon BedEmpty => new FontAwesomeIcon { Name = "fa-bed-empty" };
	public static FontAwesomeIcon BedFront => new FontAwesomeIcon { Name = "fa-bed-front" };
	public static FontAwesomeIcon BedPulse => new FontAwesomeIcon { Name = "fa-bed-pulse" };
	/// <summary>
	/// Bed follows its four variants, which run bunk, empty, front and pulse. Bee comes next
	/// because "fa-bed" ends before "fa-bee" differs at its last letter, where 'd' ranks before
	/// 'e'.
	/// </summary>
	public static FontAwesomeIcon Bed => new FontAwesomeIcon { Name = "fa-bed" };
	public static FontAwesomeIcon Bee => new FontAwesomeIcon { Name = "fa-bee" };
	/// <summary>
	/// BeerMugEmpty comes before BeerMug under the stem rule. Both begin with the two-word stem
	/// beer-mug, so they are grouped by the full stem, not by beer alone.
	/// </summary>
	public static FontAwesomeIcon BeerMugEmpty => new FontAwesomeIcon { Name = "fa-beer-mug-empty" };
	public static FontAwesomeIcon BeerMug => new FontAwesomeIcon { Name = "fa-beer-mug" };
	public static FontAwesomeIcon BellConcierge => new FontAwesomeIcon { Name = "fa-bell-concierge" };
	public static FontAwesomeIcon BellExclamation => new FontAwesomeIcon { Name = "fa-bell-exclamation" };
	public static FontAwesomeIcon BellOn => new FontAwesomeIcon { Name = "fa-bell-on" };
	public static FontAwesomeIcon BellPlus => new FontAwesomeIcon { Name = "fa-bell-plus" };
	public static FontAwesomeIcon BellSchoolSlash => new FontAwesomeIcon { Name = "fa-bell-school-slash" };
	public static FontAwesomeIcon BellSchool => new FontAwesomeIcon { Name = "fa-bell-school" };
	public static FontAwesomeIcon BellSlash => new FontAwesomeIcon { Name = "fa-bell-slash" };
	/// <summary>
	/// Bell follows seven bell variants. Bells, a separate plural entry, comes right after it
	/// because the bare end of "fa-bell" ranks ahead of the letter 's'.
	/// </summary>
	public static FontAwesomeIcon Bell => new FontAwesomeIcon { Name = "fa-bell" };
	public static FontAwesomeIcon Bells => new FontAwesomeIcon { Name = "fa-bells" };
	public static FontAwesomeIcon BenchTree => new FontAwesomeIcon { Name = "fa-bench-tree" };
	public static FontAwesomeIcon BezierCurve => new FontAwesomeIcon { Name = "fa-bezier-curve" };
	public static FontAwesomeIcon Bicycle => new FontAwesomeIcon { Name = "fa-bicycle" };
	public static FontAwesomeIcon Billboard => new FontAwesomeIcon { Name = "fa-billboard" };
	public static FontAwesomeIcon BinBottlesRecycle => new FontAwesomeIcon { Name = "fa-bin-bottles-recycle" };
	public static FontAwesomeIcon BinBottles => new FontAwesomeIcon { Name = "fa-bin-bottles" };
	public static FontAwesomeIcon BinRecycle => new FontAwesomeIcon { Name = "fa-bin-recycle" };
	/// <summary>
	/// The binary entries follow the same pattern. BinaryCircleCheck, BinaryLock and BinarySlash
	/// come before the bare Binary, and Binoculars comes after it because "fa-binary" and
	/// "fa-binoculars" differ at 'a' against 'o'.
	/// </summary>
	public static FontAwesomeIcon BinaryCircleCheck => new FontAwesomeIcon { Name = "fa-binary-circle-check" };
	public static FontAwesomeIcon BinaryLock => new FontAwesomeIcon { Name = "fa-binary-lock" };
	public static FontAwesomeIcon BinarySlash => new FontAwesomeIcon { Name = "fa-binary-slash" };
	public static FontAwesomeIcon Binary => new FontAwesomeIcon { Name = "fa-binary" };
	public static FontAwesomeIcon Binoculars => new FontAwesomeIcon { Name = "fa-binoculars" };
	public static FontAwesomeIcon Biohazard => new FontAwesomeIcon { Name = "fa-biohazard" };
	public static FontAwesomeIcon Bird => new FontAwesomeIcon { Name = "fa-bird" };
	public static FontAwesomeIcon BitcoinSign => new FontAwesomeIcon { Name = "fa-bitcoin-sign" };
	public static FontAwesomeIcon BlanketFire => new FontAwesomeIcon { Name = "fa-blanket-fire" };
	public static FontAwesomeIcon Blanket => new FontAwesomeIcon { Name = "fa-blanket" };
	public static FontAwesomeIcon BlenderPhone => new FontAwesomeIcon { Name = "fa-blender-phone" };
	public static FontAwesomeIcon Blender => new FontAwesomeIcon { Name = "fa-blender" };
	public static FontAwesomeIcon BlindsOpen => new FontAwesomeIcon { Name = "fa-blinds-open" };
	public static FontAwesomeIcon BlindsRaised => new FontAwesomeIcon { Name = "fa-blinds-raised" };
	public static FontAwesomeIcon Blinds => new FontAwesomeIcon { Name = "fa-blinds" };
	public static FontAwesomeIcon BlockBrickFire => new FontAwesomeIcon { Name = "fa-block-brick-fire" };
	public static FontAwesomeIcon BlockBrick => new FontAwesomeIcon { Name = "fa-block-brick" };
	/// <summary>
	/// BlockQuestion comes before BlockQuote because the two strings differ at their ninth letter
	/// after "fa-block-qu", and 'e' ranks ahead of 'o'. The bare Block then closes the group.
	/// </summary>
	public static FontAwesomeIcon BlockQuestion => new FontAwesomeIcon { Name = "fa-block-question" };
	public static FontAwesomeIcon BlockQuote => new FontAwesomeIcon { Name = "fa-block-quote" };
	public static FontAwesomeIcon Block => new FontAwesomeIcon { Name = "fa-block" };
	public static FontAwesomeIcon Blog => new FontAwesomeIcon { Name = "fa-blog" };
	public static FontAwesomeIcon Blueberries => new FontAwesomeIcon { Name = "fa-blueberries" };
	public static FontAwesomeIcon Bluetooth => new FontAwesomeIcon { Name = "fa-bluetooth" };
	public static FontAwesomeIcon Bold => new FontAwesomeIcon { Name = "fa-bold" };
	public static FontAwesomeIcon BoltAuto => new FontAwesomeIcon { Name = "fa-bolt-auto" };
	public static FontAwesomeIcon BoltLightning => new FontAwesomeIcon { Name = "fa-bolt-lightning" };
	public static FontAwesomeIcon BoltSlash => new FontAwesomeIcon { Name = "fa-bolt-slash" };
	public static FontAwesomeIcon Bolt => new FontAwesomeIcon { Name = "fa-bolt" };
	public static FontAwesomeIcon Bomb => new FontAwesomeIcon { Name = "fa-bomb" };
	public static FontAwesomeIcon BoneBreak => new FontAwesomeIcon { Name = "fa-bone-break" };
	public static FontAwesomeIcon Bone => new FontAwesomeIcon { Name = "fa-bone" };
	public static FontAwesomeIcon Bong => new FontAwesomeIcon { Name = "fa-bong" };
	/// <summary>
	/// The book group is the longest stem run in this list. Twenty-two book variants come before
	/// the bare Book. BookmarkSlash and Bookmark follow it as their own stem, and BooksMedical and
	/// Books form another.
	/// </summary>
	public static FontAwesomeIcon BookArrowRight => new FontAwesomeIcon { Name = "fa-book-arrow-right" };
	public static FontAwesomeIcon BookArrowUp => new FontAwesomeIcon { Name = "fa-book-arrow-up" };
	public static FontAwesomeIcon BookAtlas => new FontAwesomeIcon { Name = "fa-book-atlas" };
	public static FontAwesomeIcon BookBible => new FontAwesomeIcon { Name = "fa-book-bible" };
	public static FontAwesomeIcon BookBlank => new FontAwesomeIcon { Name = "fa-book-blank" };
	public static FontAwesomeIcon BookBookmark => new FontAwesomeIcon { Name = "fa-book-bookmark" };
	public static FontAwesomeIcon BookCircleArrowRight => new FontAwesomeIcon { Name = "fa-book-circle-arrow-right" };
	public static FontAwesomeIcon BookCircleArrowUp => new FontAwesomeIcon { Name = "fa-book-circle-arrow-up" };
	public static FontAwesomeIcon BookCopy => new FontAwesomeIcon { Name = "fa-book-copy" };
	public static FontAwesomeIcon BookFont => new FontAwesomeIcon { Name = "fa-book-font" };
	public static FontAwesomeIcon BookHeart => new FontAwesomeIcon { Name = "fa-book-heart" };
	public static FontAwesomeIcon BookJournalWhills => new FontAwesomeIcon { Name = "fa-book-journal-whills" };
	public static FontAwesomeIcon BookMedical => new FontAwesomeIcon { Name = "fa-book-medical" };
	public static FontAwesomeIcon BookOpenCover => new FontAwesomeIcon { Name = "fa-book-open-cover" };
	public static FontAwesomeIcon BookOpenReader => new FontAwesomeIcon { Name = "fa-book-open-reader" };
	public static FontAwesomeIcon BookOpen => new FontAwesomeIcon { Name = "fa-book-open" };
	public static FontAwesomeIcon BookQuran => new FontAwesomeIcon { Name = "fa-book-quran" };
	public static FontAwesomeIcon BookSection => new FontAwesomeIcon { Name = "fa-book-section" };
	public static FontAwesomeIcon BookSkull => new FontAwesomeIcon { Name = "fa-book-skull" };
	public static FontAwesomeIcon BookSparkles => new FontAwesomeIcon { Name = "fa-book-sparkles" };
	public static FontAwesomeIcon BookTanakh => new FontAwesomeIcon { Name = "fa-book-tanakh" };
	public static FontAwesomeIcon BookUser => new FontAwesomeIcon { Name = "fa-book-user" };
	/// <summary>
	/// Book has to stay below every fa-book- variant and above fa-bookmark-slash. Moving it breaks
	/// the rule that a bare stem sits after its hyphenated variants and before longer words that
	/// start with the same letters.
	/// </summary>
	public static FontAwesomeIcon Book => new FontAwesomeIcon { Name = "fa-book" };
	public static FontAwesomeIcon BookmarkSlash => new FontAwesomeIcon { Name = "fa-bookmark-slash" };
	public static FontAwesomeIcon Bookmark => new FontAwesomeIcon { Name = "fa-bookmark" };
	public static FontAwesomeIcon BooksMedical => new FontAwesomeIcon { Name = "fa-books-medical" };
	public static FontAwesomeIcon Books => new FontAwesomeIcon { Name = "fa-books" };
	public static FontAwesomeIcon Boombox => new FontAwesomeIcon { Name = "fa-boombox" };
	public static FontAwesomeIcon BootHeeled => new FontAwesomeIcon { Name = "fa-boot-heeled" };
	public static FontAwesomeIcon Boot => new FontAwesomeIcon { Name = "fa-boot" };
	public static FontAwesomeIcon BoothCurtain => new FontAwesomeIcon { Name = "fa-booth-curtain" };
	/// <summary>
	/// The border entries name edges and corners as separate words. BorderBottomRight gives
	/// fa-border-bottom-right, so a corner entry has one more hyphen than a single-edge entry such
	/// as BorderBottom.
	/// </summary>
	public static FontAwesomeIcon BorderAll => new FontAwesomeIcon { Name = "fa-border-all" };
	public static FontAwesomeIcon BorderBottomRight => new FontAwesomeIcon { Name = "fa-border-bottom-right" };
	public static FontAwesomeIcon BorderBottom => new FontAwesomeIcon { Name = "fa-border-bottom" };
	/// <summary>
	/// A single capital letter counts as a word of its own, so BorderCenterH gives
	/// fa-border-center-h and BorderCenterV gives fa-border-center-v. Each ends in a one-letter
	/// segment after a hyphen.
	/// </summary>
	public static FontAwesomeIcon BorderCenterH => new FontAwesomeIcon { Name = "fa-border-center-h" };
	public static FontAwesomeIcon BorderCenterV => new FontAwesomeIcon { Name = "fa-border-center-v" };
	public static FontAwesomeIcon BorderInner => new FontAwesomeIcon { Name = "fa-border-inner" };
	public static FontAwesomeIcon BorderLeft => new FontAwesomeIcon { Name = "fa-border-left" };
	public static FontAwesomeIcon BorderNone => new FontAwesomeIcon { Name = "fa-border-none" };
	public static FontAwesomeIcon BorderOuter => new FontAwesomeIcon { Name = "fa-border-outer" };
	public static FontAwesomeIcon BorderRight => new FontAwesomeIcon { Name = "fa-border-right" };
	public static FontAwesomeIcon BorderTopLeft => new FontAwesomeIcon { Name = "fa-border-top-left" };
	public static FontAwesomeIcon BorderTop => new FontAwesomeIcon { Name = "fa-border-top" };
	public static FontAwesomeIcon BoreHole => new FontAwesomeIcon { Name = "fa-bore-hole" };
	public static FontAwesomeIcon BottleDroplet => new FontAwesomeIcon { Name = "fa-bottle-droplet" };
	public static FontAwesomeIcon BottleWater => new FontAwesomeIcon { Name = "fa-bottle-water" };
	public static FontAwesomeIcon BowArrow => new FontAwesomeIcon { Name = "fa-bow-arrow" };
	/// <summary>
	/// BowlChopsticksNoodles comes before BowlChopsticks under the stem rule, with bowl-chopsticks
	/// as the shared stem. Both sit inside the wider bowl- group that ends at BowlSpoon.
	/// </summary>
	public static FontAwesomeIcon BowlChopsticksNoodles => new FontAwesomeIcon { Name = "fa-bowl-chopsticks-noodles" };
	public static FontAwesomeIcon BowlChopsticks => new FontAwesomeIcon { Name = "fa-bowl-chopsticks" };
	public static FontAwesomeIcon BowlFood => new FontAwesomeIcon { Name = "fa-bowl-food" };
	public static FontAwesomeIcon BowlHot => new FontAwesomeIcon { Name = "fa-bowl-hot" };
	public static FontAwesomeIcon BowlRice => new FontAwesomeIcon { Name = "fa-bowl-rice" };
	public static FontAwesomeIcon BowlScoop => new FontAwesomeIcon { Name = "fa-bowl-scoop" };
	public static FontAwesomeIcon BowlScoops => new FontAwesomeIcon { Name = "fa-bowl-scoops" };
	public static FontAwesomeIcon BowlSoftServe => new FontAwesomeIcon { Name = "fa-bowl-soft-serve" };
	public static FontAwesomeIcon BowlSpoon => new FontAwesomeIcon { Name = "fa-bowl-spoon" };
	/// <summary>
	/// The bowling entries come after every bowl- variant because, after "fa-bowl", the hyphen
	/// ranks ahead of 'i'. Bowling is also a single word, so it gives bowling and never bowl-ing.
	/// </summary>
	public static FontAwesomeIcon BowlingBallPin => new FontAwesomeIcon { Name = "fa-bowling-ball-pin" };
	public static FontAwesomeIcon BowlingBall => new FontAwesomeIcon { Name = "fa-bowling-ball" };
	public static FontAwesomeIcon BowlingPins => new FontAwesomeIcon { Name = "fa-bowling-pins" };
	public static FontAwesomeIcon BoxArchive => new FontAwesomeIcon { Name = "fa-box-archive" };
	public static FontAwesomeIcon BoxBallot => new FontAwesomeIcon { Name = "fa-box-ballot" };
	public static FontAwesomeIcon BoxCheck => new FontAwesomeIcon { Name = "fa-box-check" };
	public static FontAwesomeIcon BoxCircleCheck => new FontAwesomeIcon { Name = "fa-box-circle-check" };
	public static FontAwesomeIcon BoxDollar => new FontAwesomeIcon { Name = "fa-box-dollar" };
	public static FontAwesomeIcon BoxHeart => new FontAwesomeIcon { Name = "fa-box-heart" };
	public static FontAwesomeIcon BoxOpenFull => new FontAwesomeIcon { Name = "fa-box-open-full" };
	public static FontAwesomeIcon BoxOpen => new FontAwesomeIcon { Name = "fa-box-open" };
	public static FontAwesomeIcon BoxTaped => new FontAwesomeIcon { Name = "fa-box-taped" };
	public static FontAwesomeIcon BoxTissue => new FontAwesomeIcon { Name = "fa-box-tissue" };
	/// <summary>
	/// Box follows ten box- variants, from BoxArchive to BoxTissue. The plural BoxesPacking and
	/// BoxesStacked come after it, and BoxingGlove follows them because 'e' ranks ahead of 'i'.
	/// </summary>
	public static FontAwesomeIcon Box => new FontAwesomeIcon { Name = "fa-box" };
	public static FontAwesomeIcon BoxesPacking => new FontAwesomeIcon { Name = "fa-boxes-packing" };
	public static FontAwesomeIcon BoxesStacked => new FontAwesomeIcon { Name = "fa-boxes-stacked" };
	public static FontAwesomeIcon BoxingGlove => new FontAwesomeIcon { Name = "fa-boxing-glove" };
	/// <summary>
	/// The singular bracket entries sort by shape, and each Right form comes before its plain form
	/// under the stem rule. BracketCurlyRight, for example, gives fa-bracket-curly-right directly
	/// above fa-bracket-curly.
	/// </summary>
	public static FontAwesomeIcon BracketCurlyRight => new FontAwesomeIcon { Name = "fa-bracket-curly-right" };
	public static FontAwesomeIcon BracketCurly => new FontAwesomeIcon { Name = "fa-bracket-curly" };
	public static FontAwesomeIcon BracketRoundRight => new FontAwesomeIcon { Name = "fa-bracket-round-right" };
	public static FontAwesomeIcon BracketRound => new FontAwesomeIcon { Name = "fa-bracket-round" };
	public static FontAwesomeIcon BracketSquareRight => new FontAwesomeIcon { Name = "fa-bracket-square-right" };
	public static FontAwesomeIcon BracketSquare => new FontAwesomeIcon { Name = "fa-bracket-square" };
	/// <summary>
	/// The plural brackets entries come after every singular bracket- entry because, after
	/// "fa-bracket", the hyphen ranks ahead of 's'. Each plural shape has no Right form.
	/// </summary>
	public static FontAwesomeIcon BracketsCurly => new FontAwesomeIcon { Name = "fa-brackets-curly" };
	public static FontAwesomeIcon BracketsRound => new FontAwesomeIcon { Name = "fa-brackets-round" };
	public static FontAwesomeIcon BracketsSquare => new FontAwesomeIcon { Name = "fa-brackets-square" };
	public static FontAwesomeIcon Braille => new FontAwesomeIcon { Name = "fa-braille" };
	/// <summary>
	/// BrainArrowCurvedRight gives the longest word chain in this run, fa-brain-arrow-curved-right.
	/// Its four capitals turn into four lowercase words.
	/// </summary>
	public static FontAwesomeIcon BrainArrowCurvedRight => new FontAwesomeIcon { Name = "fa-brain-arrow-curved-right" };
	public static FontAwesomeIcon BrainCircuit => new FontAwesomeIcon { Name = "fa-brain-circuit" };
	public static FontAwesomeIcon Brain => new FontAwesomeIcon { Name = "fa-brain" };
	public static FontAwesomeIcon BrakeWarning => new FontAwesomeIcon { Name = "fa-brake-warning" };
	public static FontAwesomeIcon BrazilianRealSign => new FontAwesomeIcon { Name = "fa-brazilian-real-sign" };
	public static FontAwesomeIcon BreadLoaf => new FontAwesomeIcon { Name = "fa-bread-loaf" };
	public static FontAwesomeIcon BreadSliceButter => new FontAwesomeIcon { Name = "fa-bread-slice-butter" };
	public static FontAwesomeIcon BreadSlice => new FontAwesomeIcon { Name = "fa-bread-slice" };
	/// <summary>
	/// The bridge entries that share the circle word sit together as check, exclamation and xmark.
	/// Each yields fa-bridge-circle- followed by that word, and the bare Bridge comes after all six
	/// variants.
	/// </summary>
	public static FontAwesomeIcon BridgeCircleCheck => new FontAwesomeIcon { Name = "fa-bridge-circle-check" };
	public static FontAwesomeIcon BridgeCircleExclamation => new FontAwesomeIcon { Name = "fa-bridge-circle-exclamation" };
	public static FontAwesomeIcon BridgeCircleXmark => new FontAwesomeIcon { Name = "fa-bridge-circle-xmark" };
	public static FontAwesomeIcon BridgeLock => new FontAwesomeIcon { Name = "fa-bridge-lock" };
	public static FontAwesomeIcon BridgeSuspension => new FontAwesomeIcon { Name = "fa-bridge-suspension" };
	public static FontAwesomeIcon BridgeWater => new FontAwesomeIcon { Name = "fa-bridge-water" };
	public static FontAwesomeIcon Bridge => new FontAwesomeIcon { Name = "fa-bridge" };
	public static FontAwesomeIcon BriefcaseArrowRight => new FontAwesomeIcon { Name = "fa-briefcase-arrow-right" };
	public static FontAwesomeIcon BriefcaseBlank => new FontAwesomeIcon { Name = "fa-briefcase-blank" };
	public static FontAwesomeIcon BriefcaseMedical => new FontAwesomeIcon { Name = "fa-briefcase-medical" };
	public static FontAwesomeIcon Briefcase => new FontAwesomeIcon { Name = "fa-briefcase" };
	public static FontAwesomeIcon BrightnessLow => new FontAwesomeIcon { Name = "fa-brightness-low" };
	public static FontAwesomeIcon Brightness => new FontAwesomeIcon { Name = "fa-brightness" };
	/// <summary>
	/// BringForward is the last entry and gives fa-bring-forward. Under the ordering used
	/// throughout, any new name whose class string sorts after "fa-bring-forward" belongs below
	/// this line.
	/// </summary>
	public static FontAwesomeIcon BringForward => new FontAwesomeIcon { Name = "fa-bring-forward" };
}
