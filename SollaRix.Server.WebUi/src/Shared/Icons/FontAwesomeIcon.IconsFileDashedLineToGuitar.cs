using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons
{
    /// <summary>
    /// Represents a FontAwesome icon.
    /// </summary>
    public partial class FontAwesomeIcon : IconBase
    {
        /// <summary>
        /// Faw File Dashed Line icon.
        /// </summary>
        public static FontAwesomeIcon FileDashedLine => new() { Name = "fa-file-dashed-line" };
        /// <summary>
        /// Faw File Doc icon.
        /// </summary>
        public static FontAwesomeIcon FileDoc => new() { Name = "fa-file-doc" };
        /// <summary>
        /// Faw File Excel icon.
        /// </summary>
        public static FontAwesomeIcon FileExcel => new() { Name = "fa-file-excel" };
        /// <summary>
        /// Faw File Exclamation icon.
        /// </summary>
        public static FontAwesomeIcon FileExclamation => new() { Name = "fa-file-exclamation" };
        /// <summary>
        /// Faw File Export icon.
        /// </summary>
        public static FontAwesomeIcon FileExport => new() { Name = "fa-file-export" };
        /// <summary>
        /// Faw File Heart icon.
        /// </summary>
        public static FontAwesomeIcon FileHeart => new() { Name = "fa-file-heart" };
        /// <summary>
        /// Faw File Image icon.
        /// </summary>
        public static FontAwesomeIcon FileImage => new() { Name = "fa-file-image" };
        /// <summary>
        /// Faw File Import icon.
        /// </summary>
        public static FontAwesomeIcon FileImport => new() { Name = "fa-file-import" };
        /// <summary>
        /// Faw File Invoice Dollar icon.
        /// </summary>
        public static FontAwesomeIcon FileInvoiceDollar => new() { Name = "fa-file-invoice-dollar" };
        /// <summary>
        /// Faw File Invoice icon.
        /// </summary>
        public static FontAwesomeIcon FileInvoice => new() { Name = "fa-file-invoice" };
        /// <summary>
        /// Faw File Lines icon.
        /// </summary>
        public static FontAwesomeIcon FileLines => new() { Name = "fa-file-lines" };
        /// <summary>
        /// Faw File Lock icon.
        /// </summary>
        public static FontAwesomeIcon FileLock => new() { Name = "fa-file-lock" };
        /// <summary>
        /// Faw File Magnifying Glass icon.
        /// </summary>
        public static FontAwesomeIcon FileMagnifyingGlass => new() { Name = "fa-file-magnifying-glass" };
        /// <summary>
        /// Faw File Medical icon.
        /// </summary>
        public static FontAwesomeIcon FileMedical => new() { Name = "fa-file-medical" };
        /// <summary>
        /// Faw File Minus icon.
        /// </summary>
        public static FontAwesomeIcon FileMinus => new() { Name = "fa-file-minus" };
        /// <summary>
        /// Faw File Music icon.
        /// </summary>
        public static FontAwesomeIcon FileMusic => new() { Name = "fa-file-music" };
        /// <summary>
        /// Faw File Pdf icon.
        /// </summary>
        public static FontAwesomeIcon FilePdf => new() { Name = "fa-file-pdf" };
        /// <summary>
        /// Faw File Pen icon.
        /// </summary>
        public static FontAwesomeIcon FilePen => new() { Name = "fa-file-pen" };
        /// <summary>
        /// Faw File Plus Minus icon.
        /// </summary>
        public static FontAwesomeIcon FilePlusMinus => new() { Name = "fa-file-plus-minus" };
        /// <summary>
        /// Faw File Plus icon.
        /// </summary>
        public static FontAwesomeIcon FilePlus => new() { Name = "fa-file-plus" };
        /// <summary>
        /// Faw File Powerpoint icon.
        /// </summary>
        public static FontAwesomeIcon FilePowerpoint => new() { Name = "fa-file-powerpoint" };
        /// <summary>
        /// Faw File Prescription icon.
        /// </summary>
        public static FontAwesomeIcon FilePrescription => new() { Name = "fa-file-prescription" };
        /// <summary>
        /// Faw File Shield icon.
        /// </summary>
        public static FontAwesomeIcon FileShield => new() { Name = "fa-file-shield" };
        /// <summary>
        /// Faw File Signature icon.
        /// </summary>
        public static FontAwesomeIcon FileSignature => new() { Name = "fa-file-signature" };
        /// <summary>
        /// Faw File Slash icon.
        /// </summary>
        public static FontAwesomeIcon FileSlash => new() { Name = "fa-file-slash" };
        /// <summary>
        /// Faw File Spreadsheet icon.
        /// </summary>
        public static FontAwesomeIcon FileSpreadsheet => new() { Name = "fa-file-spreadsheet" };
        /// <summary>
        /// Faw File User icon.
        /// </summary>
        public static FontAwesomeIcon FileUser => new() { Name = "fa-file-user" };
        /// <summary>
        /// Faw File Video icon.
        /// </summary>
        public static FontAwesomeIcon FileVideo => new() { Name = "fa-file-video" };
        /// <summary>
        /// Faw File Waveform icon.
        /// </summary>
        public static FontAwesomeIcon FileWaveform => new() { Name = "fa-file-waveform" };
        /// <summary>
        /// Faw File Word icon.
        /// </summary>
        public static FontAwesomeIcon FileWord => new() { Name = "fa-file-word" };
        /// <summary>
        /// Faw File Xmark icon.
        /// </summary>
        public static FontAwesomeIcon FileXmark => new() { Name = "fa-file-xmark" };
        /// <summary>
        /// Faw File Zip icon.
        /// </summary>
        public static FontAwesomeIcon FileZip => new() { Name = "fa-file-zip" };
        /// <summary>
        /// Faw File Zipper icon.
        /// </summary>
        public static FontAwesomeIcon FileZipper => new() { Name = "fa-file-zipper" };
        /// <summary>
        /// Faw File icon.
        /// </summary>
        public static FontAwesomeIcon File => new() { Name = "fa-file" };
        /// <summary>
        /// Faw Files Medical icon.
        /// </summary>
        public static FontAwesomeIcon FilesMedical => new() { Name = "fa-files-medical" };
        /// <summary>
        /// Faw Files icon.
        /// </summary>
        public static FontAwesomeIcon Files => new() { Name = "fa-files" };
        /// <summary>
        /// Faw Fill Drip icon.
        /// </summary>
        public static FontAwesomeIcon FillDrip => new() { Name = "fa-fill-drip" };
        /// <summary>
        /// Faw Fill icon.
        /// </summary>
        public static FontAwesomeIcon Fill => new() { Name = "fa-fill" };
        /// <summary>
        /// Faw Film Canister icon.
        /// </summary>
        public static FontAwesomeIcon FilmCanister => new() { Name = "fa-film-canister" };
        /// <summary>
        /// Faw Film Simple icon.
        /// </summary>
        public static FontAwesomeIcon FilmSimple => new() { Name = "fa-film-simple" };
        /// <summary>
        /// Faw Film Slash icon.
        /// </summary>
        public static FontAwesomeIcon FilmSlash => new() { Name = "fa-film-slash" };
        /// <summary>
        /// Faw Film icon.
        /// </summary>
        public static FontAwesomeIcon Film => new() { Name = "fa-film" };
        /// <summary>
        /// Faw Films icon.
        /// </summary>
        public static FontAwesomeIcon Films => new() { Name = "fa-films" };
        /// <summary>
        /// Faw Filter Circle Dollar icon.
        /// </summary>
        public static FontAwesomeIcon FilterCircleDollar => new() { Name = "fa-filter-circle-dollar" };
        /// <summary>
        /// Faw Filter Circle Xmark icon.
        /// </summary>
        public static FontAwesomeIcon FilterCircleXmark => new() { Name = "fa-filter-circle-xmark" };
        /// <summary>
        /// Faw Filter List icon.
        /// </summary>
        public static FontAwesomeIcon FilterList => new() { Name = "fa-filter-list" };
        /// <summary>
        /// Faw Filter Slash icon.
        /// </summary>
        public static FontAwesomeIcon FilterSlash => new() { Name = "fa-filter-slash" };
        /// <summary>
        /// Faw Filter icon.
        /// </summary>
        public static FontAwesomeIcon Filter => new() { Name = "fa-filter" };
        /// <summary>
        /// Faw Filters icon.
        /// </summary>
        public static FontAwesomeIcon Filters => new() { Name = "fa-filters" };
        /// <summary>
        /// Faw Fingerprint icon.
        /// </summary>
        public static FontAwesomeIcon Fingerprint => new() { Name = "fa-fingerprint" };
        /// <summary>
        /// Faw Fire Burner icon.
        /// </summary>
        public static FontAwesomeIcon FireBurner => new() { Name = "fa-fire-burner" };
        /// <summary>
        /// Faw Fire Extinguisher icon.
        /// </summary>
        public static FontAwesomeIcon FireExtinguisher => new() { Name = "fa-fire-extinguisher" };
        /// <summary>
        /// Faw Fire Flame Curved icon.
        /// </summary>
        public static FontAwesomeIcon FireFlameCurved => new() { Name = "fa-fire-flame-curved" };
        /// <summary>
        /// Faw Fire Flame Simple icon.
        /// </summary>
        public static FontAwesomeIcon FireFlameSimple => new() { Name = "fa-fire-flame-simple" };
        /// <summary>
        /// Faw Fire Flame icon.
        /// </summary>
        public static FontAwesomeIcon FireFlame => new() { Name = "fa-fire-flame" };
        /// <summary>
        /// Faw Fire Hydrant icon.
        /// </summary>
        public static FontAwesomeIcon FireHydrant => new() { Name = "fa-fire-hydrant" };
        /// <summary>
        /// Faw Fire Smoke icon.
        /// </summary>
        public static FontAwesomeIcon FireSmoke => new() { Name = "fa-fire-smoke" };
        /// <summary>
        /// Faw Fire icon.
        /// </summary>
        public static FontAwesomeIcon Fire => new() { Name = "fa-fire" };
        /// <summary>
        /// Faw Fireplace icon.
        /// </summary>
        public static FontAwesomeIcon Fireplace => new() { Name = "fa-fireplace" };
        /// <summary>
        /// Faw Fish Bones icon.
        /// </summary>
        public static FontAwesomeIcon FishBones => new() { Name = "fa-fish-bones" };
        /// <summary>
        /// Faw Fish Cooked icon.
        /// </summary>
        public static FontAwesomeIcon FishCooked => new() { Name = "fa-fish-cooked" };
        /// <summary>
        /// Faw Fish Fins icon.
        /// </summary>
        public static FontAwesomeIcon FishFins => new() { Name = "fa-fish-fins" };
        /// <summary>
        /// Faw Fish icon.
        /// </summary>
        public static FontAwesomeIcon Fish => new() { Name = "fa-fish" };
        /// <summary>
        /// Faw Fishing Rod icon.
        /// </summary>
        public static FontAwesomeIcon FishingRod => new() { Name = "fa-fishing-rod" };
        /// <summary>
        /// Faw Flag Checkered icon.
        /// </summary>
        public static FontAwesomeIcon FlagCheckered => new() { Name = "fa-flag-checkered" };
        /// <summary>
        /// Faw Flag Pennant icon.
        /// </summary>
        public static FontAwesomeIcon FlagPennant => new() { Name = "fa-flag-pennant" };
        /// <summary>
        /// Faw Flag Swallowtail icon.
        /// </summary>
        public static FontAwesomeIcon FlagSwallowtail => new() { Name = "fa-flag-swallowtail" };
        /// <summary>
        /// Faw Flag Usa icon.
        /// </summary>
        public static FontAwesomeIcon FlagUsa => new() { Name = "fa-flag-usa" };
        /// <summary>
        /// Faw Flag icon.
        /// </summary>
        public static FontAwesomeIcon Flag => new() { Name = "fa-flag" };
        /// <summary>
        /// Faw Flashlight icon.
        /// </summary>
        public static FontAwesomeIcon Flashlight => new() { Name = "fa-flashlight" };
        /// <summary>
        /// Faw Flask Gear icon.
        /// </summary>
        public static FontAwesomeIcon FlaskGear => new() { Name = "fa-flask-gear" };
        /// <summary>
        /// Faw Flask Round Poison icon.
        /// </summary>
        public static FontAwesomeIcon FlaskRoundPoison => new() { Name = "fa-flask-round-poison" };
        /// <summary>
        /// Faw Flask Round Potion icon.
        /// </summary>
        public static FontAwesomeIcon FlaskRoundPotion => new() { Name = "fa-flask-round-potion" };
        /// <summary>
        /// Faw Flask Vial icon.
        /// </summary>
        public static FontAwesomeIcon FlaskVial => new() { Name = "fa-flask-vial" };
        /// <summary>
        /// Faw Flask icon.
        /// </summary>
        public static FontAwesomeIcon Flask => new() { Name = "fa-flask" };
        /// <summary>
        /// Faw Flatbread Stuffed icon.
        /// </summary>
        public static FontAwesomeIcon FlatbreadStuffed => new() { Name = "fa-flatbread-stuffed" };
        /// <summary>
        /// Faw Flatbread icon.
        /// </summary>
        public static FontAwesomeIcon Flatbread => new() { Name = "fa-flatbread" };
        /// <summary>
        /// Faw Floppy Disk Circle Arrow Right icon.
        /// </summary>
        public static FontAwesomeIcon FloppyDiskCircleArrowRight => new() { Name = "fa-floppy-disk-circle-arrow-right" };
        /// <summary>
        /// Faw Floppy Disk Circle Xmark icon.
        /// </summary>
        public static FontAwesomeIcon FloppyDiskCircleXmark => new() { Name = "fa-floppy-disk-circle-xmark" };
        /// <summary>
        /// Faw Floppy Disk Pen icon.
        /// </summary>
        public static FontAwesomeIcon FloppyDiskPen => new() { Name = "fa-floppy-disk-pen" };
        /// <summary>
        /// Faw Floppy Disk icon.
        /// </summary>
        public static FontAwesomeIcon FloppyDisk => new() { Name = "fa-floppy-disk" };
        /// <summary>
        /// Faw Floppy Disks icon.
        /// </summary>
        public static FontAwesomeIcon FloppyDisks => new() { Name = "fa-floppy-disks" };
        /// <summary>
        /// Faw Florin Sign icon.
        /// </summary>
        public static FontAwesomeIcon FlorinSign => new() { Name = "fa-florin-sign" };
        /// <summary>
        /// Faw Flower Daffodil icon.
        /// </summary>
        public static FontAwesomeIcon FlowerDaffodil => new() { Name = "fa-flower-daffodil" };
        /// <summary>
        /// Faw Flower Tulip icon.
        /// </summary>
        public static FontAwesomeIcon FlowerTulip => new() { Name = "fa-flower-tulip" };
        /// <summary>
        /// Faw Flower icon.
        /// </summary>
        public static FontAwesomeIcon Flower => new() { Name = "fa-flower" };
        /// <summary>
        /// Faw Flute icon.
        /// </summary>
        public static FontAwesomeIcon Flute => new() { Name = "fa-flute" };
        /// <summary>
        /// Faw Flux Capacitor icon.
        /// </summary>
        public static FontAwesomeIcon FluxCapacitor => new() { Name = "fa-flux-capacitor" };
        /// <summary>
        /// Faw Flying Disc icon.
        /// </summary>
        public static FontAwesomeIcon FlyingDisc => new() { Name = "fa-flying-disc" };
        /// <summary>
        /// Faw Folder Arrow Down icon.
        /// </summary>
        public static FontAwesomeIcon FolderArrowDown => new() { Name = "fa-folder-arrow-down" };
        /// <summary>
        /// Faw Folder Arrow Up icon.
        /// </summary>
        public static FontAwesomeIcon FolderArrowUp => new() { Name = "fa-folder-arrow-up" };
        /// <summary>
        /// Faw Folder Bookmark icon.
        /// </summary>
        public static FontAwesomeIcon FolderBookmark => new() { Name = "fa-folder-bookmark" };
        /// <summary>
        /// Faw Folder Closed icon.
        /// </summary>
        public static FontAwesomeIcon FolderClosed => new() { Name = "fa-folder-closed" };
        /// <summary>
        /// Faw Folder Gear icon.
        /// </summary>
        public static FontAwesomeIcon FolderGear => new() { Name = "fa-folder-gear" };
        /// <summary>
        /// Faw Folder Grid icon.
        /// </summary>
        public static FontAwesomeIcon FolderGrid => new() { Name = "fa-folder-grid" };
        /// <summary>
        /// Faw Folder Heart icon.
        /// </summary>
        public static FontAwesomeIcon FolderHeart => new() { Name = "fa-folder-heart" };
        /// <summary>
        /// Faw Folder Image icon.
        /// </summary>
        public static FontAwesomeIcon FolderImage => new() { Name = "fa-folder-image" };
        /// <summary>
        /// Faw Folder Magnifying Glass icon.
        /// </summary>
        public static FontAwesomeIcon FolderMagnifyingGlass => new() { Name = "fa-folder-magnifying-glass" };
        /// <summary>
        /// Faw Folder Medical icon.
        /// </summary>
        public static FontAwesomeIcon FolderMedical => new() { Name = "fa-folder-medical" };
        /// <summary>
        /// Faw Folder Minus icon.
        /// </summary>
        public static FontAwesomeIcon FolderMinus => new() { Name = "fa-folder-minus" };
        /// <summary>
        /// Faw Folder Music icon.
        /// </summary>
        public static FontAwesomeIcon FolderMusic => new() { Name = "fa-folder-music" };
        /// <summary>
        /// Faw Folder Open icon.
        /// </summary>
        public static FontAwesomeIcon FolderOpen => new() { Name = "fa-folder-open" };
        /// <summary>
        /// Faw Folder Plus icon.
        /// </summary>
        public static FontAwesomeIcon FolderPlus => new() { Name = "fa-folder-plus" };
        /// <summary>
        /// Faw Folder Tree icon.
        /// </summary>
        public static FontAwesomeIcon FolderTree => new() { Name = "fa-folder-tree" };
        /// <summary>
        /// Faw Folder User icon.
        /// </summary>
        public static FontAwesomeIcon FolderUser => new() { Name = "fa-folder-user" };
        /// <summary>
        /// Faw Folder Xmark icon.
        /// </summary>
        public static FontAwesomeIcon FolderXmark => new() { Name = "fa-folder-xmark" };
        /// <summary>
        /// Faw Folder icon.
        /// </summary>
        public static FontAwesomeIcon Folder => new() { Name = "fa-folder" };
        /// <summary>
        /// Faw Folders icon.
        /// </summary>
        public static FontAwesomeIcon Folders => new() { Name = "fa-folders" };
        /// <summary>
        /// Faw Fondue Pot icon.
        /// </summary>
        public static FontAwesomeIcon FonduePot => new() { Name = "fa-fondue-pot" };
        /// <summary>
        /// Faw FontAwesome icon.
        /// </summary>
        public static FontAwesomeIcon FontAwesome => new() { Name = "fa-font-awesome" };
        /// <summary>
        /// Faw Font Case icon.
        /// </summary>
        public static FontAwesomeIcon FontCase => new() { Name = "fa-font-case" };
        /// <summary>
        /// Faw Font icon.
        /// </summary>
        public static FontAwesomeIcon Font => new() { Name = "fa-font" };
        /// <summary>
        /// Faw Football Helmet icon.
        /// </summary>
        public static FontAwesomeIcon FootballHelmet => new() { Name = "fa-football-helmet" };
        /// <summary>
        /// Faw Football icon.
        /// </summary>
        public static FontAwesomeIcon Football => new() { Name = "fa-football" };
        /// <summary>
        /// Faw Fork Knife icon.
        /// </summary>
        public static FontAwesomeIcon ForkKnife => new() { Name = "fa-fork-knife" };
        /// <summary>
        /// Faw Fork icon.
        /// </summary>
        public static FontAwesomeIcon Fork => new() { Name = "fa-fork" };
        /// <summary>
        /// Faw Forklift icon.
        /// </summary>
        public static FontAwesomeIcon Forklift => new() { Name = "fa-forklift" };
        /// <summary>
        /// Faw Fort icon.
        /// </summary>
        public static FontAwesomeIcon Fort => new() { Name = "fa-fort" };
        /// <summary>
        /// Faw Forward Fast icon.
        /// </summary>
        public static FontAwesomeIcon ForwardFast => new() { Name = "fa-forward-fast" };
        /// <summary>
        /// Faw Forward Step icon.
        /// </summary>
        public static FontAwesomeIcon ForwardStep => new() { Name = "fa-forward-step" };
        /// <summary>
        /// Faw Forward icon.
        /// </summary>
        public static FontAwesomeIcon Forward => new() { Name = "fa-forward" };
        /// <summary>
        /// Faw Frame icon.
        /// </summary>
        public static FontAwesomeIcon Frame => new() { Name = "fa-frame" };
        /// <summary>
        /// Faw Franc Sign icon.
        /// </summary>
        public static FontAwesomeIcon FrancSign => new() { Name = "fa-franc-sign" };
        /// <summary>
        /// Faw French Fries icon.
        /// </summary>
        public static FontAwesomeIcon FrenchFries => new() { Name = "fa-french-fries" };
        /// <summary>
        /// Faw Frog icon.
        /// </summary>
        public static FontAwesomeIcon Frog => new() { Name = "fa-frog" };
        /// <summary>
        /// Faw Function icon.
        /// </summary>
        public static FontAwesomeIcon Function => new() { Name = "fa-function" };
        /// <summary>
        /// Faw Futbol icon.
        /// </summary>
        public static FontAwesomeIcon Futbol => new() { Name = "fa-futbol" };
        /// <summary>
        /// Faw G icon.
        /// </summary>
        public static FontAwesomeIcon G => new() { Name = "fa-g" };
        /// <summary>
        /// Faw Galaxy icon.
        /// </summary>
        public static FontAwesomeIcon Galaxy => new() { Name = "fa-galaxy" };
        /// <summary>
        /// Faw Gallery Thumbnails icon.
        /// </summary>
        public static FontAwesomeIcon GalleryThumbnails => new() { Name = "fa-gallery-thumbnails" };
        /// <summary>
        /// Faw Game Board Simple icon.
        /// </summary>
        public static FontAwesomeIcon GameBoardSimple => new() { Name = "fa-game-board-simple" };
        /// <summary>
        /// Faw Game Board icon.
        /// </summary>
        public static FontAwesomeIcon GameBoard => new() { Name = "fa-game-board" };
        /// <summary>
        /// Faw Game Console Handheld Crank icon.
        /// </summary>
        public static FontAwesomeIcon GameConsoleHandheldCrank => new() { Name = "fa-game-console-handheld-crank" };
        /// <summary>
        /// Faw Game Console Handheld icon.
        /// </summary>
        public static FontAwesomeIcon GameConsoleHandheld => new() { Name = "fa-game-console-handheld" };
        /// <summary>
        /// Faw Gamepad Modern icon.
        /// </summary>
        public static FontAwesomeIcon GamepadModern => new() { Name = "fa-gamepad-modern" };
        /// <summary>
        /// Faw Gamepad icon.
        /// </summary>
        public static FontAwesomeIcon Gamepad => new() { Name = "fa-gamepad" };
        /// <summary>
        /// Faw Garage Car icon.
        /// </summary>
        public static FontAwesomeIcon GarageCar => new() { Name = "fa-garage-car" };
        /// <summary>
        /// Faw Garage Open icon.
        /// </summary>
        public static FontAwesomeIcon GarageOpen => new() { Name = "fa-garage-open" };
        /// <summary>
        /// Faw Garage icon.
        /// </summary>
        public static FontAwesomeIcon Garage => new() { Name = "fa-garage" };
        /// <summary>
        /// Faw Garlic icon.
        /// </summary>
        public static FontAwesomeIcon Garlic => new() { Name = "fa-garlic" };
        /// <summary>
        /// Faw Gas Pump Slash icon.
        /// </summary>
        public static FontAwesomeIcon GasPumpSlash => new() { Name = "fa-gas-pump-slash" };
        /// <summary>
        /// Faw Gas Pump icon.
        /// </summary>
        public static FontAwesomeIcon GasPump => new() { Name = "fa-gas-pump" };
        /// <summary>
        /// Faw Gauge Circle Bolt icon.
        /// </summary>
        public static FontAwesomeIcon GaugeCircleBolt => new() { Name = "fa-gauge-circle-bolt" };
        /// <summary>
        /// Faw Gauge Circle Minus icon.
        /// </summary>
        public static FontAwesomeIcon GaugeCircleMinus => new() { Name = "fa-gauge-circle-minus" };
        /// <summary>
        /// Faw Gauge Circle Plus icon.
        /// </summary>
        public static FontAwesomeIcon GaugeCirclePlus => new() { Name = "fa-gauge-circle-plus" };
        /// <summary>
        /// Faw Gauge High icon.
        /// </summary>
        public static FontAwesomeIcon GaugeHigh => new() { Name = "fa-gauge-high" };
        /// <summary>
        /// Faw Gauge Low icon.
        /// </summary>
        public static FontAwesomeIcon GaugeLow => new() { Name = "fa-gauge-low" };
        /// <summary>
        /// Faw Gauge Max icon.
        /// </summary>
        public static FontAwesomeIcon GaugeMax => new() { Name = "fa-gauge-max" };
        /// <summary>
        /// Faw Gauge Min icon.
        /// </summary>
        public static FontAwesomeIcon GaugeMin => new() { Name = "fa-gauge-min" };
        /// <summary>
        /// Faw Gauge Simple High icon.
        /// </summary>
        public static FontAwesomeIcon GaugeSimpleHigh => new() { Name = "fa-gauge-simple-high" };
        /// <summary>
        /// Faw Gauge Simple Low icon.
        /// </summary>
        public static FontAwesomeIcon GaugeSimpleLow => new() { Name = "fa-gauge-simple-low" };
        /// <summary>
        /// Faw Gauge Simple Max icon.
        /// </summary>
        public static FontAwesomeIcon GaugeSimpleMax => new() { Name = "fa-gauge-simple-max" };
        /// <summary>
        /// Faw Gauge Simple Min icon.
        /// </summary>
        public static FontAwesomeIcon GaugeSimpleMin => new() { Name = "fa-gauge-simple-min" };
        /// <summary>
        /// Faw Gauge Simple icon.
        /// </summary>
        public static FontAwesomeIcon GaugeSimple => new() { Name = "fa-gauge-simple" };
        /// <summary>
        /// Faw Gauge icon.
        /// </summary>
        public static FontAwesomeIcon Gauge => new() { Name = "fa-gauge" };
        /// <summary>
        /// Faw Gavel icon.
        /// </summary>
        public static FontAwesomeIcon Gavel => new() { Name = "fa-gavel" };
        /// <summary>
        /// Faw Gear Code icon.
        /// </summary>
        public static FontAwesomeIcon GearCode => new() { Name = "fa-gear-code" };
        /// <summary>
        /// Faw Gear Complex Code icon.
        /// </summary>
        public static FontAwesomeIcon GearComplexCode => new() { Name = "fa-gear-complex-code" };
        /// <summary>
        /// Faw Gear Complex icon.
        /// </summary>
        public static FontAwesomeIcon GearComplex => new() { Name = "fa-gear-complex" };
        /// <summary>
        /// Faw Gear icon.
        /// </summary>
        public static FontAwesomeIcon Gear => new() { Name = "fa-gear" };
        /// <summary>
        /// Faw Gears icon.
        /// </summary>
        public static FontAwesomeIcon Gears => new() { Name = "fa-gears" };
        /// <summary>
        /// Faw Gem icon.
        /// </summary>
        public static FontAwesomeIcon Gem => new() { Name = "fa-gem" };
        /// <summary>
        /// Faw Genderless icon.
        /// </summary>
        public static FontAwesomeIcon Genderless => new() { Name = "fa-genderless" };
        /// <summary>
        /// Faw Ghost icon.
        /// </summary>
        public static FontAwesomeIcon Ghost => new() { Name = "fa-ghost" };
        /// <summary>
        /// Faw Gif icon.
        /// </summary>
        public static FontAwesomeIcon Gif => new() { Name = "fa-gif" };
        /// <summary>
        /// Faw Gift Card icon.
        /// </summary>
        public static FontAwesomeIcon GiftCard => new() { Name = "fa-gift-card" };
        /// <summary>
        /// Faw Gift icon.
        /// </summary>
        public static FontAwesomeIcon Gift => new() { Name = "fa-gift" };
        /// <summary>
        /// Faw Gifts icon.
        /// </summary>
        public static FontAwesomeIcon Gifts => new() { Name = "fa-gifts" };
        /// <summary>
        /// Faw Gingerbread Man icon.
        /// </summary>
        public static FontAwesomeIcon GingerbreadMan => new() { Name = "fa-gingerbread-man" };
        /// <summary>
        /// Faw Glass Citrus icon.
        /// </summary>
        public static FontAwesomeIcon GlassCitrus => new() { Name = "fa-glass-citrus" };
        /// <summary>
        /// Faw Glass Empty icon.
        /// </summary>
        public static FontAwesomeIcon GlassEmpty => new() { Name = "fa-glass-empty" };
        /// <summary>
        /// Faw Glass Half icon.
        /// </summary>
        public static FontAwesomeIcon GlassHalf => new() { Name = "fa-glass-half" };
        /// <summary>
        /// Faw Glass Water Droplet icon.
        /// </summary>
        public static FontAwesomeIcon GlassWaterDroplet => new() { Name = "fa-glass-water-droplet" };
        /// <summary>
        /// Faw Glass Water icon.
        /// </summary>
        public static FontAwesomeIcon GlassWater => new() { Name = "fa-glass-water" };
        /// <summary>
        /// Faw Glass icon.
        /// </summary>
        public static FontAwesomeIcon Glass => new() { Name = "fa-glass" };
        /// <summary>
        /// Faw Glasses Round icon.
        /// </summary>
        public static FontAwesomeIcon GlassesRound => new() { Name = "fa-glasses-round" };
        /// <summary>
        /// Faw Glasses icon.
        /// </summary>
        public static FontAwesomeIcon Glasses => new() { Name = "fa-glasses" };
        /// <summary>
        /// Faw Globe Pointer icon.
        /// </summary>
        public static FontAwesomeIcon GlobePointer => new() { Name = "fa-globe-pointer" };
        /// <summary>
        /// Faw Globe Snow icon.
        /// </summary>
        public static FontAwesomeIcon GlobeSnow => new() { Name = "fa-globe-snow" };
        /// <summary>
        /// Faw Globe Stand icon.
        /// </summary>
        public static FontAwesomeIcon GlobeStand => new() { Name = "fa-globe-stand" };
        /// <summary>
        /// Faw Globe icon.
        /// </summary>
        public static FontAwesomeIcon Globe => new() { Name = "fa-globe" };
        /// <summary>
        /// Faw Goal Net icon.
        /// </summary>
        public static FontAwesomeIcon GoalNet => new() { Name = "fa-goal-net" };
        /// <summary>
        /// Faw Golf Ball Tee icon.
        /// </summary>
        public static FontAwesomeIcon GolfBallTee => new() { Name = "fa-golf-ball-tee" };
        /// <summary>
        /// Faw Golf Club icon.
        /// </summary>
        public static FontAwesomeIcon GolfClub => new() { Name = "fa-golf-club" };
        /// <summary>
        /// Faw Golf Flag Hole icon.
        /// </summary>
        public static FontAwesomeIcon GolfFlagHole => new() { Name = "fa-golf-flag-hole" };
        /// <summary>
        /// Faw Gopuram icon.
        /// </summary>
        public static FontAwesomeIcon Gopuram => new() { Name = "fa-gopuram" };
        /// <summary>
        /// Faw Graduation Cap icon.
        /// </summary>
        public static FontAwesomeIcon GraduationCap => new() { Name = "fa-graduation-cap" };
        /// <summary>
        /// Faw Gramophone icon.
        /// </summary>
        public static FontAwesomeIcon Gramophone => new() { Name = "fa-gramophone" };
        /// <summary>
        /// Faw Grapes icon.
        /// </summary>
        public static FontAwesomeIcon Grapes => new() { Name = "fa-grapes" };
        /// <summary>
        /// Faw Grate Droplet icon.
        /// </summary>
        public static FontAwesomeIcon GrateDroplet => new() { Name = "fa-grate-droplet" };
        /// <summary>
        /// Faw Grate icon.
        /// </summary>
        public static FontAwesomeIcon Grate => new() { Name = "fa-grate" };
        /// <summary>
        /// Faw Greater Than Equal icon.
        /// </summary>
        public static FontAwesomeIcon GreaterThanEqual => new() { Name = "fa-greater-than-equal" };
        /// <summary>
        /// Faw Greater Than icon.
        /// </summary>
        public static FontAwesomeIcon GreaterThan => new() { Name = "fa-greater-than" };
        /// <summary>
        /// Faw Grid 2 Plus icon.
        /// </summary>
        public static FontAwesomeIcon Grid2Plus => new() { Name = "fa-grid-2-plus" };
        /// <summary>
        /// Faw Grid 2 icon.
        /// </summary>
        public static FontAwesomeIcon Grid2 => new() { Name = "fa-grid-2" };
        /// <summary>
        /// Faw Grid 4 icon.
        /// </summary>
        public static FontAwesomeIcon Grid4 => new() { Name = "fa-grid-4" };
        /// <summary>
        /// Faw Grid 5 icon.
        /// </summary>
        public static FontAwesomeIcon Grid5 => new() { Name = "fa-grid-5" };
        /// <summary>
        /// Faw Grid Dividers icon.
        /// </summary>
        public static FontAwesomeIcon GridDividers => new() { Name = "fa-grid-dividers" };
        /// <summary>
        /// Faw Grid Horizontal icon.
        /// </summary>
        public static FontAwesomeIcon GridHorizontal => new() { Name = "fa-grid-horizontal" };
        /// <summary>
        /// Faw Grid Round 2 Plus icon.
        /// </summary>
        public static FontAwesomeIcon GridRound2Plus => new() { Name = "fa-grid-round-2-plus" };
        /// <summary>
        /// Faw Grid Round 2 icon.
        /// </summary>
        public static FontAwesomeIcon GridRound2 => new() { Name = "fa-grid-round-2" };
        /// <summary>
        /// Faw Grid Round 4 icon.
        /// </summary>
        public static FontAwesomeIcon GridRound4 => new() { Name = "fa-grid-round-4" };
        /// <summary>
        /// Faw Grid Round 5 icon.
        /// </summary>
        public static FontAwesomeIcon GridRound5 => new() { Name = "fa-grid-round-5" };
        /// <summary>
        /// Faw Grid Round icon.
        /// </summary>
        public static FontAwesomeIcon GridRound => new() { Name = "fa-grid-round" };
        /// <summary>
        /// Faw Grid icon.
        /// </summary>
        public static FontAwesomeIcon Grid => new() { Name = "fa-grid" };
        /// <summary>
        /// Faw Grill Fire icon.
        /// </summary>
        public static FontAwesomeIcon GrillFire => new() { Name = "fa-grill-fire" };
        /// <summary>
        /// Faw Grill Hot icon.
        /// </summary>
        public static FontAwesomeIcon GrillHot => new() { Name = "fa-grill-hot" };
        /// <summary>
        /// Faw Grill icon.
        /// </summary>
        public static FontAwesomeIcon Grill => new() { Name = "fa-grill" };
        /// <summary>
        /// Faw Grip Dots Vertical icon.
        /// </summary>
        public static FontAwesomeIcon GripDotsVertical => new() { Name = "fa-grip-dots-vertical" };
        /// <summary>
        /// Faw Grip Dots icon.
        /// </summary>
        public static FontAwesomeIcon GripDots => new() { Name = "fa-grip-dots" };
        /// <summary>
        /// Faw Grip Lines Vertical icon.
        /// </summary>
        public static FontAwesomeIcon GripLinesVertical => new() { Name = "fa-grip-lines-vertical" };
        /// <summary>
        /// Faw Grip Lines icon.
        /// </summary>
        public static FontAwesomeIcon GripLines => new() { Name = "fa-grip-lines" };
        /// <summary>
        /// Faw Grip Vertical icon.
        /// </summary>
        public static FontAwesomeIcon GripVertical => new() { Name = "fa-grip-vertical" };
        /// <summary>
        /// Faw Grip icon.
        /// </summary>
        public static FontAwesomeIcon Grip => new() { Name = "fa-grip" };
        /// <summary>
        /// Faw Group Arrows Rotate icon.
        /// </summary>
        public static FontAwesomeIcon GroupArrowsRotate => new() { Name = "fa-group-arrows-rotate" };
        /// <summary>
        /// Faw Guarani Sign icon.
        /// </summary>
        public static FontAwesomeIcon GuaraniSign => new() { Name = "fa-guarani-sign" };
        /// <summary>
        /// Faw Guitar Electric icon.
        /// </summary>
        public static FontAwesomeIcon GuitarElectric => new() { Name = "fa-guitar-electric" };
        /// <summary>
        /// Faw Guitar icon.
        /// </summary>
        public static FontAwesomeIcon Guitar => new() { Name = "fa-guitar" };

    }
}
