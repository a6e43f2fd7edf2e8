/*
 * Works out the temperature setpoints that scripts request, using the data collector's latest
 * progress patches. GetNextSetPoints turns each patch carrying a temperature request for the given
 * controllers into a queue entry, ordered by request time. GetNextSetPoint picks one entry from
 * that queue for a single controller. It prefers the entry that already matches the current
 * setpoint, so an active request is kept rather than switched.
 */
using System;
using System.Linq;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Measurements.DataCollectors;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

namespace SollaRix.Server.Domain.CrossDomain;

public class TemperatureControllerToMeasurementCrossDomainService : ITemperatureControllerToMeasurementCrossDomainService
{
    private IScriptDataCollector _dataCollector;

    public TemperatureControllerToMeasurementCrossDomainService(IScriptDataCollector dataCollector)
    {
        _dataCollector = dataCollector;
    }

    /// <summary>
    /// Returns null while any collector is initializing or when no request targets this controller.
    /// </summary>
    public RequestedTemperatureByScriptOrUser? GetNextSetPoint(Guid temperatureControllerId, TemperatureControllerSetPoint currentSetpoint)
    {
        if (_dataCollector.IsAnyInitializing())
        {
            return null;
        }

        var setPoints = GetNextSetPoints(new[] { temperatureControllerId });

        QueuedTemperatureRequest scriptSetPoint = default;
        // A null currentSetpoint skips the match step and goes straight to the earliest request.
        if (currentSetpoint is not null)
        {
            // Example: requests for 25 then 40 degrees with current setpoint 40 pick the 40 entry.
            // With current setpoint 60 nothing matches and the step below picks 25, the earliest.
            scriptSetPoint = setPoints.Where(s =>
                                          s.SetPointTemperature.IsSameTemperatureAs(currentSetpoint.Temperature))
                                      .ToArray()
                                      .FirstOrDefault();
        }

        // With no matching entry, the first queued entry is used; this is the earliest because
        // GetNextSetPoints sorts by RequestedAt.
        if (scriptSetPoint == default)
        {
            scriptSetPoint = setPoints.FirstOrDefault();
        }


        if (scriptSetPoint != default)
        {
            return new RequestedTemperatureByScriptOrUser
            {
                Setpoint = scriptSetPoint.SetPointTemperature,
                MaximumSlope = scriptSetPoint.MaximumSlope,
                RequestedAt = scriptSetPoint.RequestedAt
            };
        }

        return null;
    }

    /// <summary>
    /// The parameter holds several controller ids. The pattern match skips patches with no patch or
    /// temperature request, so the later accesses are not null for the remaining entries.
    /// </summary>
    public QueuedTemperatureRequest[] GetNextSetPoints(Guid[] temperatureControllerId)
    {
        return _dataCollector.GetLastProgressPatches().Where(
                                 i => i.Patch?.TemperatureRequest?.TemperatureControllerId is { } c && temperatureControllerId.Contains(c)
                             )
                             .OrderBy(i => i.Patch?.TemperatureRequest.RequestedAt)
                             .Select(i => new QueuedTemperatureRequest
                             {
                                 ExperimentId = i.Info.ExperimentId,
                                 ExperimentName = i.Info.ExperimentName,
                                 TestCellId = i.Info.TestCellId,
                                 TestCellTag = i.Info.TestCellTag,
                                 ScriptExecutionId = i.Patch.ScriptExecutionId,
                                 RequestedAt = i.Patch.TemperatureRequest!.RequestedAt,
                                 SetPointTemperature = i.Patch.TemperatureRequest.SetPointTemperature,
                                 MaximumSlope = i.Patch.TemperatureRequest.MaximumSlope,
                                 TemperatureControllerId = i.Patch.TemperatureRequest!.TemperatureControllerId
                             }).ToArray();
    }
}
