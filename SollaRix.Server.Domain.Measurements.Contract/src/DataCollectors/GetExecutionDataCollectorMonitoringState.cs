/*
 * Query keyed by a single script execution id that yields that execution's
 * ScriptDataCollectorForScriptExecutionMonitoringState, either by subscription or as a controller
 * request.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;
using SollaRix.Server.Utils.Common.Actors;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

/// <summary>
/// As a record struct, two queries are equal exactly when their ids match.
/// </summary>
[EntityInformation(Name = "DataCollector")]
public record struct GetExecutionDataCollectorMonitoringState(
    Guid ScriptExecutionId)
    : ISubscribableSingleQuery<ScriptDataCollectorForScriptExecutionMonitoringState>, IControllerRequestFor<ScriptDataCollectorForScriptExecutionMonitoringState>;
