/*
 * One reduction-filter sample: its time, the sequence number N the filter sets, and per-channel
 * values.
 */
namespace SollaRix.Server.Domain.Scripts.LuaScripts.Reductions;

public class ReductionFilterSample
{
    public double Time { get; private set; }
    public long N;
    public double[] Val;

    public ReductionFilterSample(double t, double[] channelValues)
    {
        Val = channelValues;
        Time = t;
    }
}
