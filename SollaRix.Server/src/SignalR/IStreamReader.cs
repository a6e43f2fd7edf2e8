using System.Threading.Channels;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

namespace SollaRix.Server.SignalR;

/// <summary>
/// The live data streams the live data hub serves to its clients.
/// </summary>
public interface IStreamReader
{
    ChannelReader<ConnectionMatrixLiveData> GetConnectionMatrixStreamReader(Guid experimentId, Guid composerId, Guid experimentCellId, CancellationToken token);

    ChannelReader<ScriptProgressLiveData> GetScriptProgressStreamReader(Guid experimentId, Guid composerId, Guid experimentCellId, CancellationToken token);
}
