/*
 * Command preparing a measurement on a device channel against a chosen field list, bringing the
 * file, the field details and string-to-integer mappings. Both collections start empty, so they
 * can be enumerated without a null check unless a sender assigns null explicitly.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Experiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class PrepareMeasurement : CommandBase, IMeasurementId, IDeviceId, IChannelId, IFieldListId
{
    public string? File { get; set; }

    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }
    
    public Guid FieldListId { get; set; }

    public List<FieldDetails> FieldDetailsList { get; set; } = [];

    /// <summary>
    /// Outer key is a Guid and each inner dictionary maps strings to integers; by dictionary rules
    /// a string appears at most once within one inner map.
    /// </summary>
    public Dictionary<Guid, Dictionary<string, int>> StringIntegerMapping { get; set; } = [];

    /// <summary>
    /// Id of message
    /// </summary>
    public Guid MeasurementId { get; set; }
}
