/*
 * Drives MappedServerConnection.SubscribeToList with list events from FakeServer and checks the
 * list each event produces. Each Send pushes one ParsedEntityListEvent into a subject. The
 * connection applies that event's Set, Added, Updated, Removed and Order parts to the list it
 * holds and emits a SubscriptionListResult. Subscribe collects every result, so lists[^1] is the
 * state after the last event, and the tests read it right after Send without waiting.
 */
using System.Reactive.Subjects;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Backend;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>
/// A list page's subscription: the events a ClientNotificationSubscription hands on (set, added, updated,
/// removed, order) turn into the list the page shows, through MappedServerConnection as Program registers it.
/// </summary>
public class ListSubscriptionRulesTests
{
    /// <summary>
    /// Ids shared by all tests; each test builds its own list from them.
    /// </summary>
    private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

    [Fact]
    public void A_set_replaces_the_whole_list()
    {
        var (server, lists) = Subscribe();

        server.Send(set: [Cell(A, "a"), Cell(B, "b")], total: 2);
        // The second set discards A and B rather than merging with them.
        server.Send(set: [Cell(C, "c")], total: 1);

        Assert.Equal([C], lists[^1].Items.Select(i => i.Id));
        Assert.Equal(1, lists[^1].TotalCount);
    }

    [Fact]
    public void Added_items_join_the_end_and_removed_ids_leave_with_the_new_total()
    {
        var (server, lists) = Subscribe();
        server.Send(set: [Cell(A, "a"), Cell(B, "b")], total: 2);

        // Added items go after the existing ones, and the event's total replaces the count.
        server.Send(added: [Cell(C, "c")], total: 3);
        Assert.Equal([A, B, C], lists[^1].Items.Select(i => i.Id));

        server.Send(removed: [A], total: 2);
        Assert.Equal([B, C], lists[^1].Items.Select(i => i.Id));
        Assert.Equal(2, lists[^1].TotalCount);
    }

    [Fact]
    public void An_item_added_to_a_list_that_started_empty_is_shown()
    {
        var (server, lists) = Subscribe();
        // An empty set followed by an add: the added item must still appear in the list.
        server.Send(set: [], total: 0);

        server.Send(added: [Cell(A, "a")], total: 1);

        Assert.Equal([A], lists[^1].Items.Select(i => i.Id));
        Assert.Equal(1, lists[^1].TotalCount);
    }

    [Fact]
    public void A_changed_item_is_copied_onto_the_item_the_page_holds_and_unknown_ids_change_nothing()
    {
        var (server, lists) = Subscribe();
        server.Send(set: [Cell(A, "a"), Cell(B, "b")]);
        // The page keeps a reference to the first item. An update must change that same object,
        // not replace it.
        var held = lists[^1].Items[0];

        // C is not in the list, so its update is ignored and no item is added.
        server.Send(updated: [Cell(A, "renamed"), Cell(C, "stranger")]);

        Assert.Same(held, lists[^1].Items[0]);
        Assert.Equal(["renamed", "b"], lists[^1].Items.Select(i => i.Name));
    }

    [Fact]
    public void A_patch_changes_only_the_item_with_its_id()
    {
        var (server, lists) = Subscribe();
        server.Send(set: [Cell(A, "a"), Cell(B, "b")]);

        // With ValueType Rename, the updated value is a patch. It is applied through
        // CellDto.ApplyPatch to the item with id B only.
        server.Send(updated: [new ParsedEntityListEventItem(B, new Rename("patched"))], valueType: typeof(Rename));

        Assert.Equal(["a", "patched"], lists[^1].Items.Select(i => i.Name));
    }

    [Fact]
    public void An_order_sorts_the_list_by_the_given_ids()
    {
        var (server, lists) = Subscribe();
        server.Send(set: [Cell(A, "a"), Cell(B, "b"), Cell(C, "c")]);

        // Order names every id, and the list is rearranged to follow it.
        server.Send(order: [C, A, B]);

        Assert.Equal([C, A, B], lists[^1].Items.Select(i => i.Id));
    }

    /// <summary>
    /// Subscribes once and fails the test on any error result, so every collected entry holds a
    /// value.
    /// </summary>
    private static (FakeServer, List<SubscriptionListResult<CellDto>>) Subscribe()
    {
        var server = new FakeServer();
        var lists = new List<SubscriptionListResult<CellDto>>();
        new MappedServerConnection(server).SubscribeToList(new ListCellsQuery()).Subscribe(r =>
        {
            Assert.False(r.HasError, r.ErrorReason?.ToString());
            lists.Add(r.Value);
        });
        return (server, lists);
    }

    /// <summary>
    /// Wraps a cell as an event item under its own id.
    /// </summary>
    private static ParsedEntityListEventItem Cell(Guid id, string name) => new(id, new CellDto { Id = id, Name = name });

    public class CellDto : IServerDto, IPatchable
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        /// <summary>
        /// Any patch other than Rename throws an InvalidCastException; the tests send only Rename
        /// patches.
        /// </summary>
        public void ApplyPatch(IPatch patch) => Name = ((Rename)patch).Name;
    }

    private record Rename(string Name) : IPatch;

    /// <summary>
    /// The entity name Cell matches the name that FakeServer puts on each removed entry.
    /// </summary>
    [EntityInformation(Name = "Cell")]
    private class ListCellsQuery : IListQuery<CellDto>
    {
        public IQuery CreateSingleQuery(Guid id) => throw new NotSupportedException();
        public Guid GetIdForModel(CellDto model) => model.Id;
    }

    /// <summary>Plays the server's list events as ServerConnection.Subscribe hands them on.</summary>
    private class FakeServer : IServerConnection
    {
        private readonly Subject<Result<ParsedEntityListEvent>> _events = new();

        /// <summary>
        /// Every list part left out becomes an empty array, Order and TotalCount stay null, and
        /// ValueType defaults to CellDto. Each event is sent as an Ok result.
        /// </summary>
        public void Send(ParsedEntityListEventItem[]? set = null, ParsedEntityListEventItem[]? added = null,
            ParsedEntityListEventItem[]? updated = null, Guid[]? removed = null, Guid[]? order = null, long? total = null,
            Type? valueType = null) =>
            _events.OnNext(Result.Ok(new ParsedEntityListEvent
            {
                ValueType = valueType ?? typeof(CellDto),
                Set = set ?? [],
                Added = added ?? [],
                Updated = updated ?? [],
                Removed = (removed ?? []).Select(id => new ParsedEntityListEventRemoved("Cell", id)).ToArray(),
                Order = order,
                TotalCount = total,
                ServerProcessingMilliseconds = 1,
            }));

        /// <summary>
        /// Every query gets the same subject, so each event reaches every subscription made through
        /// this server.
        /// </summary>
        public IObservable<Result<ParsedEntityListEvent>> Subscribe(IQuery query) => _events;

        /// <summary>
        /// Members the list subscription does not reach throw, so calling any of them fails the
        /// test.
        /// </summary>
        public IObservable<ServerConnectionResult> IsConnected => throw new NotSupportedException();
        public IObservable<ServerInfo?> ServerInfo => throw new NotSupportedException();
        public IObservable<Result<T>> SubscribeSingle<T>(ISingleQuery<T> query) => throw new NotSupportedException();
        public IObservable<Result<T>> SubscribeSingle<T>(ISubscribableSingleQuery<T> query) => throw new NotSupportedException();
        public IObservable<Result<ScriptExecutionOutputLineDto[]>> Stream(StreamRequest request) => throw new NotSupportedException();
        public Task<ICommandResultDto> ExecuteAsync(ICommand request) => throw new NotSupportedException();
        public Task<ICommandResultDto> ExecuteJsonAsync(ICommand request) => throw new NotSupportedException();
        public Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query) where TResult : IServerDto => throw new NotSupportedException();
        public Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto => throw new NotSupportedException();
        public Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query) where TResult : IServerDto => throw new NotSupportedException();
    }
}
