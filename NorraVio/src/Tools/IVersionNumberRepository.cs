using NorraVio.Board.Messages;
using Version = NorraVio.Infrastructure.Messages.Version;

namespace NorraVio.Tools;

/// <summary>
/// Version here is the daemon's own record through the alias, not System.Version.
/// </summary>
public interface IVersionNumberRepository
{
    Version GetVersionNumber();
}
