using NorraVio.Board.Messages;
using Version = NorraVio.Board.Messages.Version;

namespace NorraVio.Tools;

/// <summary>
/// Version here is the board-messages type through the alias, not System.Version.
/// </summary>
public interface IVersionNumberRepository
{
    Version GetVersionNumber();
}
