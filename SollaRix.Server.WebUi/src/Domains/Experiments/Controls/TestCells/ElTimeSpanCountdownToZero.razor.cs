/*
 * Shows the time left until Until as a span and refreshes it once a second with a
 * System.Timers.Timer. The remaining time is clamped so it never goes below zero. Whenever
 * parameters are set, any running timer is torn down and the countdown restarts against the new
 * Until. The timer is also torn down when the countdown reaches zero and when the component is
 * disposed.
 */
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Timers;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public class ElTimeSpanCountdownToZero : ComponentBase, IDisposable
{
    [Parameter, EditorRequired]
    public required DateTimeOffset Until { get; set; }

    private System.Timers.Timer? _timer;
    /// <summary>
    /// Remaining time that gets rendered; it is zero until the first computation and is never left
    /// negative.
    /// </summary>
    private TimeSpan _time = TimeSpan.FromSeconds(0);

    protected override void OnInitialized() => StartCountdown();
    protected override void OnParametersSet() => StartCountdown();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "span");
        __builder.AddContent(1, (object)_time.ToScriptExecutionFormat());
        __builder.CloseElement();
    }

    private void StartCountdown()
    {
        // Drops any running timer first, so a changed Until never leaves two timers ticking.
        DisposeTimer();
        UpdateTimeRemaining();

        // When Until has already passed, no timer is created and the display stays at zero.
        if (_time <= TimeSpan.Zero)
        {
            _time = TimeSpan.Zero;
            return;
        }

        // The 1000 ms interval combined with AutoReset makes the timer fire every second until it
        // is stopped.
        _timer = new System.Timers.Timer(1000);
        _timer.Elapsed += OnTimerElapsed;
        _timer.AutoReset = true;
        _timer.Start();
    }

    private void OnTimerElapsed(object? sender, ElapsedEventArgs e)
    {
        UpdateTimeRemaining();
        // Asks Blazor to render again so the span picks up the new _time.
        StateHasChanged();
    }

    private void UpdateTimeRemaining()
    {
        // For example, Until 10:00:05 and now 10:00:02 gives 3 seconds.
        _time = Until - DateTimeOffset.Now;
        if (_time <= TimeSpan.Zero)
        {
            _time = TimeSpan.Zero;
            // Stops the timer from inside its own tick once zero is reached, so no further renders
            // are triggered.
            DisposeTimer();
        }
    }

    private void DisposeTimer()
    {
        if (_timer != null)
        {
            _timer.Stop();
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Dispose();
            // Clearing the field makes any later call a no-op.
            _timer = null;
        }
    }

    public void Dispose() => DisposeTimer();
}
