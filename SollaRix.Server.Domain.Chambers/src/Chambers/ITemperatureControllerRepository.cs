using SollaRix.Server.Domain.Chambers.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Chambers.Chambers;

/// <summary>
/// Stores the configured temperature controllers.
/// </summary>
public interface ITemperatureControllerRepository : IDefaultRepository<TemperatureController>, IDisposable;
