namespace SollaRix.Server.WebUi.Shared.Icons;

public partial class FontAwesomeIcon : Havit.Blazor.Components.Web.IconBase
{
    #region Message    Début de la région Message
    		/// <summary><code>fa-message-arrow-down</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-arrow-down&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageArrowDown => new FontAwesomeIcon() { Name = "fa-message-arrow-down"};
        		/// <summary><code>fa-message-arrow-up-right</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-arrow-up-right&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageArrowUpRight => new FontAwesomeIcon() { Name = "fa-message-arrow-up-right"};
        		/// <summary><code>fa-message-arrow-up</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-arrow-up&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageArrowUp => new FontAwesomeIcon() { Name = "fa-message-arrow-up"};
        		/// <summary><code>fa-message-bot</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-bot&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageBot => new FontAwesomeIcon() { Name = "fa-message-bot"};
        		/// <summary><code>fa-message-captions</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-captions&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageCaptions => new FontAwesomeIcon() { Name = "fa-message-captions"};
        		/// <summary><code>fa-message-check</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-check&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageCheck => new FontAwesomeIcon() { Name = "fa-message-check"};
        		/// <summary><code>fa-message-code</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-code&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageCode => new FontAwesomeIcon() { Name = "fa-message-code"};
        		/// <summary><code>fa-message-dollar</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-dollar&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageDollar => new FontAwesomeIcon() { Name = "fa-message-dollar"};
        		/// <summary><code>fa-message-dots</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-dots&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageDots => new FontAwesomeIcon() { Name = "fa-message-dots"};
        		/// <summary><code>fa-message-exclamation</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-exclamation&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageExclamation => new FontAwesomeIcon() { Name = "fa-message-exclamation"};
        		/// <summary><code>fa-message-heart</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-heart&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageHeart => new FontAwesomeIcon() { Name = "fa-message-heart"};
        		/// <summary><code>fa-message-image</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-image&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageImage => new FontAwesomeIcon() { Name = "fa-message-image"};
        		/// <summary><code>fa-message-lines</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-lines&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageLines => new FontAwesomeIcon() { Name = "fa-message-lines"};
        		/// <summary><code>fa-message-medical</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-medical&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageMedical => new FontAwesomeIcon() { Name = "fa-message-medical"};
        		/// <summary><code>fa-message-middle-top</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-middle-top&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageMiddleTop => new FontAwesomeIcon() { Name = "fa-message-middle-top"};
        		/// <summary><code>fa-message-middle</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-middle&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageMiddle => new FontAwesomeIcon() { Name = "fa-message-middle"};
        		/// <summary><code>fa-message-minus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-minus&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageMinus => new FontAwesomeIcon() { Name = "fa-message-minus"};
        		/// <summary><code>fa-message-music</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-music&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageMusic => new FontAwesomeIcon() { Name = "fa-message-music"};
        		/// <summary><code>fa-message-pen</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-pen&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessagePen => new FontAwesomeIcon() { Name = "fa-message-pen"};
        		/// <summary><code>fa-message-plus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-plus&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessagePlus => new FontAwesomeIcon() { Name = "fa-message-plus"};
        		/// <summary><code>fa-message-question</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-question&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageQuestion => new FontAwesomeIcon() { Name = "fa-message-question"};
        		/// <summary><code>fa-message-quote</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-quote&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageQuote => new FontAwesomeIcon() { Name = "fa-message-quote"};
        		/// <summary><code>fa-message-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-slash&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageSlash => new FontAwesomeIcon() { Name = "fa-message-slash"};
        		/// <summary><code>fa-message-smile</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-smile&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageSmile => new FontAwesomeIcon() { Name = "fa-message-smile"};
        		/// <summary><code>fa-message-sms</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-sms&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageSms => new FontAwesomeIcon() { Name = "fa-message-sms"};
        		/// <summary><code>fa-message-text</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-text&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageText => new FontAwesomeIcon() { Name = "fa-message-text"};
        		/// <summary><code>fa-message-xmark</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message-xmark&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessageXmark => new FontAwesomeIcon() { Name = "fa-message-xmark"};
        		/// <summary><code>fa-message</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-message&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon Message => new FontAwesomeIcon() { Name = "fa-message"};
        		/// <summary><code>fa-messages-dollar</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-messages-dollar&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessagesDollar => new FontAwesomeIcon() { Name = "fa-messages-dollar"};
        		/// <summary><code>fa-messages-question</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-messages-question&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon MessagesQuestion => new FontAwesomeIcon() { Name = "fa-messages-question"};
        		/// <summary><code>fa-messages</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-messages&quot;&gt;&lt;/span&gt;</code></summary>
        public static FontAwesomeIcon Messages => new FontAwesomeIcon() { Name = "fa-messages"};
    #endregion Message    Fin de la région Message

        		/// <summary><code>fa-meteor</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-meteor&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Meteor => new FontAwesomeIcon() { Name = "fa-meteor"};
        		/// <summary><code>fa-meter-bolt</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-meter-bolt&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MeterBolt => new FontAwesomeIcon() { Name = "fa-meter-bolt"};
        		/// <summary><code>fa-meter-droplet</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-meter-droplet&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MeterDroplet => new FontAwesomeIcon() { Name = "fa-meter-droplet"};
        		/// <summary><code>fa-meter-fire</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-meter-fire&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MeterFire => new FontAwesomeIcon() { Name = "fa-meter-fire"};
        		/// <summary><code>fa-meter</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-meter&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Meter => new FontAwesomeIcon() { Name = "fa-meter"};
        		/// <summary><code>fa-microchip-ai</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microchip-ai&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MicrochipAi => new FontAwesomeIcon() { Name = "fa-microchip-ai"};
        		/// <summary><code>fa-microchip</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microchip&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Microchip => new FontAwesomeIcon() { Name = "fa-microchip"};
        		/// <summary><code>fa-microphone-lines-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microphone-lines-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MicrophoneLinesSlash => new FontAwesomeIcon() { Name = "fa-microphone-lines-slash"};
        		/// <summary><code>fa-microphone-lines</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microphone-lines&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MicrophoneLines => new FontAwesomeIcon() { Name = "fa-microphone-lines"};
        		/// <summary><code>fa-microphone-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microphone-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MicrophoneSlash => new FontAwesomeIcon() { Name = "fa-microphone-slash"};
        		/// <summary><code>fa-microphone-stand</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microphone-stand&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MicrophoneStand => new FontAwesomeIcon() { Name = "fa-microphone-stand"};
        		/// <summary><code>fa-microphone</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microphone&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Microphone => new FontAwesomeIcon() { Name = "fa-microphone"};
        		/// <summary><code>fa-microscope</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microscope&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Microscope => new FontAwesomeIcon() { Name = "fa-microscope"};
        		/// <summary><code>fa-microwave</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-microwave&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Microwave => new FontAwesomeIcon() { Name = "fa-microwave"};
        		/// <summary><code>fa-mill-sign</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mill-sign&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MillSign => new FontAwesomeIcon() { Name = "fa-mill-sign"};
        		/// <summary><code>fa-minimize</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-minimize&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Minimize => new FontAwesomeIcon() { Name = "fa-minimize"};
        		/// <summary><code>fa-minus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-minus&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Minus => new FontAwesomeIcon() { Name = "fa-minus"};
        		/// <summary><code>fa-mistletoe</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mistletoe&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mistletoe => new FontAwesomeIcon() { Name = "fa-mistletoe"};
        		/// <summary><code>fa-mitten</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mitten&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mitten => new FontAwesomeIcon() { Name = "fa-mitten"};
        		/// <summary><code>fa-mobile-button</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-button&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileButton => new FontAwesomeIcon() { Name = "fa-mobile-button"};
        		/// <summary><code>fa-mobile-notch</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-notch&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileNotch => new FontAwesomeIcon() { Name = "fa-mobile-notch"};
        		/// <summary><code>fa-mobile-retro</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-retro&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileRetro => new FontAwesomeIcon() { Name = "fa-mobile-retro"};
        		/// <summary><code>fa-mobile-screen-button</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-screen-button&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileScreenButton => new FontAwesomeIcon() { Name = "fa-mobile-screen-button"};
        		/// <summary><code>fa-mobile-screen</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-screen&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileScreen => new FontAwesomeIcon() { Name = "fa-mobile-screen"};
        		/// <summary><code>fa-mobile-signal-out</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-signal-out&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileSignalOut => new FontAwesomeIcon() { Name = "fa-mobile-signal-out"};
        		/// <summary><code>fa-mobile-signal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile-signal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MobileSignal => new FontAwesomeIcon() { Name = "fa-mobile-signal"};
        		/// <summary><code>fa-mobile</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mobile&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mobile => new FontAwesomeIcon() { Name = "fa-mobile"};
        		/// <summary><code>fa-money-bill-1-wave</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-1-wave&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBill1Wave => new FontAwesomeIcon() { Name = "fa-money-bill-1-wave"};
        		/// <summary><code>fa-money-bill-1</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-1&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBill1 => new FontAwesomeIcon() { Name = "fa-money-bill-1"};
        		/// <summary><code>fa-money-bill-simple-wave</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-simple-wave&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillSimpleWave => new FontAwesomeIcon() { Name = "fa-money-bill-simple-wave"};
        		/// <summary><code>fa-money-bill-simple</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-simple&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillSimple => new FontAwesomeIcon() { Name = "fa-money-bill-simple"};
        		/// <summary><code>fa-money-bill-transfer</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-transfer&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillTransfer => new FontAwesomeIcon() { Name = "fa-money-bill-transfer"};
        		/// <summary><code>fa-money-bill-trend-up</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-trend-up&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillTrendUp => new FontAwesomeIcon() { Name = "fa-money-bill-trend-up"};
        		/// <summary><code>fa-money-bill-wave</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-wave&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillWave => new FontAwesomeIcon() { Name = "fa-money-bill-wave"};
        		/// <summary><code>fa-money-bill-wheat</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill-wheat&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillWheat => new FontAwesomeIcon() { Name = "fa-money-bill-wheat"};
        		/// <summary><code>fa-money-bill</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bill&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBill => new FontAwesomeIcon() { Name = "fa-money-bill"};
        		/// <summary><code>fa-money-bills-simple</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bills-simple&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBillsSimple => new FontAwesomeIcon() { Name = "fa-money-bills-simple"};
        		/// <summary><code>fa-money-bills</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-bills&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyBills => new FontAwesomeIcon() { Name = "fa-money-bills"};
        		/// <summary><code>fa-money-check-dollar-pen</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-check-dollar-pen&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyCheckDollarPen => new FontAwesomeIcon() { Name = "fa-money-check-dollar-pen"};
        		/// <summary><code>fa-money-check-dollar</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-check-dollar&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyCheckDollar => new FontAwesomeIcon() { Name = "fa-money-check-dollar"};
        		/// <summary><code>fa-money-check-pen</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-check-pen&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyCheckPen => new FontAwesomeIcon() { Name = "fa-money-check-pen"};
        		/// <summary><code>fa-money-check</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-check&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyCheck => new FontAwesomeIcon() { Name = "fa-money-check"};
        		/// <summary><code>fa-money-from-bracket</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-from-bracket&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneyFromBracket => new FontAwesomeIcon() { Name = "fa-money-from-bracket"};
        		/// <summary><code>fa-money-simple-from-bracket</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-money-simple-from-bracket&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoneySimpleFromBracket => new FontAwesomeIcon() { Name = "fa-money-simple-from-bracket"};
        		/// <summary><code>fa-monitor-waveform</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-monitor-waveform&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MonitorWaveform => new FontAwesomeIcon() { Name = "fa-monitor-waveform"};
        		/// <summary><code>fa-monkey</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-monkey&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Monkey => new FontAwesomeIcon() { Name = "fa-monkey"};
        		/// <summary><code>fa-monument</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-monument&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Monument => new FontAwesomeIcon() { Name = "fa-monument"};
        		/// <summary><code>fa-moon-cloud</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-moon-cloud&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoonCloud => new FontAwesomeIcon() { Name = "fa-moon-cloud"};
        		/// <summary><code>fa-moon-over-sun</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-moon-over-sun&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoonOverSun => new FontAwesomeIcon() { Name = "fa-moon-over-sun"};
        		/// <summary><code>fa-moon-stars</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-moon-stars&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MoonStars => new FontAwesomeIcon() { Name = "fa-moon-stars"};
        		/// <summary><code>fa-moon</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-moon&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Moon => new FontAwesomeIcon() { Name = "fa-moon"};
        		/// <summary><code>fa-moped</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-moped&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Moped => new FontAwesomeIcon() { Name = "fa-moped"};
        		/// <summary><code>fa-mortar-pestle</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mortar-pestle&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MortarPestle => new FontAwesomeIcon() { Name = "fa-mortar-pestle"};
        		/// <summary><code>fa-mosque</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mosque&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mosque => new FontAwesomeIcon() { Name = "fa-mosque"};
        		/// <summary><code>fa-mosquito-net</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mosquito-net&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MosquitoNet => new FontAwesomeIcon() { Name = "fa-mosquito-net"};
        		/// <summary><code>fa-mosquito</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mosquito&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mosquito => new FontAwesomeIcon() { Name = "fa-mosquito"};
        		/// <summary><code>fa-motorcycle</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-motorcycle&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Motorcycle => new FontAwesomeIcon() { Name = "fa-motorcycle"};
        		/// <summary><code>fa-mound</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mound&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mound => new FontAwesomeIcon() { Name = "fa-mound"};
        		/// <summary><code>fa-mountain-city</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mountain-city&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MountainCity => new FontAwesomeIcon() { Name = "fa-mountain-city"};
        		/// <summary><code>fa-mountain-sun</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mountain-sun&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MountainSun => new FontAwesomeIcon() { Name = "fa-mountain-sun"};
        		/// <summary><code>fa-mountain</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mountain&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mountain => new FontAwesomeIcon() { Name = "fa-mountain"};
        		/// <summary><code>fa-mountains</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mountains&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mountains => new FontAwesomeIcon() { Name = "fa-mountains"};
        		/// <summary><code>fa-mouse-field</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mouse-field&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MouseField => new FontAwesomeIcon() { Name = "fa-mouse-field"};
        		/// <summary><code>fa-mp3-player</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mp3-player&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mp3Player => new FontAwesomeIcon() { Name = "fa-mp3-player"};
        		/// <summary><code>fa-mug-hot</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug-hot&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MugHot => new FontAwesomeIcon() { Name = "fa-mug-hot"};
        		/// <summary><code>fa-mug-marshmallows</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug-marshmallows&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MugMarshmallows => new FontAwesomeIcon() { Name = "fa-mug-marshmallows"};
        		/// <summary><code>fa-mug-saucer</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug-saucer&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MugSaucer => new FontAwesomeIcon() { Name = "fa-mug-saucer"};
        		/// <summary><code>fa-mug-tea-saucer</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug-tea-saucer&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MugTeaSaucer => new FontAwesomeIcon() { Name = "fa-mug-tea-saucer"};
        		/// <summary><code>fa-mug-tea</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug-tea&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MugTea => new FontAwesomeIcon() { Name = "fa-mug-tea"};
        		/// <summary><code>fa-mug</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mug&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mug => new FontAwesomeIcon() { Name = "fa-mug"};
        		/// <summary><code>fa-mushroom</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mushroom&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mushroom => new FontAwesomeIcon() { Name = "fa-mushroom"};
        		/// <summary><code>fa-music-note-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-music-note-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MusicNoteSlash => new FontAwesomeIcon() { Name = "fa-music-note-slash"};
        		/// <summary><code>fa-music-note</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-music-note&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MusicNote => new FontAwesomeIcon() { Name = "fa-music-note"};
        		/// <summary><code>fa-music-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-music-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon MusicSlash => new FontAwesomeIcon() { Name = "fa-music-slash"};
        		/// <summary><code>fa-music</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-music&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Music => new FontAwesomeIcon() { Name = "fa-music"};
        		/// <summary><code>fa-mustache</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-mustache&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Mustache => new FontAwesomeIcon() { Name = "fa-mustache"};
        		/// <summary><code>fa-n</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-n&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon N => new FontAwesomeIcon() { Name = "fa-n"};
        		/// <summary><code>fa-naira-sign</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-naira-sign&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NairaSign => new FontAwesomeIcon() { Name = "fa-naira-sign"};
        		/// <summary><code>fa-narwhal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-narwhal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Narwhal => new FontAwesomeIcon() { Name = "fa-narwhal"};
        		/// <summary><code>fa-nesting-dolls</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nesting-dolls&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NestingDolls => new FontAwesomeIcon() { Name = "fa-nesting-dolls"};
        		/// <summary><code>fa-network-wired</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-network-wired&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NetworkWired => new FontAwesomeIcon() { Name = "fa-network-wired"};
        		/// <summary><code>fa-neuter</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-neuter&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Neuter => new FontAwesomeIcon() { Name = "fa-neuter"};
        		/// <summary><code>fa-newspaper</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-newspaper&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Newspaper => new FontAwesomeIcon() { Name = "fa-newspaper"};
        		/// <summary><code>fa-nfc-lock</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-lock&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcLock => new FontAwesomeIcon() { Name = "fa-nfc-lock"};
        		/// <summary><code>fa-nfc-magnifying-glass</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-magnifying-glass&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcMagnifyingGlass => new FontAwesomeIcon() { Name = "fa-nfc-magnifying-glass"};
        		/// <summary><code>fa-nfc-pen</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-pen&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcPen => new FontAwesomeIcon() { Name = "fa-nfc-pen"};
        		/// <summary><code>fa-nfc-signal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-signal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcSignal => new FontAwesomeIcon() { Name = "fa-nfc-signal"};
        		/// <summary><code>fa-nfc-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcSlash => new FontAwesomeIcon() { Name = "fa-nfc-slash"};
        		/// <summary><code>fa-nfc-symbol</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-symbol&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcSymbol => new FontAwesomeIcon() { Name = "fa-nfc-symbol"};
        		/// <summary><code>fa-nfc-trash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc-trash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NfcTrash => new FontAwesomeIcon() { Name = "fa-nfc-trash"};
        		/// <summary><code>fa-nfc</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nfc&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Nfc => new FontAwesomeIcon() { Name = "fa-nfc"};
        		/// <summary><code>fa-nose</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-nose&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Nose => new FontAwesomeIcon() { Name = "fa-nose"};
        		/// <summary><code>fa-not-equal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-not-equal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NotEqual => new FontAwesomeIcon() { Name = "fa-not-equal"};
        		/// <summary><code>fa-notdef</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-notdef&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Notdef => new FontAwesomeIcon() { Name = "fa-notdef"};
        		/// <summary><code>fa-note-medical</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-note-medical&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NoteMedical => new FontAwesomeIcon() { Name = "fa-note-medical"};
        		/// <summary><code>fa-note-sticky</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-note-sticky&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NoteSticky => new FontAwesomeIcon() { Name = "fa-note-sticky"};
        		/// <summary><code>fa-note</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-note&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Note => new FontAwesomeIcon() { Name = "fa-note"};
        		/// <summary><code>fa-notebook</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-notebook&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Notebook => new FontAwesomeIcon() { Name = "fa-notebook"};
        		/// <summary><code>fa-notes-medical</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-notes-medical&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon NotesMedical => new FontAwesomeIcon() { Name = "fa-notes-medical"};
        		/// <summary><code>fa-notes</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-notes&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Notes => new FontAwesomeIcon() { Name = "fa-notes"};
        		/// <summary><code>fa-o</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-o&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon O => new FontAwesomeIcon() { Name = "fa-o"};
        		/// <summary><code>fa-object-exclude</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-exclude&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectExclude => new FontAwesomeIcon() { Name = "fa-object-exclude"};
        		/// <summary><code>fa-object-group</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-group&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectGroup => new FontAwesomeIcon() { Name = "fa-object-group"};
        		/// <summary><code>fa-object-intersect</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-intersect&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectIntersect => new FontAwesomeIcon() { Name = "fa-object-intersect"};
        		/// <summary><code>fa-object-subtract</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-subtract&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectSubtract => new FontAwesomeIcon() { Name = "fa-object-subtract"};
        		/// <summary><code>fa-object-ungroup</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-ungroup&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectUngroup => new FontAwesomeIcon() { Name = "fa-object-ungroup"};
        		/// <summary><code>fa-object-union</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-object-union&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectUnion => new FontAwesomeIcon() { Name = "fa-object-union"};
        		/// <summary><code>fa-objects-align-bottom</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-bottom&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignBottom => new FontAwesomeIcon() { Name = "fa-objects-align-bottom"};
        		/// <summary><code>fa-objects-align-center-horizontal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-center-horizontal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignCenterHorizontal => new FontAwesomeIcon() { Name = "fa-objects-align-center-horizontal"};
        		/// <summary><code>fa-objects-align-center-vertical</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-center-vertical&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignCenterVertical => new FontAwesomeIcon() { Name = "fa-objects-align-center-vertical"};
        		/// <summary><code>fa-objects-align-left</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-left&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignLeft => new FontAwesomeIcon() { Name = "fa-objects-align-left"};
        		/// <summary><code>fa-objects-align-right</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-right&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignRight => new FontAwesomeIcon() { Name = "fa-objects-align-right"};
        		/// <summary><code>fa-objects-align-top</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-align-top&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsAlignTop => new FontAwesomeIcon() { Name = "fa-objects-align-top"};
        		/// <summary><code>fa-objects-column</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-objects-column&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ObjectsColumn => new FontAwesomeIcon() { Name = "fa-objects-column"};
        		/// <summary><code>fa-octagon-check</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-check&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonCheck => new FontAwesomeIcon() { Name = "fa-octagon-check"};
        		/// <summary><code>fa-octagon-divide</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-divide&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonDivide => new FontAwesomeIcon() { Name = "fa-octagon-divide"};
        		/// <summary><code>fa-octagon-exclamation</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-exclamation&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonExclamation => new FontAwesomeIcon() { Name = "fa-octagon-exclamation"};
        		/// <summary><code>fa-octagon-minus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-minus&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonMinus => new FontAwesomeIcon() { Name = "fa-octagon-minus"};
        		/// <summary><code>fa-octagon-plus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-plus&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonPlus => new FontAwesomeIcon() { Name = "fa-octagon-plus"};
        		/// <summary><code>fa-octagon-xmark</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon-xmark&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OctagonXmark => new FontAwesomeIcon() { Name = "fa-octagon-xmark"};
        		/// <summary><code>fa-octagon</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-octagon&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Octagon => new FontAwesomeIcon() { Name = "fa-octagon"};
        		/// <summary><code>fa-oil-can-drip</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-oil-can-drip&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OilCanDrip => new FontAwesomeIcon() { Name = "fa-oil-can-drip"};
        		/// <summary><code>fa-oil-can</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-oil-can&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OilCan => new FontAwesomeIcon() { Name = "fa-oil-can"};
        		/// <summary><code>fa-oil-temperature</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-oil-temperature&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OilTemperature => new FontAwesomeIcon() { Name = "fa-oil-temperature"};
        		/// <summary><code>fa-oil-well</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-oil-well&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OilWell => new FontAwesomeIcon() { Name = "fa-oil-well"};
        		/// <summary><code>fa-olive-branch</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-olive-branch&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon OliveBranch => new FontAwesomeIcon() { Name = "fa-olive-branch"};
        		/// <summary><code>fa-olive</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-olive&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Olive => new FontAwesomeIcon() { Name = "fa-olive"};
        		/// <summary><code>fa-om</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-om&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Om => new FontAwesomeIcon() { Name = "fa-om"};
        		/// <summary><code>fa-omega</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-omega&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Omega => new FontAwesomeIcon() { Name = "fa-omega"};
        		/// <summary><code>fa-onion</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-onion&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Onion => new FontAwesomeIcon() { Name = "fa-onion"};
        		/// <summary><code>fa-option</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-option&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Option => new FontAwesomeIcon() { Name = "fa-option"};
        		/// <summary><code>fa-ornament</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-ornament&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Ornament => new FontAwesomeIcon() { Name = "fa-ornament"};
        		/// <summary><code>fa-otter</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-otter&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Otter => new FontAwesomeIcon() { Name = "fa-otter"};
        		/// <summary><code>fa-outdent</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-outdent&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Outdent => new FontAwesomeIcon() { Name = "fa-outdent"};
        		/// <summary><code>fa-outlet</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-outlet&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Outlet => new FontAwesomeIcon() { Name = "fa-outlet"};
        		/// <summary><code>fa-oven</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-oven&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Oven => new FontAwesomeIcon() { Name = "fa-oven"};
        		/// <summary><code>fa-overline</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-overline&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Overline => new FontAwesomeIcon() { Name = "fa-overline"};
        		/// <summary><code>fa-p</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-p&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon P => new FontAwesomeIcon() { Name = "fa-p"};
        		/// <summary><code>fa-page-caret-down</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-page-caret-down&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PageCaretDown => new FontAwesomeIcon() { Name = "fa-page-caret-down"};
        		/// <summary><code>fa-page-caret-up</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-page-caret-up&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PageCaretUp => new FontAwesomeIcon() { Name = "fa-page-caret-up"};
        		/// <summary><code>fa-page</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-page&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Page => new FontAwesomeIcon() { Name = "fa-page"};
        		/// <summary><code>fa-pager</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pager&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pager => new FontAwesomeIcon() { Name = "fa-pager"};
        		/// <summary><code>fa-paint-roller</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paint-roller&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaintRoller => new FontAwesomeIcon() { Name = "fa-paint-roller"};
        		/// <summary><code>fa-paintbrush-fine</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paintbrush-fine&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaintbrushFine => new FontAwesomeIcon() { Name = "fa-paintbrush-fine"};
        		/// <summary><code>fa-paintbrush-pencil</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paintbrush-pencil&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaintbrushPencil => new FontAwesomeIcon() { Name = "fa-paintbrush-pencil"};
        		/// <summary><code>fa-paintbrush</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paintbrush&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Paintbrush => new FontAwesomeIcon() { Name = "fa-paintbrush"};
        		/// <summary><code>fa-palette</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-palette&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Palette => new FontAwesomeIcon() { Name = "fa-palette"};
        		/// <summary><code>fa-pallet-box</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pallet-box&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PalletBox => new FontAwesomeIcon() { Name = "fa-pallet-box"};
        		/// <summary><code>fa-pallet-boxes</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pallet-boxes&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PalletBoxes => new FontAwesomeIcon() { Name = "fa-pallet-boxes"};
        		/// <summary><code>fa-pallet</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pallet&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pallet => new FontAwesomeIcon() { Name = "fa-pallet"};
        		/// <summary><code>fa-pan-food</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pan-food&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PanFood => new FontAwesomeIcon() { Name = "fa-pan-food"};
        		/// <summary><code>fa-pan-frying</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pan-frying&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PanFrying => new FontAwesomeIcon() { Name = "fa-pan-frying"};
        		/// <summary><code>fa-pancakes</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pancakes&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pancakes => new FontAwesomeIcon() { Name = "fa-pancakes"};
        		/// <summary><code>fa-panel-ews</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-panel-ews&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PanelEws => new FontAwesomeIcon() { Name = "fa-panel-ews"};
        		/// <summary><code>fa-panel-fire</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-panel-fire&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PanelFire => new FontAwesomeIcon() { Name = "fa-panel-fire"};
        		/// <summary><code>fa-panorama</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-panorama&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Panorama => new FontAwesomeIcon() { Name = "fa-panorama"};
        		/// <summary><code>fa-paper-plane-top</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paper-plane-top&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaperPlaneTop => new FontAwesomeIcon() { Name = "fa-paper-plane-top"};
        		/// <summary><code>fa-paper-plane</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paper-plane&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaperPlane => new FontAwesomeIcon() { Name = "fa-paper-plane"};
        		/// <summary><code>fa-paperclip-vertical</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paperclip-vertical&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PaperclipVertical => new FontAwesomeIcon() { Name = "fa-paperclip-vertical"};
        		/// <summary><code>fa-paperclip</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paperclip&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Paperclip => new FontAwesomeIcon() { Name = "fa-paperclip"};
        		/// <summary><code>fa-parachute-box</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-parachute-box&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ParachuteBox => new FontAwesomeIcon() { Name = "fa-parachute-box"};
        		/// <summary><code>fa-paragraph-left</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paragraph-left&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon ParagraphLeft => new FontAwesomeIcon() { Name = "fa-paragraph-left"};
        		/// <summary><code>fa-paragraph</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paragraph&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Paragraph => new FontAwesomeIcon() { Name = "fa-paragraph"};
        		/// <summary><code>fa-party-bell</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-party-bell&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PartyBell => new FontAwesomeIcon() { Name = "fa-party-bell"};
        		/// <summary><code>fa-party-horn</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-party-horn&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PartyHorn => new FontAwesomeIcon() { Name = "fa-party-horn"};
        		/// <summary><code>fa-passport</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-passport&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Passport => new FontAwesomeIcon() { Name = "fa-passport"};
        		/// <summary><code>fa-paste</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paste&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Paste => new FontAwesomeIcon() { Name = "fa-paste"};
        		/// <summary><code>fa-pause</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pause&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pause => new FontAwesomeIcon() { Name = "fa-pause"};
        		/// <summary><code>fa-paw-claws</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paw-claws&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PawClaws => new FontAwesomeIcon() { Name = "fa-paw-claws"};
        		/// <summary><code>fa-paw-simple</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paw-simple&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PawSimple => new FontAwesomeIcon() { Name = "fa-paw-simple"};
        		/// <summary><code>fa-paw</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-paw&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Paw => new FontAwesomeIcon() { Name = "fa-paw"};
        		/// <summary><code>fa-peace</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-peace&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Peace => new FontAwesomeIcon() { Name = "fa-peace"};
        		/// <summary><code>fa-peach</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-peach&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Peach => new FontAwesomeIcon() { Name = "fa-peach"};
        		/// <summary><code>fa-peanut</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-peanut&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Peanut => new FontAwesomeIcon() { Name = "fa-peanut"};
        		/// <summary><code>fa-peanuts</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-peanuts&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Peanuts => new FontAwesomeIcon() { Name = "fa-peanuts"};
        		/// <summary><code>fa-peapod</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-peapod&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Peapod => new FontAwesomeIcon() { Name = "fa-peapod"};
        		/// <summary><code>fa-pear</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pear&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pear => new FontAwesomeIcon() { Name = "fa-pear"};
        		/// <summary><code>fa-pedestal</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pedestal&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pedestal => new FontAwesomeIcon() { Name = "fa-pedestal"};
        		/// <summary><code>fa-pegasus</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pegasus&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon Pegasus => new FontAwesomeIcon() { Name = "fa-pegasus"};
        		/// <summary><code>fa-pen-circle</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-circle&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenCircle => new FontAwesomeIcon() { Name = "fa-pen-circle"};
        		/// <summary><code>fa-pen-clip-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-clip-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenClipSlash => new FontAwesomeIcon() { Name = "fa-pen-clip-slash"};
        		/// <summary><code>fa-pen-clip</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-clip&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenClip => new FontAwesomeIcon() { Name = "fa-pen-clip"};
        		/// <summary><code>fa-pen-fancy-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-fancy-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenFancySlash => new FontAwesomeIcon() { Name = "fa-pen-fancy-slash"};
        		/// <summary><code>fa-pen-fancy</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-fancy&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenFancy => new FontAwesomeIcon() { Name = "fa-pen-fancy"};
        		/// <summary><code>fa-pen-field</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-field&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenField => new FontAwesomeIcon() { Name = "fa-pen-field"};
        		/// <summary><code>fa-pen-line</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-line&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenLine => new FontAwesomeIcon() { Name = "fa-pen-line"};
        		/// <summary><code>fa-pen-nib-slash</code>:&#8194;<span class="fak"></span>
		/// <code>&lt;span class=&quot;fak fa-pen-nib-slash&quot;&gt;&lt;/span&gt;</code></summary>
    public static FontAwesomeIcon PenNibSlash => new FontAwesomeIcon() { Name = "fa-pen-nib-slash"};
}
