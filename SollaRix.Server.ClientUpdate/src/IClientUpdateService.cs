using SollaRix.Server.ClientUpdate.Queries;
using SollaRix.Server.Commands;

namespace SollaRix.Server.ClientUpdate;

/// <summary>
/// Tells clients which version is current and where to download its setup.
/// </summary>
public interface IClientUpdateService : ISingleQueryHandler<GetUpdateInfoForClient, ClientUpdateInfo>;
