/*
 * Transaction handle exposing its connection, commit and a completion flag.
 */
using System.Data;

namespace SollaRix.Server.Utils.Server.Database;

public interface ISharedTransaction : IDisposable
{
    void Commit();
    IDbConnection Connection { get; }
    bool CommittedOrRolledBack { get; }
}
