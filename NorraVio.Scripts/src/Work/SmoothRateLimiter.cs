/*
 * Token-bucket limiter that starts full at maxMessages and refills continuously at maxMessages per
 * time window, capped at maxMessages. Each TryConsume call takes one token if one is available.
 */
namespace NorraVio.Scripts.Work;

public class SmoothRateLimiter
{
    private readonly int _maxMessages;
    private readonly TimeSpan _timeWindow;
    private double _currentCount;
    private DateTime _lastCheckTime;

    public SmoothRateLimiter(int maxMessages, TimeSpan timeWindow)
    {
        _maxMessages = maxMessages;
        _timeWindow = timeWindow;
        _currentCount = maxMessages;
        _lastCheckTime = DateTime.UtcNow;
    }

    public bool TryConsume()
    {
        var now = DateTime.UtcNow;
        var elapsed = now - _lastCheckTime;

        // Smooth increase the count according to elapsed time
        var tokensPerSecond = _maxMessages / _timeWindow.TotalSeconds;
        // For 10 messages per 5 seconds, 2 tokens refill per second, so 0.25 s elapsed adds 0.5.
        _currentCount += tokensPerSecond * elapsed.TotalSeconds;

        // Cap at max allowed
        _currentCount = Math.Min(_currentCount, _maxMessages);

        _lastCheckTime = now;

        if (_currentCount >= 1)
        {
            _currentCount -= 1;
            return true;
        }

        return false;
    }
}
