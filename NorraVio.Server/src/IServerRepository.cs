/*
 * Stores coupled servers: created by name, removed by id, looked up by key.
 */
using NorraVio.Server.Model;

namespace NorraVio.Server;

public interface IServerRepository
{
    CoupledServer Couple(string name);

    void Decouple(Guid serverId);

    CoupledServer? IsCoupled(string key);

    IEnumerable<CoupledServer> GetAll();
}
