/*
 * Event carrying a body as an array of 16-bit values together with its hash string.
 */
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class IsDefaultScriptForComposer : EventBase
{
      public ushort[] Body { get; set; }
      public string Hash { get; set; }
}
