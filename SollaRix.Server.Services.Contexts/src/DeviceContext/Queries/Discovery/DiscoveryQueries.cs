using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Discovery;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Utils.Common.Guids;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.Discovery;

/// <summary>
/// Pages through the controllers discovery has found, by name; the filter matches part of the name.
/// </summary>
public class GetDiscoveredDevices : IHandlePagedQuery<GetFilteredDiscoveredDevices, DiscoveredDevice>
{
    private readonly IDiscoveredDevicesCollection _discoveredDevices;

    public GetDiscoveredDevices(IDiscoveredDevicesCollection discoveredDevices)
    {
        _discoveredDevices = discoveredDevices;
    }

    public Task<PagedQueryResponse<DiscoveredDevice>> HandleAsync(GetFilteredDiscoveredDevices query, CancellationToken token)
    {
        var devices = _discoveredDevices.DiscoveredDevices
            .Where(device => string.IsNullOrEmpty(query.Filter) ||
                             (device.Name ?? string.Empty).Contains(query.Filter, StringComparison.OrdinalIgnoreCase))
            .OrderBy(device => device.Name)
            .ToList();
        return Task.FromResult(DiscoveryPages.ToPage(devices, query));
    }
}

/// <summary>
/// The tester types a device can be added as: every known controller type, with the picture a new
/// device of it shows and an id that stays the same for the type.
/// </summary>
public class GetTesterTypes : IHandlePagedQuery<GetQuery, TesterTypeItem>
{
    public Task<PagedQueryResponse<TesterTypeItem>> HandleAsync(GetQuery query, CancellationToken token)
    {
        var types = Enum.GetValues<ControllerType>()
            .Where(type => type != ControllerType.Unknown)
            .Select(type => new TesterTypeItem
            {
                Name = type.ToString(), Type = type, Base64Picture = DeviceResponsesReadModelBuilder.DefaultBase64Picture,
                ResponseId = DeterministicGuid.ToDeterministicGuid(nameof(ControllerType) + "." + type, null), IsSuccessful = true
            })
            .ToList();
        return Task.FromResult(DiscoveryPages.ToPage(types, query));
    }
}

internal static class DiscoveryPages
{
    public static PagedQueryResponse<T> ToPage<T>(IReadOnlyList<T> items, PagedQueryRequestBase query) where T : IResponse
    {
        return new PagedQueryResponse<T>
        {
            PageSize = query.PageSize,
            PageNumber = query.PageNumber,
            TotalPages = (int)Math.Ceiling((double)items.Count / query.PageSize),
            TotalResults = items.Count,
            Responses = items.Skip(query.PageSize * (query.PageNumber - 1)).Take(query.PageSize).ToList()
        };
    }
}
