/*
 * Live progress of a script: a decimal value paired with the script's state.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

public class ScriptProgressLiveData : ILiveDataPublishable
{
    public decimal Value { get; set; }
    public ScriptState State { get; set; }
}
