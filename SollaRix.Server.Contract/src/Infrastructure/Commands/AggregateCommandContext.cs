/*
 * Collects the events raised while one command runs, stamping each with that command's metadata;
 * without a current command, events are appended unchanged.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

public class AggregateCommandContext
{
    public ICommand? CurrentCommand { get; set; }
    public readonly List<IAggregateEvent> Events = new();

    public void AddEvent(IAggregateEvent aggregateEvent, AggregateIdentification identification)
    {
        if (CurrentCommand != null)
        {
            if (identification.AggregateId == Guid.Empty)
                throw new Exception("Please provide a correct aggregate id. You probably must use SetNewCommandContext in ctor");
            // Consecutive versions starting at the command's, e.g. command version 5 gives 5, 6,
            // 7; negative versions clamp to -1, so a creation command gives -1, 0, 1.
            aggregateEvent.VersionNumber = Math.Max(CurrentCommand.VersionNumber, -1) + Events.Count;
            aggregateEvent.Identification = identification;
            aggregateEvent.CorrelationId = CurrentCommand.CorrelationId;
            aggregateEvent.Created = DateTimeOffset.Now;
            aggregateEvent.EventId = Guid.NewGuid();
            aggregateEvent.IgnoreConcurrency = CurrentCommand.IgnoreConcurrency;
        }
        
        Events.Add(aggregateEvent);
    }
}
