/*
 * Turns the event stream of a server subscription into view models, either one entity or a list of
 * entities. The public methods pass no mapping, so each item's value is cast straight to the model
 * type; the private generic methods can also take a client mapping. Each private method keeps its
 * current view model or array in locals captured by the event selector, so every event is applied
 * on top of what earlier events left: a set replaces it, updates and patches change it, and adds
 * and removes reshape the list. Both also record, once, the time to the first event and the server
 * processing time that event reported.
 */
using System.Diagnostics;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Hubs;
using SollaRix.Server.Utils.Common.Mapping;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.WebUi.Backend;

internal class MappedServerConnection : IMappedServerConnection
{
    private readonly IServerConnection _connection;

    public MappedServerConnection(IServerConnection connection)
    {
        _connection = connection;
    }

    /// <summary>
    /// Yields one SubscriptionResult per event. A patch event changes the view model kept from
    /// earlier events. Otherwise the first set item, or failing that the first updated item, is
    /// mapped into a new view model, and an event with neither clears it to default.
    /// </summary>
    private IObservable<Result<SubscriptionResult<TViewModel>>> Subscribe<TModel, TViewModel>(
        string entityType,
        IQuery query,
        IClientMapping<TModel, TViewModel>? mapping
    ) where TModel : IServerDto
    {
        // Taken when this method runs, not when the observable is subscribed, so the first event's
        // elapsed time is measured from here.
        long initialLoading = Stopwatch.GetTimestamp();
        TimeSpan? initialLoadingTime = null;
        TimeSpan? initialServerProcessingTime = null;
        TViewModel? viewModel = default;

        return _connection.Subscribe(query).SelectResult(ev =>
        {
            // ??= keeps only the first event's values, so every later result repeats the same
            // initial times.
            initialLoadingTime ??= Stopwatch.GetElapsedTime(initialLoading);
            initialServerProcessingTime ??= TimeSpan.FromMilliseconds(ev.ServerProcessingMilliseconds);

            // If any updated value is a patch, this branch handles the whole event and any set
            // items in it are ignored.
            if (ev.Updated.Select(i => i.Value).OfType<IPatch>().Any())
            {
                // apply patches
                if (viewModel is IPatchable patchable)
                {
                    foreach (var patch in ev.Updated.Select(i => i.Value).OfType<IPatch>())
                    {
                        patchable.ApplyPatch(patch);
                    }
                }

                // Also reached when the kept view model is not IPatchable, including the default
                // before any set; it is then returned unchanged.
                return new SubscriptionResult<TViewModel>(viewModel!)
                    { InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
            }

            // Set items take precedence over updates, and only the first item is used when there
            // are several.
            var item = ev.Set.FirstOrDefault() ?? ev.Updated.FirstOrDefault();
            if (item is not null)
            {
                viewModel = Map(mapping, item);
                return new SubscriptionResult<TViewModel>(viewModel!)
                    { InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
            }

            // An event with no set or updated item resets the kept view model, so a following
            // patch has nothing to apply to.
            viewModel = default;
            return new SubscriptionResult<TViewModel>(viewModel!)
                { InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
        });
    }

    /// <summary>
    /// Keeps the array and total count between events and applies an event's parts in a fixed
    /// order: set, update, add, remove, total count, order. A set event returns at once, so any
    /// adds, removes or order carried with it are not applied.
    /// </summary>
    private IObservable<Result<SubscriptionListResult<TViewModel>>> SubscribeToList<TModel, TViewModel>(
        string entityType,
        IQuery query,
        IClientMapping<TModel, TViewModel>? mapping,
        Func<TViewModel, Guid> getId
    ) where TModel : IServerDto
    {
        long initialLoading = Stopwatch.GetTimestamp();
        TimeSpan? initialLoadingTime = null;
        TimeSpan? initialServerProcessingTime = null;

        TViewModel[]? viewModels = null;
        long? totalCount = null;

        return _connection.Subscribe(query).SelectResult(ev =>
        {
            initialLoadingTime ??= Stopwatch.GetElapsedTime(initialLoading);
            initialServerProcessingTime ??= TimeSpan.FromMilliseconds(ev.ServerProcessingMilliseconds);

            if (ev.Set.Any())
            {
                viewModels = ev.Set.Select(c => Map(mapping, c)).ToArray();
                totalCount = ev.TotalCount;
                return new SubscriptionListResult<TViewModel>(viewModels)
                    { TotalCount = totalCount, InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
            }

            if (ev.Updated.Any())
            {
                // Full updates carry values of the model type itself; each one is mapped and then
                // matched to stored view models through getId.
                if (typeof(TModel) == ev.ValueType)
                {
                    var updatedViewModels = ev.Updated.Select(k => Map(mapping, k)).ToArray();

                    if (updatedViewModels is null)
                    {
                        throw new Exception($"update must be after set");
                    }
                    if (viewModels is null)
                    {
                        throw new Exception($"view models must not be null on update");
                    }
                    // Every stored view model is compared with every update, so cost grows with
                    // both counts; a stored item with no matching update stays as it was.
                    for (int i = 0; i < viewModels.Length; i++)
                    {
                        foreach (var newModel in updatedViewModels)
                        {
                            if (getId(viewModels[i]) == getId(newModel))
                            {
                                // The stored instance stays in the array; SimpleMapper.Map
                                // receives the new model first and the stored one second, with an
                                // empty array as the third argument.
                                SimpleMapper.Map(newModel, viewModels[i], []);
                            }
                        }
                    }
                }
                else if (typeof(IPatch).IsAssignableFrom(ev.ValueType))
                {
                    // Patches that arrive before any set make the event return an empty list at
                    // once, so its add, remove and order parts are skipped.
                    if (viewModels == null)
                    {
                        return new SubscriptionListResult<TViewModel>(viewModels ?? Array.Empty<TViewModel>()) { TotalCount = totalCount, InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
                    }
                    foreach (var item in ev.Updated)
                    {
                        // Patches are matched by the item's EntityId; when no view model matches,
                        // viewModel is null and the else branch throws.
                        var viewModel = viewModels.FirstOrDefault(i => getId(i) == item.EntityId);
                        if (viewModel is IPatchable patchable)
                        {
                            var patch = (IPatch)item.Value!;
                            patchable.ApplyPatch(patch);
                        }
                        else
                        {
                            throw new Exception($"Existing view model {viewModel?.GetType().Name} is not an IPatchable");
                        }
                    }
                }
                else
                {
                    throw new NotSupportedException($"Type {ev.ValueType.Name} is not supported for an update");
                }
            }

            if (ev.Added.Any())
            {
                var added = ev.Added.Select(x => Map(mapping, x)).ToArray();
                // A list not yet set counts as empty, so an Add after an empty Set starts the list.
                viewModels = [..(viewModels ?? Array.Empty<TViewModel>()), ..added];
                totalCount = ev.TotalCount;
            }

            if (ev.Removed.Any())
            {
                // Keeps each view model whose getId is not among the removed entity ids, e.g. ids
                // [a, b, c] with removed [b] gives [a, c].
                viewModels = viewModels!.ExceptBy(ev.Removed.Select(i => i.EntityId), i => getId(i)).ToArray();
                totalCount = ev.TotalCount;
            }

            // Any event carrying a total count updates it, even one with no list changes.
            if (ev.TotalCount is not null)
            {
                totalCount = ev.TotalCount;
            }

            // Example: stored ids [a, b] with Order [b, a] give keys 1 and 0, so the result is [b,
            // a]; OrderBy is stable, so items with equal keys keep their relative order.
            if (ev.Order is not null)
            {
                // Items are sorted by their position in Order. An id missing from Order gets
                // FindIndex's not-found result (-1), and that result decides where the item ends up.
                viewModels = viewModels?.OrderBy(i => Array.FindIndex(ev.Order, o => o == getId(i))).ToArray();
            }

            // A list never set is reported as empty rather than null.
            return new SubscriptionListResult<TViewModel>(viewModels ?? Array.Empty<TViewModel>()) { TotalCount = totalCount, InitialLoadingTime = initialLoadingTime, InitialServerProcessingTime = initialServerProcessingTime };
        });
    }

    /// <summary>
    /// Both single-entity overloads pass no mapping, so event values must already be TModel
    /// instances.
    /// </summary>
    public IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISingleQuery<TModel> query) where TModel : IServerDto
    {
        return Subscribe<TModel, TModel>(query.EntityTypeName, query, null);
    }

    public IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISubscribableSingleQuery<TModel> query) where TModel : IServerDto
    {
        return Subscribe<TModel, TModel>(query.EntityTypeName, query, null);
    }

    public IObservable<Result<SubscriptionListResult<TModel>>> SubscribeToList<TModel>(IListQuery<TModel> query) where TModel : IServerDto
    {
        // GetIdForModel from the query becomes the key used to match updates, patches, removals
        // and order.
        return SubscribeToList<TModel, TModel>(query.EntityTypeName, query, null, query.GetIdForModel);
    }

    /// <summary>
    /// Without a mapping the value is cast straight to TViewModel; with one it is cast to TModel
    /// and converted by the mapping. A value of another type makes the cast throw.
    /// </summary>
    private static TViewModel Map<TModel, TViewModel>(IClientMapping<TModel, TViewModel>? mapping, ParsedEntityListEventItem item) where TModel : IServerDto
    {
        if (mapping is null)
            return (TViewModel)item.Value!;

        return mapping.Map((TModel)item.Value!);
    }
}
