/*
 * Handles discovery queries and commands for testers: searching the network, listing and looking
 * up discovered testers, probing a tester by address, and decoupling one. A search runs discovery
 * first, then sends one update notification per found device, then one list-change notification.
 * The list and lookup queries read the devices the discovery service currently holds and map each
 * one with the controller target version. The list query also hides testers already held by the
 * controller manager, which it obtains through a factory on every call.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Domain.Controller.Discovery;

public class DiscoveryManager : IDiscoveryManager,
    IListQueryHandler<ListDiscoveredController, DiscoveredTesterDto>,
    IQueryHandler<ListDiscoveredController, ListResult<DiscoveredTesterDto>>,
    ISingleQueryHandler<GetDiscoveredController, DiscoveredTesterDto>,
    IQueryHandler<GetDiscoveredController, SingleResult<DiscoveredTesterDto>>,
    ISingleQueryHandler<CheckTester, DiscoveredTesterDto>,
    IQueryHandler<CheckTester, SingleResult<DiscoveredTesterDto>>,
    ICommandHandler<SearchTesterCommand>,
    ICommandHandler<DecoupleTesterCommand>
{
    private readonly IControllerDiscovery _controllerDiscovery;
    private readonly IControllerVersionNumbers _versionNumbers;
    private readonly INotificationService _notificationService;
    private readonly Func<IControllerManager> _controllerManagerFactory;


    public DiscoveryManager(IControllerDiscovery controllerDiscovery, 
     IControllerVersionNumbers versionNumbers, 
     INotificationService notificationService,
     Func<IControllerManager> controllerManagerFactory)
    {
        _controllerDiscovery = controllerDiscovery;
        _versionNumbers = versionNumbers;
        _notificationService = notificationService;
        _controllerManagerFactory = controllerManagerFactory;
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<SearchTesterCommand> context)
    {
        var cancellationToken = context.CancellationToken;

        // The search is awaited before any notification is sent, so listeners only hear of devices
        // the search actually returned.
        var foundDevices = await _controllerDiscovery.SearchAsync(cancellationToken).ConfigureAwait(false);
        foreach (var device in foundDevices)
        {
            await _notificationService
                .NotifyOnUpdateAsync("DiscoveredController", device.UdnId, nameof(SearchTesterCommand))
                .ConfigureAwait(false);
        }

        // The list-change notice is sent once, after all per-device updates, even when nothing was
        // found.
        await _notificationService
            .NotifyOnListChangeAsync("DiscoveredController", nameof(SearchTesterCommand))
            .ConfigureAwait(false);

        return CommandResult.Ok();
    }

    public Task<ListResult<DiscoveredTesterDto>> HandleAsync(QueryContext<ListDiscoveredController> context)
    {

        var request = context.Query;

        // These are the start ids of controllers the manager already holds; discovered testers
        // whose Id matches one of them are left out of the list.
        var connectedStartIds = _controllerManagerFactory.Invoke().GetAllControllers()
            .Select(i => i.ConnectionState.ControllerStartId).ToArray();
        
        var version = _versionNumbers.GetControllerTargetVersionNumber();
        var devices = _controllerDiscovery.GetDevices().ToArray();

        // Merging runs before filtering, so a tester seen on several addresses appears only once
        // and the address filter checks all of its addresses.
        devices = CombineMultipleAddresses(devices).ToArray();

        // The filter is matched with Like against the name, the server name when present, or any
        // address; a null filter keeps every entry.
        var allDevices = devices.Where(i => !connectedStartIds.Contains(i.Id))
            .Select(i => i.ToDto(version))
            .Where(i => request.Filter == null 
                        || i.Name.Like(request.Filter) 
                        || (i.ServerName?.Like(request.Filter) == true) 
                        || i.NetworkAddresses.Any(n  => n.Like(request.Filter))).ToList();

        var page = request.Page;

        // With page index 2 and size 10, the first 20 entries are skipped and up to 10 are taken,
        // while TotalCount still reports the full filtered count.
        if (page is not null)
        {
            return Task.FromResult(new ListResult<DiscoveredTesterDto>()
            {
                Items = allDevices.Skip(page.PageIndex * page.PageSize)
                    .Take(page.PageSize).ToArray(),
                TotalCount = allDevices.Count
            });
        }
        
        // Without a page, the whole filtered list is returned through the cast to ListResult.
        return Task.FromResult((ListResult<DiscoveredTesterDto>)allDevices.ToArray());

    }

    /// <summary>
    /// Groups testers by Id and keeps one entry per group, taking every field from the first entry
    /// and the group's addresses combined without duplicates. For example, entries with addresses
    /// [A] and [A, B] become one entry with [A, B].
    /// </summary>
    private IEnumerable<DiscoveredTester> CombineMultipleAddresses(IEnumerable<DiscoveredTester> items)
    {


        var result = new List<DiscoveredTester>();
        foreach (var discoveredTesterGroup in items.GroupBy(i => i.Id))
        {
            var clone = discoveredTesterGroup.First().CloneUsingJson() with
            {
                NetworkAddresses = discoveredTesterGroup.SelectMany(i => i.NetworkAddresses).Distinct().ToArray(),
            };
            result.Add(clone);
        }

        return result;
    }

    public Task<SingleResult<DiscoveredTesterDto>> HandleAsync(QueryContext<GetDiscoveredController> context)
    {
        var request = context.Query;
        var version = _versionNumbers.GetControllerTargetVersionNumber();
        // Unlike the list query, entries are not merged here, so only the first matching entry's
        // addresses are returned.
        var device = _controllerDiscovery.GetDevices()
            .FirstOrDefault(i => i.UdnId == request.DiscoveredControllerId)?.ToDto(version);

        // When no device matches, null is passed to ToSingleResult.
        return Task.FromResult(device.ToSingleResult());
    }
    
    public async Task<SingleResult<DiscoveredTesterDto>> HandleAsync(QueryContext<CheckTester> context)
    {
        var request = context.Query;

        // An address list whose first item is "simulated" skips the network check and returns a
        // simulation tester with a new random Id on each call. An empty list yields null here and
        // goes on to the real check.
        if (request.NetworkAddresses.FirstOrDefault() == "simulated")
        {
            return new DiscoveredTesterDto()
            {
                Id = Guid.NewGuid(),
                NetworkAddresses = request.NetworkAddresses,
                Name = request.NetworkAddresses.First(),
                SecureConnection = true,
                TesterType = Domain.Common.Contract.Controllers.TesterTypeDto.Simulation,
                ServerName = null,
                Version = "",
                TargetVersion = ""
            };
        }
        
        var device = await _controllerDiscovery.CheckByNetworkAddressAsync(request.NetworkAddresses).ConfigureAwait(false);
        var version = _versionNumbers.GetControllerTargetVersionNumber();

        // A null device from the check yields a null result through the mapping's null guard.
        return device.ToDto(version);
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<DecoupleTesterCommand> context)
    {
        var command = context.Command;
        // Any exception from the discovery service propagates out of this await instead of
        // becoming a failed command result.
        await _controllerDiscovery.DecoupleAsync(command.TesterHostname, command.MajorVersion).ConfigureAwait(false);

        return CommandResult.Ok();
    }
}
