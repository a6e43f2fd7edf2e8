using Microsoft.Extensions.Logging;
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.CQRS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Notifications;

/// <summary>
/// Re-runs a subscriber's query after a change and turns the result into an event: the full list,
/// the added/removed difference against what was last published, or the single updated item.
/// </summary>
public class GenericEntityService : IGenericEntityService
{
    private readonly ICommandExecutor _executor;
    private readonly ILogger<GenericEntityService> _logger;

    // Default thresholds (milliseconds)
    private const int SlowQueryThresholdInfoMs = 500;
    private const int SlowQueryThresholdWarningMs = 1000;

    public GenericEntityService(
        ILogger<GenericEntityService> logger,
        ICommandExecutor executor)
    {
        _logger = logger;
        _executor = executor;
    }

    private void LogSlowQuery(string entityType, string queryType, Guid? entityId, long durationMs)
    {
        // Thresholds are strict: 1000ms exactly logs at information level, 500ms exactly logs
        // nothing.
        if (durationMs > SlowQueryThresholdWarningMs)
        {
            var entityInfo = entityId.HasValue ? $" for entity ID {entityId}" : string.Empty;
            _logger.LogWarning(
                "Slow query detected while handling {QueryType} for {EntityType}{EntityInfo} took {Duration}ms",
                queryType, entityType, entityInfo, durationMs);
        }
        else if (durationMs > SlowQueryThresholdInfoMs)
        {
            var entityInfo = entityId.HasValue ? $" for entity ID {entityId}" : string.Empty;
            _logger.LogInformation(
                "Slow query detected while handling {QueryType} for {EntityType}{EntityInfo} took {Duration}ms",
                queryType, entityType, entityInfo, durationMs);
        }
    }

    /// <summary>
    /// With an empty lastPublishedIds the whole list is returned as is; otherwise only the
    /// difference, or null when nothing was added or removed.
    /// </summary>
    public async Task<EntityListEvent?> HandleCompleteListAsync(string entityType, IQuery query, ICollection<Guid> lastPublishedIds, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();

        // Execute query 
        var entityListEvent = await this.GetEntitiesAsync(query, entityType, cancellationToken).ConfigureAwait(false);

        stopwatch.Stop();

        // Log elapsed database query execution time
        LogSlowQuery(entityType, query.GetType().Name, null, stopwatch.ElapsedMilliseconds);

        // If there are any published entity ids, 
        if (lastPublishedIds.Any())
        {
            // for all set items that are not in the lastPublishedIds list, copy as 'added'. 
            // for all items in the updateEntitiesIds list that are not in the set list, copy as 'removed'.
            // create an event with the other data from the result and the added and removed lists.

            var set = entityListEvent.Set ?? Array.Empty<EntityListEventItem>();
            // Items still present are neither added nor removed, so value changes to them are not
            // reported here. Example: published {A,B}, query returns {B,C} gives Added [C] and
            // Removed [A].
            var evt = new EntityListEvent
            {
                ValueType = entityListEvent.ValueType,
                Added = set.Where(i => !lastPublishedIds.Contains(i.EntityId)).ToArray(),
                Removed = lastPublishedIds.Where(i => !set.Select(setItem => setItem.EntityId).Contains(i)).Select(i => new EntityListEventRemoved(entityType, i)).ToArray(),
                TotalCount = entityListEvent.TotalCount,
                Order = entityListEvent.Order,
                ServerDurationMilliseconds = stopwatch.ElapsedMilliseconds // We still include the initial query
            };

            // If there are no addided or removed entities do not publish the event
            if (evt.Added.Length == 0 && evt.Removed.Length == 0)
            {
                // Null tells the caller there is nothing to publish; updates to unchanged members
                // are carried by HandleUpdatedEntityAsync.
                return null;
            }

            return evt;
        }

        // The first publish carries Set, Order and TotalCount and leaves Added and Removed unset.
        return entityListEvent;
    }

    /// <summary>
    /// Queries only the one item; an empty Updated array means the item no longer matches, for
    /// example a single result whose ObjectResult is null.
    /// </summary>
    public async Task<EntityListEvent?> HandleUpdatedEntityAsync(string entityType, IQuery query, Guid entityIdOfUpdatedItem, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();

        // Convert the query to a single query
        var entityListEvent = await this.GetEntitiesAsync(query, entityType, entityIdOfUpdatedItem, cancellationToken).ConfigureAwait(false);

        stopwatch.Stop();

        // Log elapsed database query execution time
        LogSlowQuery(entityType, query.GetType().Name, entityIdOfUpdatedItem, stopwatch.ElapsedMilliseconds);

        var set = entityListEvent.Set ?? Array.Empty<EntityListEventItem>();
        // Only Updated is filled; Set, Order and TotalCount from the single-item query are not
        // passed on.
        var evt = new EntityListEvent
        {
            ValueType = entityListEvent.ValueType,
            Updated = set.Where(i => i.EntityId == entityIdOfUpdatedItem).ToArray(),
            ServerDurationMilliseconds = stopwatch.ElapsedMilliseconds // We still include the initial query
        };

        return evt;
    }

    private async Task<EntityListEvent?> GetEntitiesAsync(IQuery query, string entityType, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();

        // Unwrap the return type and get the return type
        var returnEntityType = query.GetQueryEntityType();

        // Fetch the value
        var value = await _executor.ExecuteTypelessQueryAsync(query, cancellationToken).ConfigureAwait(false);

        stopwatch.Stop();

        return HandleResult(returnEntityType, value, entityType, stopwatch.ElapsedMilliseconds);
    }

    private async Task<EntityListEvent?> GetEntitiesAsync(IQuery query, string entityType, Guid updatedId, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();

        // Unwrap the return type and get the return type
        var returnEntityType = query.GetQueryEntityType();

        // Create a query for a single instance
        var singleInstanceQuery = CreateSingleInstance(query, updatedId);

        // Fetch the value
        var value = await _executor.ExecuteTypelessQueryAsync(singleInstanceQuery, cancellationToken).ConfigureAwait(false);

        stopwatch.Stop();

        return HandleResult(returnEntityType, value, entityType, stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Normalises a list result, an IListResult, a single object or null into an event whose Order
    /// follows the query's own ordering.
    /// </summary>
    private static EntityListEvent HandleResult(Type returnEntityType, object? queryResult, string entityType, long elapsedMilliseconds)
    {
        // The returned item type must have an Id property.
        var idProperty = returnEntityType.GetProperty("Id");

        // EntityId comes from the Id property by reflection, so a type without a Guid Id cannot be
        // diffed or matched to updates.
        if (idProperty == null)
        {
            throw new ArgumentException($"Objects in query result ({returnEntityType.Name}) does not have the required 'Id' property.");
        }

        // Verify that the idProperty is a Guid type
        if (idProperty.PropertyType != typeof(Guid))
        {
            throw new ArgumentException($"The 'Id' property is not of type Guid.");
        }

        // Fetch the total count from the query result if it exists
        var itemsEnumerable = queryResult as IEnumerable;
        long? totalCount = null;

        // TotalCount stays null unless the result is an IListResult that reports one, so a paged
        // list can report more than it sets.
        if (queryResult is IListResult listResult)
        {
            if (listResult.TotalCount is not null)
                totalCount = listResult.TotalCount;
        }

        // List result has its own way of describing all the items as an enumeration (always result in an EntityListEventItem)
        if (itemsEnumerable == null && queryResult is IListResult itemsListResult)
        {
            // Checked only when the result is not itself enumerable, so an enumerable IListResult
            // is iterated directly.
            itemsEnumerable = itemsListResult.GetItems() ?? Array.Empty<object>();
        }

        // Plain items will be prefixed with EntityType and added with reference to the entity (in case of complex data in ISingleResult)
        if (itemsEnumerable == null && queryResult != null)
        {
            // A non-enumerable result such as an ISingleResult becomes a one-item list.
            itemsEnumerable = new object[] { queryResult };
        }

        if (itemsEnumerable is null)
            itemsEnumerable = Array.Empty<object>();

        // OfType drops null elements before Id is read.
        var items = itemsEnumerable
             .OfType<object>()
            // Exclude all items that are single results and do not have a value, (these are null object pattern results that should not be updated)
            .Where(i => i is not ISingleResult singleResult || singleResult.ObjectResult != null)
            .Select(i => UnpackResult(entityType, idProperty, i))
            .ToArray();

        var evt = new EntityListEvent
        {
            ValueType = returnEntityType.Name,
            Set = items,
            Order = items.Select(i => i.EntityId).ToArray(),
            TotalCount = totalCount,
            ServerDurationMilliseconds = elapsedMilliseconds
        };

        return evt;
    }

    /// <summary>
    /// Wrapped results report the Id of ObjectResult and carry Connected; plain objects have no
    /// connection data.
    /// </summary>
    private static EntityListEventItem UnpackResult(string entityType, PropertyInfo idProperty, object i)
    {
        if (i is ISingleResult sr)
        {
            var srItem = new EntityListEventItem
            {
                EntityType = entityType,
                EntityId = (Guid)idProperty.GetValue(sr.ObjectResult)!,
                Value = sr.ObjectResult,
                Connected = sr.Connected
            };

            return srItem;
        }

        if (i is IListResultItem listResultItem)
        {
            var lrItem = new EntityListEventItem
            {
                EntityType = entityType,
                EntityId = (Guid)idProperty.GetValue(listResultItem.ObjectResult)!,
                Value = listResultItem.ObjectResult,
                Connected = listResultItem.Connected
            };

            return lrItem;
        }

        var item = new EntityListEventItem
        {
            EntityType = entityType,
            EntityId = (Guid)idProperty.GetValue(i)!,
            Value = i,
            Connected = null
        };

        return item;
    }

    /// <summary>
    /// An update re-queries one entity, so the single query must return the list query's element
    /// type or the item would be unpacked against the wrong Id property.
    /// </summary>
    private IQuery CreateSingleInstance(IQuery query, Guid entityId)
    {
        if (query is IListQuery listInstance)
        {
            var singleQuery = listInstance.CreateSingleQuery(entityId);

            var listTypeArg = query.GetQueryEntityType().UnwrapArrayType();
            var singleTypeArg = singleQuery.GetQueryEntityType();

            if (listTypeArg != singleTypeArg)
            {
                throw new Exception($"For the list query {query.GetType().Name} the single query {singleQuery.GetType().Name} has a different return type. Exprected: {listTypeArg?.Name}");
            }

            return singleQuery;
        }

        // A single query already targets one entity and is reused unchanged.
        if (query is ISingleQuery)
            return query;

        throw new NotSupportedException($"{query.GetType().FullName} must implement {typeof(IListQuery<>).FullName} or {typeof(ISingleQuery<>).FullName} for update events to work");
    }
}
