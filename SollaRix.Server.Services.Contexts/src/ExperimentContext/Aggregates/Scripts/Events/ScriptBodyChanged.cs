/*
 * Event carrying a body as ushort values with its hash, a composer-script flag, the script type
 * and a composer id, all settable.
 */
using System;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

public class ScriptBodyChanged : EventBase
{
      public ushort[] Body { get; set; }
      public string Hash { get; set; }
      public bool IsComposerScript { get; set; }
      public ScriptTypeEnum ScriptType { get; set; }
      public Guid ComposerId { get; set; }
}
