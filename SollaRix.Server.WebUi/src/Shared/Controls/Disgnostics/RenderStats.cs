/*
 * Keeps process-wide render diagnostics in static concurrent dictionaries: a render count per key
 * and a timing aggregate per key. A timing begins with StartRenderTimer, which stores a running
 * stopwatch under a new Guid handle. StopRenderTimer removes that stopwatch and adds its elapsed
 * milliseconds to the key's aggregate. TimerScope wraps this pair so a using block can time a
 * section. Readers get copied dictionaries or value snapshots rather than the live stores.
 */
using System.Collections.Concurrent;

namespace SollaRix.Server.WebUi.Shared.Controls.Disgnostics;

public static class RenderStats
{
	private static readonly ConcurrentDictionary<string, long> _counts = new();

	/// <summary>
	/// A new key starts at 1, and every later call adds one, so three calls for "a" give 3.
	/// </summary>
	public static void Increment(string key)
		=> _counts.AddOrUpdate(key, 1, static (_, cur) => cur + 1);

	/// <summary>
	/// A key that was never incremented reads as 0.
	/// </summary>
	public static long GetCount(string key)
		=> _counts.TryGetValue(key, out var v) ? v : 0;

	public static IReadOnlyDictionary<string, long> GetAllCounts()
		=> _counts.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

	// Optional dev helpers
	public static void ResetCounts() => _counts.Clear();

	public static Guid StartRenderTimer(string key)
	{
		var handle = Guid.NewGuid();
		var sw = System.Diagnostics.Stopwatch.StartNew();
		_activeTimers[handle] = (key, sw);
		return handle;
	}

	public static double StopRenderTimer(Guid handle)
	{
		// An unknown handle, one already stopped, or one dropped by ResetTiming returns 0 and
		// records nothing.
		if (_activeTimers.TryRemove(handle, out var value))
		{
			value.Stopwatch.Stop();
			var ms = value.Stopwatch.Elapsed.TotalMilliseconds;

			// The aggregate for a key is created lazily on its first completed timing.
			_timing.GetOrAdd(value.Key, _ => new TimingAggregate()).Add(ms);

			return ms;
		}

		return 0;
	}

	public static IDisposable StartTimerScope(string key)
		=> new TimerScope(key);

	/// <summary>
	/// A key that was never timed yields a default snapshot with every field zero.
	/// </summary>
	public static TimingSnapshot GetTiming(string key)
		=> _timing.TryGetValue(key, out var v) ? v.Snapshot() : default;

	public static IReadOnlyDictionary<string, TimingSnapshot> GetAllTiming()
		=> _timing.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Snapshot());

	public static void ResetTiming()
	{
		_timing.Clear();
		_activeTimers.Clear();
	}

	private sealed class TimerScope : IDisposable
	{
		private Guid _handle;

		public TimerScope(string key)
		{
			_handle = StartRenderTimer(key);
		}

		public void Dispose()
		{
			// Guid.Empty marks the scope as already stopped, so a second Dispose records nothing.
			if (_handle != Guid.Empty)
			{
				StopRenderTimer(_handle);
				_handle = Guid.Empty;
			}
		}
	}

	/// <summary>
	/// Each update and read takes the same lock, so a snapshot never sees a count that disagrees
	/// with its total.
	/// </summary>
	public sealed class TimingAggregate
	{
		private readonly object _gate = new();
		private long _count;
		private double _lastMs;
		private double _totalMs;
		private double _maxMs;

		public void Add(double ms)
		{
			lock (_gate)
			{
				_count++;
				_lastMs = ms;
				_totalMs += ms;
				if (ms > _maxMs) _maxMs = ms;
			}
		}

		public TimingSnapshot Snapshot()
		{
			lock (_gate)
			{
				// Adding 10 and then 30 gives count 2, total 40, average 20, max 30 and last 30.
				var avg = _count == 0 ? 0 : (_totalMs / _count);
				return new TimingSnapshot(_count, _lastMs, avg, _maxMs, _totalMs);
			}
		}
	}

	public readonly record struct TimingSnapshot(
		long Count,
		double LastMs,
		double AvgMs,
		double MaxMs,
		double TotalMs);

	private static readonly ConcurrentDictionary<Guid, (string Key, System.Diagnostics.Stopwatch Stopwatch)> _activeTimers = new();
	private static readonly ConcurrentDictionary<string, TimingAggregate> _timing = new();
}
