using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

/// <summary>
/// Stores the settings of the known controllers (name, addresses, coupling).
/// </summary>
public interface IControllerRepository : IDefaultRepository<ControllerSettings>;
