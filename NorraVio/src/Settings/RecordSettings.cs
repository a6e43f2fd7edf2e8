namespace NorraVio.Settings;

public class RecordSettings
{
    /// <summary>
    /// Should messages be recorded.
    /// </summary>
    public bool RecordMessages { get; set; }
}
