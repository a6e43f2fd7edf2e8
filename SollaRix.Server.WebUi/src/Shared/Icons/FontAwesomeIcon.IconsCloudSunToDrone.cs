using Havit.Blazor.Components.Web;

namespace SollaRix.Server.WebUi.Shared.Icons;
public partial class FontAwesomeIcon : IconBase
{

    /// <summary>
    /// Icon "cloud sun"
    /// </summary>
    public static FontAwesomeIcon CloudSun => new FontAwesomeIcon { Name = "fa-cloud-sun", };

    /// <summary>
    /// Icon "cloud word"
    /// </summary>
    public static FontAwesomeIcon CloudWord => new FontAwesomeIcon { Name = "fa-cloud-word", };

    /// <summary>
    /// Icon "cloud xmark"
    /// </summary>
    public static FontAwesomeIcon CloudXmark => new FontAwesomeIcon { Name = "fa-cloud-xmark", };

    /// <summary>
    /// Icon "cloud"
    /// </summary>
    public static FontAwesomeIcon Cloud => new FontAwesomeIcon { Name = "fa-cloud", };

    /// <summary>
    /// Icon "clouds moon"
    /// </summary>
    public static FontAwesomeIcon CloudsMoon => new FontAwesomeIcon { Name = "fa-clouds-moon", };

    /// <summary>
    /// Icon "clouds sun"
    /// </summary>
    public static FontAwesomeIcon CloudsSun => new FontAwesomeIcon { Name = "fa-clouds-sun", };

    /// <summary>
    /// Icon "clouds"
    /// </summary>
    public static FontAwesomeIcon Clouds => new FontAwesomeIcon { Name = "fa-clouds", };

    /// <summary>
    /// Icon "Clover"
    /// </summary>
    public static FontAwesomeIcon Clover => new FontAwesomeIcon { Name = "fa-clover", };

    /// <summary>
    /// Icon "Club"
    /// </summary>
    public static FontAwesomeIcon Club => new FontAwesomeIcon { Name = "fa-club", };

    /// <summary>
    /// Icon "Coconut"
    /// </summary>
    public static FontAwesomeIcon Coconut => new FontAwesomeIcon { Name = "fa-coconut", };

    /// <summary>
    /// Icon "Code branch"
    /// </summary>
    public static FontAwesomeIcon CodeBranch => new FontAwesomeIcon { Name = "fa-code-branch", };

    /// <summary>
    /// Icon "Code commit"
    /// </summary>
    public static FontAwesomeIcon CodeCommit => new FontAwesomeIcon { Name = "fa-code-commit", };

    /// <summary>
    /// Icon "Code compare"
    /// </summary>
    public static FontAwesomeIcon CodeCompare => new FontAwesomeIcon { Name = "fa-code-compare", };

    /// <summary>
    /// Icon "Code fork"
    /// </summary>
    public static FontAwesomeIcon CodeFork => new FontAwesomeIcon { Name = "fa-code-fork", };

    /// <summary>
    /// Icon "Code merge"
    /// </summary>
    public static FontAwesomeIcon CodeMerge => new FontAwesomeIcon { Name = "fa-code-merge", };

    /// <summary>
    /// Icon "Code pull-request-closed"
    /// </summary>
    public static FontAwesomeIcon CodePullRequestClosed => new FontAwesomeIcon { Name = "fa-code-pull-request-closed", };

    /// <summary>
    /// Icon "Code pull-request-draft"
    /// </summary>
    public static FontAwesomeIcon CodePullRequestDraft => new FontAwesomeIcon { Name = "fa-code-pull-request-draft", };

    /// <summary>
    /// Icon "Code pull-request"
    /// </summary>
    public static FontAwesomeIcon CodePullRequest => new FontAwesomeIcon { Name = "fa-code-pull-request", };

    /// <summary>
    /// Icon "Code simple"
    /// </summary>
    public static FontAwesomeIcon CodeSimple => new FontAwesomeIcon { Name = "fa-code-simple", };

    /// <summary>
    /// Icon "Code"
    /// </summary>
    public static FontAwesomeIcon Code => new FontAwesomeIcon { Name = "fa-code", };

    /// <summary>
    /// Icon "Coffee bean"
    /// </summary>
    public static FontAwesomeIcon CoffeeBean => new FontAwesomeIcon { Name = "fa-coffee-bean", };

    /// <summary>
    /// Icon "Coffee beans"
    /// </summary>
    public static FontAwesomeIcon CoffeeBeans => new FontAwesomeIcon { Name = "fa-coffee-beans", };

    /// <summary>
    /// Icon "Coffee pot"
    /// </summary>
    public static FontAwesomeIcon CoffeePot => new FontAwesomeIcon { Name = "fa-coffee-pot", };

    /// <summary>
    /// Icon "Coffin cross"
    /// </summary>
    public static FontAwesomeIcon CoffinCross => new FontAwesomeIcon { Name = "fa-coffin-cross", };

    /// <summary>
    /// Icon "Coffin"
    /// </summary>
    public static FontAwesomeIcon Coffin => new FontAwesomeIcon { Name = "fa-coffin", };

    /// <summary>
    /// Icon "Coin blank"
    /// </summary>
    public static FontAwesomeIcon CoinBlank => new FontAwesomeIcon { Name = "fa-coin-blank", };

    /// <summary>
    /// Icon "Coin front"
    /// </summary>
    public static FontAwesomeIcon CoinFront => new FontAwesomeIcon { Name = "fa-coin-front", };

    /// <summary>
    /// Icon "Coin vertical"
    /// </summary>
    public static FontAwesomeIcon CoinVertical => new FontAwesomeIcon { Name = "fa-coin-vertical", };

    /// <summary>
    /// Icon "Coin"
    /// </summary>
    public static FontAwesomeIcon Coin => new FontAwesomeIcon { Name = "fa-coin", };

    /// <summary>
    /// Icon "Coins"
    /// </summary>
    public static FontAwesomeIcon Coins => new FontAwesomeIcon { Name = "fa-coins", };

    /// <summary>
    /// Icon "Colon sign"
    /// </summary>
    public static FontAwesomeIcon ColonSign => new FontAwesomeIcon { Name = "fa-colon-sign", };

    /// <summary>
    /// Icon "Colon"
    /// </summary>
    public static FontAwesomeIcon Colon => new FontAwesomeIcon { Name = "fa-colon", };

    /// <summary>
    /// Icon "Columns 3"
    /// </summary>
    public static FontAwesomeIcon Columns3 => new FontAwesomeIcon { Name = "fa-columns-3", };

    /// <summary>
    /// Icon "Comet"
    /// </summary>
    public static FontAwesomeIcon Comet => new FontAwesomeIcon { Name = "fa-comet", };

    /// <summary>
    /// Icon "Comma"
    /// </summary>
    public static FontAwesomeIcon Comma => new FontAwesomeIcon { Name = "fa-comma", };

    /// <summary>
    /// Icon "Command"
    /// </summary>
    public static FontAwesomeIcon Command => new FontAwesomeIcon { Name = "fa-command", };

    /// <summary>
    /// Icon "Comment-arrow-down"
    /// </summary>
    public static FontAwesomeIcon CommentArrowDown => new FontAwesomeIcon { Name = "fa-comment-arrow-down", };

    /// <summary>
    /// Icon "Comment-arrow-up-right"
    /// </summary>
    public static FontAwesomeIcon CommentArrowUpRight => new FontAwesomeIcon { Name = "fa-comment-arrow-up-right", };

    /// <summary>
    /// Icon "Comment-arrow-up"
    /// </summary>
    public static FontAwesomeIcon CommentArrowUp => new FontAwesomeIcon { Name = "fa-comment-arrow-up", };

    /// <summary>
    /// Icon "Comment captions"
    /// </summary>
    public static FontAwesomeIcon CommentCaptions => new FontAwesomeIcon { Name = "fa-comment-captions", };

    /// <summary>
    /// Icon "Comment check"
    /// </summary>
    public static FontAwesomeIcon CommentCheck => new FontAwesomeIcon { Name = "fa-comment-check", };

    /// <summary>
    /// Icon "Comment code"
    /// </summary>
    public static FontAwesomeIcon CommentCode => new FontAwesomeIcon { Name = "fa-comment-code", };

    /// <summary>
    /// Icon "Comment dollar"
    /// </summary>
    public static FontAwesomeIcon CommentDollar => new FontAwesomeIcon { Name = "fa-comment-dollar", };

    /// <summary>
    /// Icon "Comment dots"
    /// </summary>
    public static FontAwesomeIcon CommentDots => new FontAwesomeIcon { Name = "fa-comment-dots", };

    /// <summary>
    /// Icon "Comment exclamation"
    /// </summary>
    public static FontAwesomeIcon CommentExclamation => new FontAwesomeIcon { Name = "fa-comment-exclamation", };

    /// <summary>
    /// Icon "Comment heart"
    /// </summary>
    public static FontAwesomeIcon CommentHeart => new FontAwesomeIcon { Name = "fa-comment-heart", };

    /// <summary>
    /// Icon "Comment image"
    /// </summary>
    public static FontAwesomeIcon CommentImage => new FontAwesomeIcon { Name = "fa-comment-image", };

    /// <summary>
    /// Icon "Comment lines"
    /// </summary>
    public static FontAwesomeIcon CommentLines => new FontAwesomeIcon { Name = "fa-comment-lines", };

    /// <summary>
    /// Icon "Comment medical"
    /// </summary>
    public static FontAwesomeIcon CommentMedical => new FontAwesomeIcon { Name = "fa-comment-medical", };

    /// <summary>
    /// Icon "Comment middle-top"
    /// </summary>
    public static FontAwesomeIcon CommentMiddleTop => new FontAwesomeIcon { Name = "fa-comment-middle-top", };

    /// <summary>
    /// Icon "Comment middle"
    /// </summary>
    public static FontAwesomeIcon CommentMiddle => new FontAwesomeIcon { Name = "fa-comment-middle", };

    /// <summary>
    /// Icon "Comment minus"
    /// </summary>
    public static FontAwesomeIcon CommentMinus => new FontAwesomeIcon { Name = "fa-comment-minus", };

    /// <summary>
    /// Icon "Comment music"
    /// </summary>
    public static FontAwesomeIcon CommentMusic => new FontAwesomeIcon { Name = "fa-comment-music", };

    /// <summary>
    /// Icon "Comment pen"
    /// </summary>
    public static FontAwesomeIcon CommentPen => new FontAwesomeIcon { Name = "fa-comment-pen", };

    /// <summary>
    /// Icon "Comment plus"
    /// </summary>
    public static FontAwesomeIcon CommentPlus => new FontAwesomeIcon { Name = "fa-comment-plus", };

    /// <summary>
    /// Icon "Comment question"
    /// </summary>
    public static FontAwesomeIcon CommentQuestion => new FontAwesomeIcon { Name = "fa-comment-question", };

    /// <summary>
    /// Icon "Comment quote"
    /// </summary>
    public static FontAwesomeIcon CommentQuote => new FontAwesomeIcon { Name = "fa-comment-quote", };

    /// <summary>
    /// Icon "Comment slash"
    /// </summary>
    public static FontAwesomeIcon CommentSlash => new FontAwesomeIcon { Name = "fa-comment-slash", };

    /// <summary>
    /// Icon "Comment smile"
    /// </summary>
    public static FontAwesomeIcon CommentSmile => new FontAwesomeIcon { Name = "fa-comment-smile", };

    /// <summary>
    /// Icon "Comment sms"
    /// </summary>
    public static FontAwesomeIcon CommentSms => new FontAwesomeIcon { Name = "fa-comment-sms", };

    /// <summary>
    /// Icon "Comment text"
    /// </summary>
    public static FontAwesomeIcon CommentText => new FontAwesomeIcon { Name = "fa-comment-text", };

    /// <summary>
    /// Icon "Comment xmark"
    /// </summary>
    public static FontAwesomeIcon CommentXmark => new FontAwesomeIcon { Name = "fa-comment-xmark", };

    /// <summary>
    /// Icon "Comment"
    /// </summary>
    public static FontAwesomeIcon Comment => new FontAwesomeIcon { Name = "fa-comment", };

    /// <summary>
    /// Icon "Comments dollar"
    /// </summary>
    public static FontAwesomeIcon CommentsDollar => new FontAwesomeIcon { Name = "fa-comments-dollar", };

    /// <summary>
    /// Icon "Comments question check"
    /// </summary>
    public static FontAwesomeIcon CommentsQuestionCheck => new FontAwesomeIcon { Name = "fa-comments-question-check", };

    /// <summary>
    /// Icon "Comments question"
    /// </summary>
    public static FontAwesomeIcon CommentsQuestion => new FontAwesomeIcon { Name = "fa-comments-question", };

    /// <summary>
    /// Icon "Comments"
    /// </summary>
    public static FontAwesomeIcon Comments => new FontAwesomeIcon { Name = "fa-comments", };

    /// <summary>
    /// Icon "Compact disc"
    /// </summary>
    public static FontAwesomeIcon CompactDisc => new FontAwesomeIcon { Name = "fa-compact-disc", };

    /// <summary>
    /// Icon "Compass drafting"
    /// </summary>
    public static FontAwesomeIcon CompassDrafting => new FontAwesomeIcon { Name = "fa-compass-drafting", };

    /// <summary>
    /// Icon "Compass slash"
    /// </summary>
    public static FontAwesomeIcon CompassSlash => new FontAwesomeIcon { Name = "fa-compass-slash", };

    /// <summary>
    /// Icon "Compass"
    /// </summary>
    public static FontAwesomeIcon Compass => new FontAwesomeIcon { Name = "fa-compass", };

    /// <summary>
    /// Icon "Compress-wide"
    /// </summary>
    public static FontAwesomeIcon CompressWide => new FontAwesomeIcon { Name = "fa-compress-wide", };

    /// <summary>
    /// Icon "Compress"
    /// </summary>
    public static FontAwesomeIcon Compress => new FontAwesomeIcon { Name = "fa-compress", };

    /// <summary>
    /// Icon "Computer-classic"
    /// </summary>
    public static FontAwesomeIcon ComputerClassic => new FontAwesomeIcon { Name = "fa-computer-classic", };

    /// <summary>
    /// Icon "Computer-mouse-scrollwheel"
    /// </summary>
    public static FontAwesomeIcon ComputerMouseScrollwheel => new FontAwesomeIcon { Name = "fa-computer-mouse-scrollwheel", };

    /// <summary>
    /// Icon "Computer-mouse"
    /// </summary>
    public static FontAwesomeIcon ComputerMouse => new FontAwesomeIcon { Name = "fa-computer-mouse", };

    /// <summary>
    /// Icon "Computer-speaker"
    /// </summary>
    public static FontAwesomeIcon ComputerSpeaker => new FontAwesomeIcon { Name = "fa-computer-speaker", };

    /// <summary>
    /// Icon "Computer"
    /// </summary>
    public static FontAwesomeIcon Computer => new FontAwesomeIcon { Name = "fa-computer", };

    /// <summary>
    /// Icon "Container-storage"
    /// </summary>
    public static FontAwesomeIcon ContainerStorage => new FontAwesomeIcon { Name = "fa-container-storage", };

    /// <summary>
    /// Icon "Conveyor-belt-arm"
    /// </summary>
    public static FontAwesomeIcon ConveyorBeltArm => new FontAwesomeIcon { Name = "fa-conveyor-belt-arm", };

    /// <summary>
    /// Icon "Conveyor-belt-boxes"
    /// </summary>
    public static FontAwesomeIcon ConveyorBeltBoxes => new FontAwesomeIcon { Name = "fa-conveyor-belt-boxes", };

    /// <summary>
    /// Icon "Conveyor-belt-empty"
    /// </summary>
    public static FontAwesomeIcon ConveyorBeltEmpty => new FontAwesomeIcon { Name = "fa-conveyor-belt-empty", };

    /// <summary>
    /// Icon "Conveyor-belt"
    /// </summary>
    public static FontAwesomeIcon ConveyorBelt => new FontAwesomeIcon { Name = "fa-conveyor-belt", };

    /// <summary>
    /// Icon "Cookie-bite"
    /// </summary>
    public static FontAwesomeIcon CookieBite => new FontAwesomeIcon { Name = "fa-cookie-bite", };

    /// <summary>
    /// Icon "Cookie"
    /// </summary>
    public static FontAwesomeIcon Cookie => new FontAwesomeIcon { Name = "fa-cookie", };

    /// <summary>
    /// Icon "Copy"
    /// </summary>
    public static FontAwesomeIcon Copy => new FontAwesomeIcon { Name = "fa-copy", };

    /// <summary>
    /// Icon "Copyright"
    /// </summary>
    public static FontAwesomeIcon Copyright => new FontAwesomeIcon { Name = "fa-copyright", };

    /// <summary>
    /// Icon "Corn"
    /// </summary>
    public static FontAwesomeIcon Corn => new FontAwesomeIcon { Name = "fa-corn", };

    /// <summary>
    /// Icon "Corner"
    /// </summary>
    public static FontAwesomeIcon Corner => new FontAwesomeIcon { Name = "fa-corner", };

    /// <summary>
    /// Icon "Couch"
    /// </summary>
    public static FontAwesomeIcon Couch => new FontAwesomeIcon { Name = "fa-couch", };

    /// <summary>
    /// Icon "Cow"
    /// </summary>
    public static FontAwesomeIcon Cow => new FontAwesomeIcon { Name = "fa-cow", };

    /// <summary>
    /// Icon "Cowbell-circle-plus"
    /// </summary>
    public static FontAwesomeIcon CowbellCirclePlus => new FontAwesomeIcon { Name = "fa-cowbell-circle-plus", };

    /// <summary>
    /// Icon "Cowbell"
    /// </summary>
    public static FontAwesomeIcon Cowbell => new FontAwesomeIcon { Name = "fa-cowbell", };

    /// <summary>
    /// Icon "Crab"
    /// </summary>
    public static FontAwesomeIcon Crab => new FontAwesomeIcon { Name = "fa-crab", };

    /// <summary>
    /// Icon "Crate-apple"
    /// </summary>
    public static FontAwesomeIcon CrateApple => new FontAwesomeIcon { Name = "fa-crate-apple", };

    /// <summary>
    /// Icon "Crate-empty"
    /// </summary>
    public static FontAwesomeIcon CrateEmpty => new FontAwesomeIcon { Name = "fa-crate-empty", };

    /// <summary>
    /// Icon "Credit-card-blank"
    /// </summary>
    public static FontAwesomeIcon CreditCardBlank => new FontAwesomeIcon { Name = "fa-credit-card-blank", };

    /// <summary>
    /// Icon "Credit-card-front"
    /// </summary>
    public static FontAwesomeIcon CreditCardFront => new FontAwesomeIcon { Name = "fa-credit-card-front", };

    /// <summary>
    /// Icon "Credit-card"
    /// </summary>
    public static FontAwesomeIcon CreditCard => new FontAwesomeIcon { Name = "fa-credit-card", };

    /// <summary>
    /// Icon "Cricket-bat-ball"
    /// </summary>
    public static FontAwesomeIcon CricketBatBall => new FontAwesomeIcon { Name = "fa-cricket-bat-ball", };

    /// <summary>
    /// Icon "Croissant"
    /// </summary>
    public static FontAwesomeIcon Croissant => new FontAwesomeIcon { Name = "fa-croissant", };

    /// <summary>
    /// Icon "Crop-simple"
    /// </summary>
    public static FontAwesomeIcon CropSimple => new FontAwesomeIcon { Name = "fa-crop-simple", };

    /// <summary>
    /// Icon "Crop"
    /// </summary>
    public static FontAwesomeIcon Crop => new FontAwesomeIcon { Name = "fa-crop", };

    /// <summary>
    /// Icon "Cross"
    /// </summary>
    public static FontAwesomeIcon Cross => new FontAwesomeIcon { Name = "fa-cross", };

    /// <summary>
    /// Icon "Crosshairs-simple"
    /// </summary>
    public static FontAwesomeIcon CrosshairsSimple => new FontAwesomeIcon { Name = "fa-crosshairs-simple", };

    /// <summary>
    /// Icon "Crosshairs"
    /// </summary>
    public static FontAwesomeIcon Crosshairs => new FontAwesomeIcon { Name = "fa-crosshairs", };

    /// <summary>
    /// Icon "Crow"
    /// </summary>
    public static FontAwesomeIcon Crow => new FontAwesomeIcon { Name = "fa-crow", };

    /// <summary>
    /// Icon "Crown"
    /// </summary>
    public static FontAwesomeIcon Crown => new FontAwesomeIcon { Name = "fa-crown", };

    /// <summary>
    /// Icon "Crutch"
    /// </summary>
    public static FontAwesomeIcon Crutch => new FontAwesomeIcon { Name = "fa-crutch", };

    /// <summary>
    /// Icon "Crutches"
    /// </summary>
    public static FontAwesomeIcon Crutches => new FontAwesomeIcon { Name = "fa-crutches", };

    /// <summary>
    /// Icon "Cruzeiro-sign"
    /// </summary>
    public static FontAwesomeIcon CruzeiroSign => new FontAwesomeIcon { Name = "fa-cruzeiro-sign", };

    /// <summary>
    /// Icon "Crystal-ball"
    /// </summary>
    public static FontAwesomeIcon CrystalBall => new FontAwesomeIcon { Name = "fa-crystal-ball", };

    /// <summary>
    /// Icon "Cube"
    /// </summary>
    public static FontAwesomeIcon Cube => new FontAwesomeIcon { Name = "fa-cube", };

    /// <summary>
    /// Icon "Cubes-stacked"
    /// </summary>
    public static FontAwesomeIcon CubesStacked => new FontAwesomeIcon { Name = "fa-cubes-stacked", };

    /// <summary>
    /// Icon "Cubes"
    /// </summary>
    public static FontAwesomeIcon Cubes => new FontAwesomeIcon { Name = "fa-cubes", };

    /// <summary>
    /// Icon "Cucumber"
    /// </summary>
    public static FontAwesomeIcon Cucumber => new FontAwesomeIcon { Name = "fa-cucumber", };

    /// <summary>
    /// Icon "Cup-straw-swoosh"
    /// </summary>
    public static FontAwesomeIcon CupStrawSwoosh => new FontAwesomeIcon { Name = "fa-cup-straw-swoosh", };

    /// <summary>
    /// Icon "Cup-straw"
    /// </summary>
    public static FontAwesomeIcon CupStraw => new FontAwesomeIcon { Name = "fa-cup-straw", };

    /// <summary>
    /// Icon "Cup-togo"
    /// </summary>
    public static FontAwesomeIcon CupTogo => new FontAwesomeIcon { Name = "fa-cup-togo", };

    /// <summary>
    /// Icon "Cupcake"
    /// </summary>
    public static FontAwesomeIcon Cupcake => new FontAwesomeIcon { Name = "fa-cupcake", };

    /// <summary>
    /// Icon "Curling-stone"
    /// </summary>
    public static FontAwesomeIcon CurlingStone => new FontAwesomeIcon { Name = "fa-curling-stone", };

    /// <summary>
    /// Icon "Custard"
    /// </summary>
    public static FontAwesomeIcon Custard => new FontAwesomeIcon { Name = "fa-custard", };

    /// <summary>
    /// Icon "D"
    /// </summary>
    public static FontAwesomeIcon D => new FontAwesomeIcon { Name = "fa-d", };

    /// <summary>
    /// Icon "Dagger"
    /// </summary>
    public static FontAwesomeIcon Dagger => new FontAwesomeIcon { Name = "fa-dagger", };

    /// <summary>
    /// Icon "Dash"
    /// </summary>
    public static FontAwesomeIcon Dash => new FontAwesomeIcon { Name = "fa-dash", };

    /// <summary>
    /// Icon "Database"
    /// </summary>
    public static FontAwesomeIcon Database => new FontAwesomeIcon { Name = "fa-database", };

    /// <summary>
    /// Icon "Deer-rudolph"
    /// </summary>
    public static FontAwesomeIcon DeerRudolph => new FontAwesomeIcon { Name = "fa-deer-rudolph", };

    /// <summary>
    /// Icon "Deer"
    /// </summary>
    public static FontAwesomeIcon Deer => new FontAwesomeIcon { Name = "fa-deer", };

    /// <summary>
    /// Icon "Delete-left"
    /// </summary>
    public static FontAwesomeIcon DeleteLeft => new FontAwesomeIcon { Name = "fa-delete-left", };

    /// <summary>
    /// Icon "Delete-right"
    /// </summary>
    public static FontAwesomeIcon DeleteRight => new FontAwesomeIcon { Name = "fa-delete-right", };

    /// <summary>
    /// Icon "Democrat"
    /// </summary>
    public static FontAwesomeIcon Democrat => new FontAwesomeIcon { Name = "fa-democrat", };

    /// <summary>
    /// Icon "Desktop-arrow-down"
    /// </summary>
    public static FontAwesomeIcon DesktopArrowDown => new FontAwesomeIcon { Name = "fa-desktop-arrow-down", };

    /// <summary>
    /// Icon "Desktop"
    /// </summary>
    public static FontAwesomeIcon Desktop => new FontAwesomeIcon { Name = "fa-desktop", };

    /// <summary>
    /// Icon "Dharmachakra"
    /// </summary>
    public static FontAwesomeIcon Dharmachakra => new FontAwesomeIcon { Name = "fa-dharmachakra", };

    /// <summary>
    /// Icon "Diagram-cells"
    /// </summary>
    public static FontAwesomeIcon DiagramCells => new FontAwesomeIcon { Name = "fa-diagram-cells", };

    /// <summary>
    /// Icon "Diagram-lean-canvas"
    /// </summary>
    public static FontAwesomeIcon DiagramLeanCanvas => new FontAwesomeIcon { Name = "fa-diagram-lean-canvas", };

    /// <summary>
    /// Icon "Diagram-nested"
    /// </summary>
    public static FontAwesomeIcon DiagramNested => new FontAwesomeIcon { Name = "fa-diagram-nested", };

    /// <summary>
    /// Icon "Diagram-next"
    /// </summary>
    public static FontAwesomeIcon DiagramNext => new FontAwesomeIcon { Name = "fa-diagram-next", };

    /// <summary>
    /// Icon "Diagram-predecessor"
    /// </summary>
    public static FontAwesomeIcon DiagramPredecessor => new FontAwesomeIcon { Name = "fa-diagram-predecessor", };

    /// <summary>
    /// Icon "Diagram-previous"
    /// </summary>
    public static FontAwesomeIcon DiagramPrevious => new FontAwesomeIcon { Name = "fa-diagram-previous", };

    /// <summary>
    /// Icon "Diagram-project"
    /// </summary>
    public static FontAwesomeIcon DiagramProject => new FontAwesomeIcon { Name = "fa-diagram-project", };

    /// <summary>
    /// Icon "Diagram-sankey"
    /// </summary>
    public static FontAwesomeIcon DiagramSankey => new FontAwesomeIcon { Name = "fa-diagram-sankey", };

    /// <summary>
    /// Icon "Diagram-subtask"
    /// </summary>
    public static FontAwesomeIcon DiagramSubtask => new FontAwesomeIcon { Name = "fa-diagram-subtask", };

    /// <summary>
    /// Icon "Diagram-successor"
    /// </summary>
    public static FontAwesomeIcon DiagramSuccessor => new FontAwesomeIcon { Name = "fa-diagram-successor", };

    /// <summary>
    /// Icon "Diagram-venn"
    /// </summary>
    public static FontAwesomeIcon DiagramVenn => new FontAwesomeIcon { Name = "fa-diagram-venn", };

    /// <summary>
    /// Icon "Dial-high"
    /// </summary>
    public static FontAwesomeIcon DialHigh => new FontAwesomeIcon { Name = "fa-dial-high", };

    /// <summary>
    /// Icon "Dial-low"
    /// </summary>
    public static FontAwesomeIcon DialLow => new FontAwesomeIcon { Name = "fa-dial-low", };

    /// <summary>
    /// Icon "Dial-max"
    /// </summary>
    public static FontAwesomeIcon DialMax => new FontAwesomeIcon { Name = "fa-dial-max", };

    /// <summary>
    /// Icon "Dial-med-low"
    /// </summary>
    public static FontAwesomeIcon DialMedLow => new FontAwesomeIcon { Name = "fa-dial-med-low", };

    /// <summary>
    /// Icon "Dial-med"
    /// </summary>
    public static FontAwesomeIcon DialMed => new FontAwesomeIcon { Name = "fa-dial-med", };

    /// <summary>
    /// Icon "Dial-min"
    /// </summary>
    public static FontAwesomeIcon DialMin => new FontAwesomeIcon { Name = "fa-dial-min", };

    /// <summary>
    /// Icon "Dial-off"
    /// </summary>
    public static FontAwesomeIcon DialOff => new FontAwesomeIcon { Name = "fa-dial-off", };

    /// <summary>
    /// Icon "Dial"
    /// </summary>
    public static FontAwesomeIcon Dial => new FontAwesomeIcon { Name = "fa-dial", };

    /// <summary>
    /// Icon "Diamond-exclamation"
    /// </summary>
    public static FontAwesomeIcon DiamondExclamation => new FontAwesomeIcon { Name = "fa-diamond-exclamation", };

    /// <summary>
    /// Icon "Diamond-half-stroke"
    /// </summary>
    public static FontAwesomeIcon DiamondHalfStroke => new FontAwesomeIcon { Name = "fa-diamond-half-stroke", };

    /// <summary>
    /// Icon "Diamond-half"
    /// </summary>
    public static FontAwesomeIcon DiamondHalf => new FontAwesomeIcon { Name = "fa-diamond-half", };

    /// <summary>
    /// Icon "Diamond-turn-right"
    /// </summary>
    public static FontAwesomeIcon DiamondTurnRight => new FontAwesomeIcon { Name = "fa-diamond-turn-right", };

    /// <summary>
    /// Icon "Diamond"
    /// </summary>
    public static FontAwesomeIcon Diamond => new FontAwesomeIcon { Name = "fa-diamond", };

    /// <summary>
    /// Icon "Dice-d10"
    /// </summary>
    public static FontAwesomeIcon DiceD10 => new FontAwesomeIcon { Name = "fa-dice-d10", };

    /// <summary>
    /// Icon "Dice-d12"
    /// </summary>
    public static FontAwesomeIcon DiceD12 => new FontAwesomeIcon { Name = "fa-dice-d12", };

    /// <summary>
    /// Icon "Dice-d20"
    /// </summary>
    public static FontAwesomeIcon DiceD20 => new FontAwesomeIcon { Name = "fa-dice-d20", };

    /// <summary>
    /// Icon "Dice-d4"
    /// </summary>
    public static FontAwesomeIcon DiceD4 => new FontAwesomeIcon { Name = "fa-dice-d4", };

    /// <summary>
    /// Icon "Dice-d6"
    /// </summary>
    public static FontAwesomeIcon DiceD6 => new FontAwesomeIcon { Name = "fa-dice-d6", };

    /// <summary>
    /// Icon "Dice-d8"
    /// </summary>
    public static FontAwesomeIcon DiceD8 => new FontAwesomeIcon { Name = "fa-dice-d8", };

    /// <summary>
    /// Icon "Dice-five"
    /// </summary>
    public static FontAwesomeIcon DiceFive => new FontAwesomeIcon { Name = "fa-dice-five", };

    /// <summary>
    /// Icon "Dice-four"
    /// </summary>
    public static FontAwesomeIcon DiceFour => new FontAwesomeIcon { Name = "fa-dice-four", };

    /// <summary>
    /// Icon "Dice-one"
    /// </summary>
    public static FontAwesomeIcon DiceOne => new FontAwesomeIcon { Name = "fa-dice-one", };

    /// <summary>
    /// Icon "Dice-six"
    /// </summary>
    public static FontAwesomeIcon DiceSix => new FontAwesomeIcon { Name = "fa-dice-six", };

    /// <summary>
    /// Icon "Dice-three"
    /// </summary>
    public static FontAwesomeIcon DiceThree => new FontAwesomeIcon { Name = "fa-dice-three", };

    /// <summary>
    /// Icon "Dice-two"
    /// </summary>
    public static FontAwesomeIcon DiceTwo => new FontAwesomeIcon { Name = "fa-dice-two", };

    /// <summary>
    /// Icon "Dice"
    /// </summary>
    public static FontAwesomeIcon Dice => new FontAwesomeIcon { Name = "fa-dice", };

    /// <summary>
    /// Icon "Dinosaur"
    /// </summary>
    public static FontAwesomeIcon Dinosaur => new FontAwesomeIcon { Name = "fa-dinosaur", };

    /// <summary>
    /// Icon "Diploma"
    /// </summary>
    public static FontAwesomeIcon Diploma => new FontAwesomeIcon { Name = "fa-diploma", };

    /// <summary>
    /// Icon "Disc-drive"
    /// </summary>
    public static FontAwesomeIcon DiscDrive => new FontAwesomeIcon { Name = "fa-disc-drive", };

    /// <summary>
    /// Icon "Disease"
    /// </summary>
    public static FontAwesomeIcon Disease => new FontAwesomeIcon { Name = "fa-disease", };

    /// <summary>
    /// Icon "Display-arrow-down"
    /// </summary>
    public static FontAwesomeIcon DisplayArrowDown => new FontAwesomeIcon { Name = "fa-display-arrow-down", };

    /// <summary>
    /// Icon "Display-chart-up-circle-currency"
    /// </summary>
    public static FontAwesomeIcon DisplayChartUpCircleCurrency => new FontAwesomeIcon { Name = "fa-display-chart-up-circle-currency", };

    /// <summary>
    /// Icon "Display-chart-up-circle-dollar"
    /// </summary>
    public static FontAwesomeIcon DisplayChartUpCircleDollar => new FontAwesomeIcon { Name = "fa-display-chart-up-circle-dollar", };

    /// <summary>
    /// Icon "Display-chart-up"
    /// </summary>
    public static FontAwesomeIcon DisplayChartUp => new FontAwesomeIcon { Name = "fa-display-chart-up", };

    /// <summary>
    /// Icon "Display-code"
    /// </summary>
    public static FontAwesomeIcon DisplayCode => new FontAwesomeIcon { Name = "fa-display-code", };

    /// <summary>
    /// Icon "Display-medical"
    /// </summary>
    public static FontAwesomeIcon DisplayMedical => new FontAwesomeIcon { Name = "fa-display-medical", };

    /// <summary>
    /// Icon "Display-slash"
    /// </summary>
    public static FontAwesomeIcon DisplaySlash => new FontAwesomeIcon { Name = "fa-display-slash", };

    /// <summary>
    /// Icon "Display"
    /// </summary>
    public static FontAwesomeIcon Display => new FontAwesomeIcon { Name = "fa-display", };

    /// <summary>
    /// Icon "Distribute-spacing-horizontal"
    /// </summary>
    public static FontAwesomeIcon DistributeSpacingHorizontal => new FontAwesomeIcon { Name = "fa-distribute-spacing-horizontal", };

    /// <summary>
    /// Icon "Distribute-spacing-vertical"
    /// </summary>
    public static FontAwesomeIcon DistributeSpacingVertical => new FontAwesomeIcon { Name = "fa-distribute-spacing-vertical", };

    /// <summary>
    /// Icon "Ditto"
    /// </summary>
    public static FontAwesomeIcon Ditto => new FontAwesomeIcon { Name = "fa-ditto", };

    /// <summary>
    /// Icon "Divide"
    /// </summary>
    public static FontAwesomeIcon Divide => new FontAwesomeIcon { Name = "fa-divide", };

    /// <summary>
    /// Icon "Dna"
    /// </summary>
    public static FontAwesomeIcon Dna => new FontAwesomeIcon { Name = "fa-dna", };

    /// <summary>
    /// Icon "Do-not-enter"
    /// </summary>
    public static FontAwesomeIcon DoNotEnter => new FontAwesomeIcon { Name = "fa-do-not-enter", };

    /// <summary>
    /// Icon "Dog-leashed"
    /// </summary>
    public static FontAwesomeIcon DogLeashed => new FontAwesomeIcon { Name = "fa-dog-leashed", };

    /// <summary>
    /// Icon "Dog"
    /// </summary>
    public static FontAwesomeIcon Dog => new FontAwesomeIcon { Name = "fa-dog", };

    /// <summary>
    /// Icon "Dollar-sign"
    /// </summary>
    public static FontAwesomeIcon DollarSign => new FontAwesomeIcon { Name = "fa-dollar-sign", };

    /// <summary>
    /// Icon "Dolly-empty"
    /// </summary>
    public static FontAwesomeIcon DollyEmpty => new FontAwesomeIcon { Name = "fa-dolly-empty", };

    /// <summary>
    /// Icon "Dolly"
    /// </summary>
    public static FontAwesomeIcon Dolly => new FontAwesomeIcon { Name = "fa-dolly", };

    /// <summary>
    /// Icon "Dolphin"
    /// </summary>
    public static FontAwesomeIcon Dolphin => new FontAwesomeIcon { Name = "fa-dolphin", };

    /// <summary>
    /// Icon "Dong-sign"
    /// </summary>
    public static FontAwesomeIcon DongSign => new FontAwesomeIcon { Name = "fa-dong-sign", };

    /// <summary>
    /// Icon "Donut"
    /// </summary>
    public static FontAwesomeIcon Donut => new FontAwesomeIcon { Name = "fa-donut", };

    /// <summary>
    /// Icon "Door-closed"
    /// </summary>
    public static FontAwesomeIcon DoorClosed => new FontAwesomeIcon { Name = "fa-door-closed", };

    /// <summary>
    /// Icon "Door-open"
    /// </summary>
    public static FontAwesomeIcon DoorOpen => new FontAwesomeIcon { Name = "fa-door-open", };

    /// <summary>
    /// Icon "Dove"
    /// </summary>
    public static FontAwesomeIcon Dove => new FontAwesomeIcon { Name = "fa-dove", };

    /// <summary>
    /// Icon "Down-from-dotted-line"
    /// </summary>
    public static FontAwesomeIcon DownFromDottedLine => new FontAwesomeIcon { Name = "fa-down-from-dotted-line", };

    /// <summary>
    /// Icon "Down-from-line"
    /// </summary>
    public static FontAwesomeIcon DownFromLine => new FontAwesomeIcon { Name = "fa-down-from-line", };

    /// <summary>
    /// Icon "Down-left-and-up-right-to-center"
    /// </summary>
    public static FontAwesomeIcon DownLeftAndUpRightToCenter => new FontAwesomeIcon { Name = "fa-down-left-and-up-right-to-center", };

    /// <summary>
    /// Icon "Down-left"
    /// </summary>
    public static FontAwesomeIcon DownLeft => new FontAwesomeIcon { Name = "fa-down-left", };

    /// <summary>
    /// Icon "Down-long"
    /// </summary>
    public static FontAwesomeIcon DownLong => new FontAwesomeIcon { Name = "fa-down-long", };

    /// <summary>
    /// Icon "Down-right"
    /// </summary>
    public static FontAwesomeIcon DownRight => new FontAwesomeIcon { Name = "fa-down-right", };

    /// <summary>
    /// Icon "Down-to-bracket"
    /// </summary>
    public static FontAwesomeIcon DownToBracket => new FontAwesomeIcon { Name = "fa-down-to-bracket", };

    /// <summary>
    /// Icon "Down-to-dotted-line"
    /// </summary>
    public static FontAwesomeIcon DownToDottedLine => new FontAwesomeIcon { Name = "fa-down-to-dotted-line", };

    /// <summary>
    /// Icon "Down-to-line"
    /// </summary>
    public static FontAwesomeIcon DownToLine => new FontAwesomeIcon { Name = "fa-down-to-line", };

    /// <summary>
    /// Icon "Down"
    /// </summary>
    public static FontAwesomeIcon Down => new FontAwesomeIcon { Name = "fa-down", };

    /// <summary>
    /// Icon "Download"
    /// </summary>
    public static FontAwesomeIcon Download => new FontAwesomeIcon { Name = "fa-download", };

    /// <summary>
    /// Icon "Dragon"
    /// </summary>
    public static FontAwesomeIcon Dragon => new FontAwesomeIcon { Name = "fa-dragon", };

    /// <summary>
    /// Icon "Draw-circle"
    /// </summary>
    public static FontAwesomeIcon DrawCircle => new FontAwesomeIcon { Name = "fa-draw-circle", };

    /// <summary>
    /// Icon "Draw-polygon"
    /// </summary>
    public static FontAwesomeIcon DrawPolygon => new FontAwesomeIcon { Name = "fa-draw-polygon", };

    /// <summary>
    /// Icon "Draw-square"
    /// </summary>
    public static FontAwesomeIcon DrawSquare => new FontAwesomeIcon { Name = "fa-draw-square", };

    /// <summary>
    /// Icon "Dreidel"
    /// </summary>
    public static FontAwesomeIcon Dreidel => new FontAwesomeIcon { Name = "fa-dreidel", };

    /// <summary>
    /// Icon "Drone-front"
    /// </summary>
    public static FontAwesomeIcon DroneFront => new FontAwesomeIcon { Name = "fa-drone-front", };

    /// <summary>
    /// Icon "Drone"
    /// </summary>
    public static FontAwesomeIcon Drone => new FontAwesomeIcon { Name = "fa-drone", };
}
