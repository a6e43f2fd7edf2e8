/*
 * Reusable FluentValidation rule set for any command carrying a connection setting. It rejects
 * null, requires an absolute URI with the tcp scheme, and refuses an endpoint that another
 * aggregate in the device read model already uses. Finally it asks the controller collection
 * whether the device can be reached. Because that last rule is asynchronous, any validator
 * including this set must be run with ValidateAsync.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Commands;
using FluentValidation;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public class DeviceConnectionSetting<T> : ValidatorBase<T> where T : IChangeConnectionSetting
{
    private readonly ILogger _logger;

    public DeviceConnectionSetting(IReadModelReader<DeviceInfo> reader, IControllerCollection controllerCollection, ILogger logger)
    {
        _logger = logger;

        // The other rules still run on null and treat it as unparsable.
        RuleFor(item => item.ConnectionSetting).NotNull().BuildWithError();

        // These rules take the whole command because they need AggregateId as well as the setting;
        // WithName attaches their failures to ConnectionSetting.
        RuleFor(item => item)
            .Must(item =>
            {
                return CheckUri(item, logger);
            })
            .WithName(nameof(CreateDeviceSettings.ConnectionSetting))
            .WithMessage("InvalidUri");

        RuleFor(item => item)
            .Must(item =>
            {
                return !UriExistsWithinOtherAggregate(item, reader, logger);
            })
            .WithName(nameof(CreateDeviceSettings.ConnectionSetting))
            .WithMessage("Uri already exists");

        RuleFor(item => item)
            .MustAsync(async (item, token) =>
            {
                return await CheckConnectionAsync(controllerCollection, item, token);
            })
            .WithName(nameof(CreateDeviceSettings.ConnectionSetting))
            .WithMessage("Connection to Device failed");
    }

    /// <summary>
    /// An unparsable setting logs an error and fails without contacting any device.
    /// </summary>
    private async Task<bool> CheckConnectionAsync(IControllerCollection controllerCollection, T item, CancellationToken token)
    {
        if(Uri.TryCreate(item.ConnectionSetting,UriKind.Absolute,out var uri))
        {
            return await controllerCollection.CheckConnectionAsync(uri, token).ConfigureAwait(false);
        }
        _logger.LogError("Could not connect to Uri {Connection}",item.ConnectionSetting);
        return false;
    }

    private static bool CheckUri(T item, ILogger logger)
    {
        if (!Uri.TryCreate(item.ConnectionSetting, UriKind.Absolute, out var uri))
        {
            logger.LogWarning("Validating ConnnectionSetting. Aggregate {AggregateId}. Result -> URI Invalid : {ConnectionSetting}", item.AggregateId, item.ConnectionSetting);
            return false;
        }

        if (uri.Scheme != "tcp")
        {
            logger.LogWarning("Validating ConnnectionSetting. Aggregate {AggregateId}. Result ->Wrong Schema : {ConnectionSetting}", item.AggregateId, item.ConnectionSetting);
            return false;
        }

        // A port of 0 only produces a warning, and the URI still passes.
        if (uri.Port == 0)
        {
            logger.LogWarning("Validating ConnnectionSetting. Aggregate {AggregateId}. Result ->Port not set : {ConnectionSetting}", item.AggregateId, item.ConnectionSetting);
        }
        return true;
    }

    /// <summary>
    /// Returns true when a conflict exists. An unparsable value returns false here and is left to
    /// CheckUri to reject.
    /// </summary>
    private static bool UriExistsWithinOtherAggregate(IChangeConnectionSetting changeCommand, IReadModelReader<DeviceInfo> reader, ILogger logger)
    {
        if (!Uri.TryCreate(changeCommand.ConnectionSetting, UriKind.Absolute, out var uri))
        {
            return false;
        }

        // Normalized the same way as the aggregate's CleanConnectionSetting, so the candidate and
        // the stored values match on scheme, host and port only.
        string connectionSetting = new UriBuilder(uri.Scheme, uri.Host, uri.Port).ToString();
        // The device's own record is excluded, so resubmitting its current endpoint passes.
        var found = reader.Get().Any(old => old.ResponseId != changeCommand.AggregateId
                                   && old.ConnectionSetting == connectionSetting);

        if (found)
        {
            logger.LogWarning("Validating ConnnectionSetting. Aggregate {AggregateId}. Result -> found other Aggregate with same ConnectionSetting : {ConnectionSetting}",
                changeCommand.AggregateId, changeCommand.ConnectionSetting);
        }
        return found;
    }
}
