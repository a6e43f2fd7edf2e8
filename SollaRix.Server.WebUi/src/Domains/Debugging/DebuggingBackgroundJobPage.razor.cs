/*
 * Shows one background job by id and keeps it current from a live server subscription.
 * `OnParametersSet` calls `Subscribe`, which disposes any earlier subscription, marks the page as
 * loading and subscribes to a `GetBackgroundJob` query for the current id. Each result is
 * rate-limited by `FirstOrThrottle`, then stored in `_backgroundTask` and `_pageLoadState`, and
 * the page is re-rendered. `BuildRenderTree` draws the title, a toolbar with a download button and
 * a `PageLoadStateControl` whose content is `BuildDetails`. `Dispose` ends the subscription.
 */
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.NotFound;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Reactive;
using System.Text;

namespace SollaRix.Server.WebUi.Domains.Debugging;

/// <summary>
/// The `:guid` constraint only matches ids that parse as a Guid. `BuildNavigationPath` produces
/// this same template, so the two must change together.
/// </summary>
[Route("/debugger/background-task/{BackgroundJobId:guid}")]
public class DebuggingBackgroundJobPage : ComponentBase, IDisposable
{
    [Inject]
    private DownloadFileService DownloadFileService { get; set; } = null!;

    [Inject]
    private IMappedServerConnection MappedServerConnection { get; set; } = null!;

    [Parameter]
    public Guid BackgroundJobId { get; set; }

    /// <summary>
    /// This is null before the first result arrives, and also when the server returned no item;
    /// `_pageLoadState` tells the two cases apart.
    /// </summary>
    private BackgroundJobDto? _backgroundTask;

    private IDisposable? _subscription;

    /// <summary>
    /// Each `Subscribe` sets this to `IsLoading`, and each result then sets it to `Loaded` or
    /// `NotFound`.
    /// </summary>
    private PageLoadState _pageLoadState;

    public static string BuildNavigationPath(Guid backgroundTaskId) => $"/debugger/background-task/{backgroundTaskId}";

    /// <summary>
    /// The sequence numbers are fixed per source position, which Blazor's diffing relies on, so new
    /// elements need fresh numbers rather than reused ones. The title falls back to "Background
    /// Task" until a job with a name has arrived.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, _backgroundTask?.Name ?? "Background Task")));
        builder.CloseComponent();

        builder.OpenComponent<MicrosoftLikeToolbar>(4);
        builder.AddComponentParameter(5, "ShowBackButton", true);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<ElLinkButton>(7);
            toolbarBuilder.AddComponentParameter(8, "Icon", FontAwesomeIcon.List);
            toolbarBuilder.AddComponentParameter(9, "NavigationPath", ElNavigationTargets.GetBackgroundJobsNavigationPath());
            toolbarBuilder.AddComponentParameter(10, "Text", "Background Tasks");
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<ElSeparator>(12);
            toolbarBuilder.CloseComponent();

            toolbarBuilder.OpenComponent<ElButton>(14);
            toolbarBuilder.AddComponentParameter(15, "Icon", FontAwesomeIcon.Download);
            toolbarBuilder.AddComponentParameter(16, "Text", "Download Details");
            // The callback is created with `this` as its receiver, so this component re-renders
            // after a click.
            toolbarBuilder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDownloadOutput));
            toolbarBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageLoadStateControl>(19);
        builder.AddComponentParameter(20, "State", _pageLoadState);
        builder.AddComponentParameter(21, "Entity", _backgroundTask);
        builder.AddComponentParameter(22, "NotFoundTitle", "Background task not found");
        builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildDetails);
        builder.CloseComponent();
    }

    private void BuildDetails(RenderTreeBuilder builder)
    {
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "p-3 bg-white border rounded d-flex flex-column gap-2");

        // `BuildDetails` can run while no job is loaded, so the labels are guarded and only the
        // empty wrapper div is emitted.
        if (_backgroundTask != null)
        {
            builder.OpenComponent<ElLabel>(26);
            builder.AddComponentParameter(27, "Name", "Name");
            builder.AddComponentParameter(28, "Value", _backgroundTask.Name);
            builder.CloseComponent();

            builder.OpenComponent<ElLabel>(30);
            builder.AddComponentParameter(31, "Name", "State");
            builder.AddAttribute(32, "ValueTemplate", (RenderFragment)(valueBuilder =>
            {
                valueBuilder.OpenComponent<BackgroundJobStateBadge>(33);
                valueBuilder.AddComponentParameter(34, "BackgroundJob", _backgroundTask);
                valueBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ElLabel>(36);
            builder.AddComponentParameter(37, "Name", "Started");
            // `StartedOn` is nullable, so a job that has not started yet passes a null value to
            // the label.
            builder.AddComponentParameter(38, "Value", _backgroundTask.StartedOn?.ToLongFormat());
            builder.CloseComponent();

            builder.OpenComponent<ElLabel>(40);
            builder.AddComponentParameter(41, "Name", "Finished");
            builder.AddComponentParameter(42, "Value", _backgroundTask.FinishedOn?.ToLongFormat());
            builder.CloseComponent();

            // The Output label appears only when there are output lines. The `pre` element keeps
            // the line breaks of `PrintLogDetailed`.
            if (_backgroundTask.OutputLines.Any())
            {
                builder.OpenComponent<ElLabel>(43);
                builder.AddComponentParameter(44, "Name", "Output");
                builder.AddAttribute(45, "ValueTemplate", (RenderFragment)(valueBuilder =>
                {
                    valueBuilder.OpenElement(46, "pre");
                    valueBuilder.AddAttribute(47, "class", "text-codeblock");
                    valueBuilder.AddContent(48, _backgroundTask.PrintLogDetailed());
                    valueBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // The result object is shown as indented JSON from `SerializeWithPrettyOptions`.
            if (_backgroundTask.Result != null)
            {
                builder.OpenComponent<ElLabel>(49);
                builder.AddComponentParameter(50, "Name", "Result");
                builder.AddAttribute(51, "ValueTemplate", (RenderFragment)(valueBuilder =>
                {
                    valueBuilder.OpenElement(52, "pre");
                    valueBuilder.AddAttribute(53, "class", "text-codeblock");
                    valueBuilder.AddContent(54, _backgroundTask.Result.SerializeWithPrettyOptions());
                    valueBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Blazor runs this on first render and again whenever parameters are set, for example on
    /// navigation from one job to another. Each call restarts the subscription for the current
    /// `BackgroundJobId`.
    /// </summary>
    protected override void OnParametersSet()
    {
        Subscribe(BackgroundJobId);
    }

    private void Subscribe(Guid backgroundTaskId)
    {
        // The old subscription is disposed before the new one is created. Otherwise results for
        // the previous id could still overwrite `_backgroundTask`.
        _pageLoadState = PageLoadState.IsLoading;
        _subscription?.Dispose();

        var query = new GetBackgroundJob { BackgroundJobId = backgroundTaskId };

        // The returned disposable is kept in `_subscription` so that a later `Subscribe` or
        // `Dispose` can end it.
        _subscription = MappedServerConnection.Subscribe(query)
            .FirstOrThrottle(
                TimeSpan.FromMilliseconds(200),
                TimeSpan.FromMilliseconds(2000))
            .SelectTryAsync(async result =>
            {
                // The state is set to `Loaded` first and replaced by `NotFound` below when the
                // result carries no item; `result.Value?.Item` also yields null when `Value` is
                // null.
                _pageLoadState = PageLoadState.Loaded;
                _backgroundTask = result.Value?.Item;

                if (_backgroundTask == null)
                {
                    _pageLoadState = PageLoadState.NotFound;
                }

                // The callback comes from the observable, not from a Blazor event, so the
                // component does not re-render unless asked.
                StateHasChanged();
                // This await only gives the async lambda something to await; the work above is
                // synchronous.
                await Task.CompletedTask;
            }, nameof(SollaRix.Server.Utils.Common.Extensions.ObservableExtensions.SelectTryAsync))
            .SubscribeResult(_ => { }, "background task subscription");
    }

    /// <summary>
    /// The whole DTO is downloaded as indented JSON, encoded as UTF-8 and then Base64. The file
    /// name takes the form `background-operation-&lt;id&gt;.json`.
    /// </summary>
    private async Task OnDownloadOutput()
    {
        var dtoJson = _backgroundTask.SerializeWithPrettyOptions();
        var fileContentsB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(dtoJson));
        var fileName = $"background-operation-{BackgroundJobId.ToString().SanitizeFileName()}.json";

        await DownloadFileService.DownloadLocalBase64FileAsync(fileContentsB64, fileName);
    }

    /// <summary>
    /// Disposing stops updates from reaching a removed component. With the null-conditional call, a
    /// second `Dispose` does nothing.
    /// </summary>
    public void Dispose()
    {
        _subscription?.Dispose();
        _subscription = null;
    }
}
