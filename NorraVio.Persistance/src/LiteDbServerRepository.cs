/*
 * Stores coupled servers as documents in the "server" collection. Couple stores a fresh Guid and a
 * key of 32 random bytes written as 64 hex characters. IsCoupled finds a server by that key or
 * returns null, and Decouple deletes a server by its id.
 */
using System.Security.Cryptography;
using NorraVio.Server;
using NorraVio.Server.Model;
using LiteDB;

namespace NorraVio.Persistance;

/// <summary>
/// Keeps the coupled servers in the LiteDB database; each coupling gets a new id and a random key.
/// </summary>
public class LiteDbServerRepository : IServerRepository
{
    private readonly ILiteCollection<CoupledServer> _servers;

    public LiteDbServerRepository(LiteDatabase db)
    {
        _servers = db.GetCollection<CoupledServer>("server");
        // The unique index makes inserting a key that is already stored throw, and it serves the
        // key lookup in IsCoupled.
        _servers.EnsureIndex(x => x.Key, unique: true);
    }

    public CoupledServer Couple(string name)
    {
        var server = new CoupledServer
        {
            Id = Guid.NewGuid(),
            Name = name,
            Key = Convert.ToHexString(RandomNumberGenerator.GetBytes(32))
        };
        _servers.Insert(server);
        return server;
    }

    public void Decouple(Guid serverId)
    {
        _servers.Delete(serverId);
    }

    public CoupledServer? IsCoupled(string key)
    {
        return _servers.FindOne(i => i.Key == key);
    }

    public IEnumerable<CoupledServer> GetAll()
    {
        // ToList runs the query here, so the caller gets a finished list.
        return _servers.FindAll().ToList();
    }
}
