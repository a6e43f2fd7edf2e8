namespace NorraVio.Board.FirmwareUpdate;

/// <summary>
/// A null message becomes an empty string rather than the default exception text.
/// </summary>
public class FluentUpdaterException(string action) : Exception(action ?? "")
{
    public FluentUpdaterException(string action, Exception ex) : base(action ?? "", ex)
    {
    }
}

/// <summary>
/// Marks failures during the bootloader handshake.
/// </summary>
public class FluentUpdaterInitUpdateException(string action) : FluentUpdaterException(action ?? "")
{
    public FluentUpdaterInitUpdateException(string action, Exception ex) : base(action ?? "", ex)
    {
    }
}
