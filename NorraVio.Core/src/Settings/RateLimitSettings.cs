namespace NorraVio.Core.Settings;

/// <summary>
/// Section "RateLimit": how many data lines and log lines a channel may pass on per time span.
/// Unset parts fall back to the defaults of their users.
/// </summary>
public class RateLimitSettings
{
    public RateLimit? ChannelData { get; set; }

    public RateLimit? ChannelLog { get; set; }
}

public class RateLimit
{
    public int Count { get; set; }

    public double PerSeconds { get; set; }
}
