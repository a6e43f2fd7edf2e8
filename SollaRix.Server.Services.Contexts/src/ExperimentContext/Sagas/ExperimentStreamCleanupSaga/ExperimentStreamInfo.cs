/*
 * Versioned record for a stream tied to an experiment, noting whether its subscription is running
 * and whether that experiment has been deleted.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentStreamCleanupSaga;

public class ExperimentStreamInfo : ResponseBase
{
    public string StreamName { get; set; }
    public bool BelongingExperimentHasBeenDeleted { get; set; }
    public bool SubscriptionRunning { get; set; }
    public Guid ExperimentId { get; set; }

    public ExperimentStreamInfo(Guid responseId, long versionNumber, Guid experimentId, string streamName,
        bool subscriptionRunning) : base(responseId, versionNumber)
    {
        ExperimentId = experimentId;
        StreamName = streamName;
        SubscriptionRunning = subscriptionRunning;
        // Every new record starts with the experiment marked as not deleted; only the property
        // setter can change that afterwards.
        BelongingExperimentHasBeenDeleted = false;
    }
}
