using NorraVio.Core.Actors;
using Microsoft.Extensions.Logging;

namespace NorraVio.Scripts;

/// <summary>
/// Gives script actors a scheduler type of their own, passing the logger to BasicActorScheduler.
/// </summary>
public class ScriptActorScheduler : BasicActorScheduler
{
    public ScriptActorScheduler(ILogger<ScriptActorScheduler> logger) : base(logger)
    {
    }
}
