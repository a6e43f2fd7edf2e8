/*
 * Checks the connect wizard's step view models and the grid data provider behind the list pages.
 * Each step view model decides from its own state whether Next may be clicked, and the test reads
 * that answer after every change it makes to the state. ElGridSubscriptionDataProvider is driven
 * through ListConnection, which records every list subscription it hands out and whether that
 * subscription was disposed. This lets the test count resubscriptions and see which one was
 * dropped.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;
using SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using Microsoft.Extensions.Logging.Abstractions;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the PAT-Tester connect wizard's steps and of the live grid subscriptions the list pages rest on.</summary>
public class ControllerUiRulesTests
{
    [Fact]
    public void Connect_wizard_goes_on_only_when_its_checks_passed()
    {
        // One discovered tester. Later a copy with a new Id is added, so the selection holds two
        // distinct entries.
        var tester = new DiscoveredTesterDto
        {
            Id = Guid.NewGuid(), Name = "pat", NetworkAddresses = ["10.0.0.2"], TesterType = default,
            ServerName = "", Version = "1.0", TargetVersion = "1.0", SecureConnection = true
        };
        var discovery = new DiscoveryStepViewModel();
        // With nothing selected the button reads Skip. One selection turns it into an enabled
        // Next, and two selections block it.
        Assert.Equal("Skip", discovery.GetNextName());
        discovery.SelectedDiscoveredTesters = [tester];
        Assert.Equal("Next", discovery.GetNextName());
        Assert.True(discovery.CanClickNext());
        discovery.SelectedDiscoveredTesters = [tester, tester with { Id = Guid.NewGuid() }];
        Assert.False(discovery.CanClickNext());

        var details = new ConnectionDetailsStepViewModel();
        details.PatConnectStatus.Name = "pat";
        details.PatConnectStatus.NetworkAddress = "10.0.0.2";
        details.PatConnectStatus.StatusOfName = new() { IsNameAvailable = true };
        // Next requires the network check to report IsNotInUse as true, not null, and also
        // requires the name to be available.
        details.PatConnectStatus.StatusOfNetwork = new() { StatusWorks = true, IsNotInUse = null };
        Assert.False(details.CanClickNext());
        details.PatConnectStatus.StatusOfNetwork = new() { StatusWorks = true, IsNotInUse = true };
        Assert.True(details.CanClickNext());
        details.PatConnectStatus.StatusOfName = new() { IsNameAvailable = false };
        Assert.False(details.CanClickNext());

        // The couple step blocks Next until IsCoupledToThisServer is set. Once coupled, both the
        // back and cancel buttons disappear.
        var couple = new CoupleStepViewModel();
        Assert.False(couple.CanClickNext());
        Assert.True(couple.HasCancelButton());
        couple.IsCoupledToThisServer = true;
        Assert.True(couple.CanClickNext());
        Assert.False(couple.HasBackButton());
        Assert.False(couple.HasCancelButton());
    }

    [Fact]
    public async Task Grid_subscription_is_replaced_only_when_the_query_changes_and_a_failed_list_shows_empty()
    {
        var connection = new ListConnection();
        // QueryFactory builds a query from the search term and page index, using page 0 when no
        // page is given. The test expects a new subscription only when this query differs.
        var provider = new ElGridSubscriptionDataProvider<TemperatureControlScriptDto>(connection, NullLogger<ElGridSubscriptionDataProvider<TemperatureControlScriptDto>>.Instance)
        {
            QueryFactory = (search, page) => new ListTemperatureControllerScripts { SearchString = search?.Term, CurrentPage = page?.Index ?? 0 }
        };
        List<TemperatureControlScriptDto>? items = null;
        // Starts at -1 so that the null count set after the failed result can be told apart from
        // the initial value.
        long? total = -1;
        Task OnData(List<TemperatureControlScriptDto> data, long? count) { items = data; total = count; return Task.CompletedTask; }

        await provider.StartOrReloadIfChangedAsync(new ElGridSearch { Term = "a" }, new ElGridPage(), OnData);
        // The same term a second time must reuse the open subscription, so only one is recorded.
        await provider.StartOrReloadIfChangedAsync(new ElGridSearch { Term = "a" }, new ElGridPage(), OnData);
        Assert.Single(connection.Subscriptions);

        // A failed result is pushed into the first subscription. The provider is expected to hand
        // OnData an empty list and a null count.
        connection.Subscriptions[0].Subject.OnNext(Result.Fail<SubscriptionListResult<TemperatureControlScriptDto>>("server down"));
        // The callback may run after OnNext returns, so the test polls until items is set.
        await WaitForAsync(() => items != null);
        Assert.Empty(items!);
        Assert.Null(total);

        // A new term changes the query. The old subscription must be disposed and a second one
        // opened.
        await provider.StartOrReloadIfChangedAsync(new ElGridSearch { Term = "b" }, new ElGridPage(), OnData);
        Assert.Equal(2, connection.Subscriptions.Count);
        Assert.True(connection.Subscriptions[0].Disposed);
        Assert.False(connection.Subscriptions[1].Disposed);

        // Disposing the provider must also dispose the subscription it currently holds.
        provider.Dispose();
        Assert.True(connection.Subscriptions[1].Disposed);
    }

    /// <summary>
    /// Polls up to 100 times at 20 ms intervals, about two seconds in all. It returns without
    /// failing if the condition never holds, and the asserts after the call report that case.
    /// </summary>
    private static async Task WaitForAsync(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(20);
    }

    private class Subscription
    {
        public Subject<Result<SubscriptionListResult<TemperatureControlScriptDto>>> Subject { get; } = new();
        public bool Disposed { get; set; }
    }

    /// <summary>Hands out one observable per list subscription and notes when it is dropped.</summary>
    private class ListConnection : IMappedServerConnection
    {
        public List<Subscription> Subscriptions { get; } = [];

        public IObservable<Result<SubscriptionListResult<TModel>>> SubscribeToList<TModel>(IListQuery<TModel> query) where TModel : IServerDto
        {
            var subscription = new Subscription();
            Subscriptions.Add(subscription);
            // The record is made when SubscribeToList is called. The subject is only subscribed
            // when the provider subscribes, and disposing that subscription sets Disposed before
            // releasing the inner one.
            return Observable.Create<Result<SubscriptionListResult<TModel>>>(observer =>
            {
                // The subject is typed for TemperatureControlScriptDto. The cast through object
                // lets the generic method return it, and throws an InvalidCastException on
                // subscribe for any other TModel.
                var inner = ((IObservable<Result<SubscriptionListResult<TModel>>>)(object)subscription.Subject).Subscribe(observer);
                return Disposable.Create(() => { subscription.Disposed = true; inner.Dispose(); });
            });
        }

        /// <summary>
        /// Single-item subscriptions throw, so any call to them fails the test.
        /// </summary>
        public IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISingleQuery<TModel> query) where TModel : IServerDto => throw new NotSupportedException();

        public IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISubscribableSingleQuery<TModel> query) where TModel : IServerDto => throw new NotSupportedException();
    }
}
