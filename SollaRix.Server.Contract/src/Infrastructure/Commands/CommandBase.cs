/*
 * Plain command data; a new instance has version 0, an empty validation list and IsValidated
 * false, so AggregateBase.Process rejects it until IsValidated is set.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

public class CommandBase : ICommand
{
    public CommandBase()
    {
        ValidationResult = new List<ValidationResult>();
    }

   
    public long VersionNumber { get; set; }
    public Guid AggregateId { get; set; }
    public Guid CorrelationId { get; set; }
    public bool IsValidated { get; set; }
    public IEnumerable<ValidationResult> ValidationResult { get; set; }
    public bool IgnoreConcurrency { get; set; }
    public string? SourceType { get; set; }
    public string? SourceId { get; set; }
}
