/*
 * Updater failure types; a null message becomes empty. The Init subtype lets FirmwareUpdater catch
 * Init failures separately and report them as NotFound.
 */
namespace NorraVio.Board.FirmwareUpdate;

public class FluentUpdaterException : Exception
{
    public FluentUpdaterException(string action) : base(action ?? "")
    {
    }

    public FluentUpdaterException(string action, Exception ex) : base(action ?? "", ex)
    {
    }
}

public class FluentUpdaterInitUpdateException : FluentUpdaterException
{
    public FluentUpdaterInitUpdateException(string action) : base(action ?? "")
    {
    }

    public FluentUpdaterInitUpdateException(string action, Exception ex) : base(action ?? "", ex)
    {
    }
}
