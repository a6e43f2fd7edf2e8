/*
 * Carries one aggregate's export data: its identifier, its runtime type and its events, which stay
 * null until assigned.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;

public class AggregateExportDefinition
{
    public Guid AggregateId { get; set; }
    public Type Type { get; set; }
    public IList<IAggregateEvent> Events { get; set; }
}
