using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Reductions;

/// <summary>
/// Rogue sampling reduction filter.
/// </summary>
public class ReductionFilter
{
    /// <summary>
    /// Rogue filter: drops samples that lie on a line between stored neighbours within a
    /// per-channel error, and forwards the rest to continueWith.
    /// </summary>
    private ReductionFilterSample _a; // Last stored point
    private bool _aIsNew = true; // Is m_fA a new point since last call ?
    private ReductionFilterSample _b; // Current point
    private ReductionFilterSample _c; // Previous point
    private double _nOfLastSavedSample; // Sample n of last stored point
    private double _tOfLastSavedSample; // Time of last stored point
    private long _n; // Sample counter
    private long[] _sumCount; // Number of points involved in sums (>3)
    private double[] _sumC; // Sum of Y values  
    private Func<ReductionFilterSample, bool, Task>  _continueWith;
    private bool _keepForPeakError;
    private bool _keepForCumulError;
    public ReductionFilterSettings Settings { get; set; }

    /// <summary>
    /// Count the number of keeps per channel
    /// </summary>
    private long[] _keeps;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="settings"></param>
    /// <param name="continueWith"></param>
    public ReductionFilter(ReductionFilterSettings settings,
                           Func<ReductionFilterSample, bool, Task> continueWith)
    {
        Settings = settings;
        _continueWith = continueWith;

        var channelCount = Settings.ChannelCount;

        _sumC = new double[channelCount];
        _sumCount = new long[channelCount];
        _keeps = new long[channelCount];

        // Zero-value placeholders so the first calls can read A, B and C before any real sample
        // arrives.
        _a = new ReductionFilterSample(0, new double[channelCount]);
        _b = new ReductionFilterSample(0, new double[channelCount]);
        _c = new ReductionFilterSample(0, new double[channelCount]);

        for (var ch = 0; ch < channelCount; ch++)
        {
            _sumC[ch] = 0;
            _sumCount[ch] = 0;
            _keeps[ch] = 0;
        }

        ResetSampleCounter();
    }

    /// <summary>
    /// Reset the sample counter so it starts from zero.
    /// Call this whenever you start the reduction filter over with a
    /// new session.
    /// </summary>
    public void ResetSampleCounter()
    {
        _n = 0;
    }

    ////////////////////////////////////////////////////////////////
    // Filter : input sample and use this same sample as output
    public ValueTask FilterAsync(ReductionFilterSample input)
    {
        // Input to C
        _c = input;

        // 2. Set sample position
        _n++;
        // The input sample object is changed here: its N field is overwritten with the filter's
        // own count.
        _c.N = _n;
        (ReductionFilterSample, bool)? toBeSaved = (_b, false);

        // Special cases
        if (_n <= 1)
        {
            // First call: B is only a placeholder, so nothing is forwarded. The KeepSampleB call
            // still runs and can change the per-channel sums and counters.
            toBeSaved = null;

            // No previous valid value : keep first point
            KeepSampleB();
        }
        else if (KeepSampleB() || _n == 2)
        {
            // Store sample
            toBeSaved = (_b, true);

            // Update state
            _nOfLastSavedSample = _n;
            _tOfLastSavedSample = _b.Time;
            _a = _b;
            _aIsNew = true;
        }
        else
        {
            // Don't store sample;
            _aIsNew = false;
        }

        // Stor previous point  
        _b = _c;

        // End of cycle; event flag
        if (_keepForPeakError)
        {
            _keepForPeakError = false;
        }
        if (_keepForCumulError)
        {
            _keepForCumulError = false;
        }

        // The bool is true for stored samples; it is false only when B is forwarded without being
        // kept.
        return toBeSaved.HasValue ? new ValueTask(_continueWith(toBeSaved.Value.Item1, toBeSaved.Value.Item2)) : ValueTask.CompletedTask;
    }

    /// <summary>
    /// Rogue is a lossy sampler that drops all samples which
    /// fit on a linear line within some error margin.
    /// </summary>
    /// <returns></returns>
    public bool KeepSampleB()
    {
        // 0. Mandatory save every 'NLongSave' samples
        if (_b.N >= _nOfLastSavedSample + Settings.MaxConsecutiveDrops)
        {
            // Forced store once B lies MaxConsecutiveDrops samples past the last stored one, 1000
            // by default.
            return true;
        }

        // 0.5 Mandatory save every 'TimeDeltaInS' seconds
        if (_tOfLastSavedSample + Settings.TimeDeltaInS < _b.Time)
        {
            // Forced store when more than TimeDeltaInS seconds passed since the last stored
            // sample, 600 by default.
            return true;
        }


        // 1. Does any modified channel need to be kept?
        var keepB = false;
        // Every reduced channel is checked and counted, even after one already asks to keep B.
        for (var ch = 0; ch < Settings.ChannelCount; ch++)
        {
            if (Settings.ReduceChannel[ch] && KeepValueB(ch))
            {
                keepB = true;
                _keeps[ch]++;
            }
        }

        return keepB;
    }

    /// <summary>
    /// Evaluate using rogue-delta how a channel's value at
    /// stage B fits with A -> C.
    /// 
    /// Algorithm:
    ///  - Draw line from A -> (n+1)
    ///  - Compare sum(C) to that line
    /// </summary>
    /// <param name="ch"></param>
    /// <returns></returns>
    private bool KeepValueB(int ch)
    {
        var keepB = false;
        
        // A new anchor restarts the running sum with A and B.
        if (_aIsNew)
        {
            _sumC[ch] = _a.Val[ch] + _b.Val[ch];
            _sumCount[ch] = 2;
        }

        _sumC[ch] += _c.Val[ch];
        _sumCount[ch]++;

        // Slope between A and C and offset
        var n = _sumCount[ch] - 1;
        // Slope per sample from A to C over the n steps between them.
        var slopeForN = (_c.Val[ch] - _a.Val[ch]) / n;

        // Calc. expected C through A->B slope

        var numPointsSrom = _sumCount[ch] - 1;
        // 1+2+...+n = (n^2+n)/2, so with A, C and the step count the expected sum of all points on
        // the A to C line is A*(n+1) + slope*n(n+1)/2. For A=0, C=3, n=3 that is 6.
        var dangerFactor = 0.5 * ((numPointsSrom * numPointsSrom) + numPointsSrom);
        var expectedSumSlopeC = slopeForN * dangerFactor;
        var expectedSumYC = _a.Val[ch] * (numPointsSrom + 1);
        var expectedSumC = expectedSumSlopeC + expectedSumYC;

        // Error with real sum(C)
        var errSumC = _sumC[ch] - expectedSumC;

        // Error Evaluation
        var redFactor = 0.5;
        const double maxErrCalcSampleCount = 100;

        // Below 100 steps the allowed error grows with the step count: RedErr 0.001 and n = 11
        // give 0.005.
        if (n < maxErrCalcSampleCount)
        {
            // No way to check all samples A>B>C
            var err = Settings.RedErr[ch] * (n - 1) * redFactor;
            if (Math.Abs(errSumC) > err)
            {
                _keepForPeakError = true;
                keepB = true;
            }
        }
        else
        {
            // Calc. on 'NMaxErrCalcSampleCount' samples to minmax error weight on A or C
            var err = Settings.RedErr[ch] * maxErrCalcSampleCount * redFactor;

            if (Math.Abs(errSumC) > err)
            {
                _keepForCumulError = true;
                keepB = true;
            }
        }

        return keepB;
    }
}
