/*
 * Per-channel reduction settings: every channel starts reduced with error tolerance 0.001, and the
 * filter forces a kept point after 1000 samples or a TimeDeltaInS of 600.
 */
namespace SollaRix.Server.Domain.Scripts.LuaScripts.Reductions;

public class ReductionFilterSettings
{
    public ReductionFilterSettings(int channelCount)
    {
        ChannelCount = channelCount;

        RedErr = new double[channelCount];
        ReduceChannel = new bool[channelCount];

        TimeDeltaInS = 600;
        for (var ch = 0; ch < channelCount; ch++)
        {
            RedErr[ch] = 0.001;
            ReduceChannel[ch] = true;
        }
    }

    public int ChannelCount { get; internal set; }
    public double[] RedErr;
    public bool[] ReduceChannel;
    
    public double MaxConsecutiveDrops = 1000;
    public double TimeDeltaInS { get; set; }
}
