/*
 * Shows a live toast for one background job. When BackgroundJobId is set, it subscribes through
 * MappedServerConnection to GetBackgroundJob updates. Each update with a job rewrites Title and
 * Output (the newest three output messages) and re-renders. The first non-null Result is latched
 * into CurrentResult, which picks the auto-close delay, starts a file download for download
 * results, and switches the markup from the spinner layout to a success, warning, failure or
 * download layout. Clicking the toast body navigates to the job and closes the toast, while the
 * header close button only closes it; the subscription is released in Dispose.
 */
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;

using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Utils;

using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using System.Reactive;
using SollaRix.Server.Domain.Systems.Contract.Exports;

namespace SollaRix.Server.WebUi.Shared.Toasts;

public class OperationCommandResultToast : CustomToastBase, IDisposable
{
	/// <summary>
	/// Holds the live job subscription. Only one exists at a time, because Subscribe disposes the
	/// previous one before replacing it, and Dispose releases it.
	/// </summary>
	private IDisposable? _subscription;
	
	/// <summary>
	/// When this is null the toast never subscribes, stays in its spinner layout, and clicks on it
	/// do nothing.
	/// </summary>
	[Parameter] public Guid? BackgroundJobId { get; set; }

	/// <summary>
	/// Null until the first update that carries a non-null Result. After that the shown code never
	/// changes it, so later updates refresh Title and Output but cannot restart the auto-close,
	/// repeat the download or switch layout.
	/// </summary>
	private IOperationResultDto? CurrentResult { get; set; }

	protected override void OnParametersSet()
	{
		// Runs on every parameter set, so each call tears down and re-creates the subscription for
		// the same id.
		if (BackgroundJobId.HasValue)
		{
			Subscribe(BackgroundJobId.Value);
		}
	}

	[Inject] private IElNavigationService NavigationService { get; set; } = null!;
	[Inject] private DownloadFileService DownloadFileService { get; set; } = null!;
	[Inject] private IMappedServerConnection MappedServerConnection { get; set; } = null!;

	/// <summary>
	/// Shown in the header and overwritten by the job's Name on each update, so the initial value
	/// is visible only until the first update arrives.
	/// </summary>
	[Parameter] public string Title { get; set; } = "..";
	/// <summary>
	/// Overwritten on each update. The failure layout substitutes "..." when this is null or
	/// whitespace.
	/// </summary>
	[Parameter] public string Output { get; set; } = "";
	
	private void Subscribe(Guid backgroundTaskId)
	{
		// Disposing first keeps a re-subscribe from leaving the old stream still pushing updates
		// into this component.
		_subscription?.Dispose();
		
		_subscription = MappedServerConnection
			.Subscribe(new GetBackgroundJob
			{
				BackgroundJobId = backgroundTaskId,
			})
			.SelectResultAsync(async result =>
			{
				// A missing job leaves nothing to track, so the toast closes itself instead of
				// rendering stale data.
				if (result.Item == null)
				{
					await CloseAsync().ConfigureAwait(false);
					return;
				}
				
				Title = result.Item?.Name ?? "Missing name";
				// Only the newest three messages are kept. For example, with five output lines,
				// messages 3, 4 and 5 are joined with newlines, one per line.
				Output = result.Item!.OutputLines
						.TakeLast(3)
						.Select(i => i.Message)
						.JoinBy("\n")
					?? "-";
				
				var immResult = result.Item.Result;

				// Side effects below fire only while no result has been latched, so the delay and
				// the download happen at most once per component instance.
				if (CurrentResult == null)
				{
					if (immResult is SuccessOperationResultDto)
					{
						// Success gets 3500, the shortest delay. Failures, downloads and other
						// results get 10000, so they stay up nearly three times as long.
						await StartAutoCloseAsync(3500).ConfigureAwait(false);
					}
					else if (immResult is FailOperationResultDto)
					{
						await StartAutoCloseAsync(10000).ConfigureAwait(false);
					}
					else if (immResult is DownloadOperationResultDto download)
					{
						// The download starts as soon as the download result first appears. It is
						// not repeated, because CurrentResult is set just after.
						await DownloadFileService.DownloadFileAsync(new DownloadExperimentZip(download.FilePath, download.FileName), false)
						                         .ConfigureAwait(false);

						await StartAutoCloseAsync(10000).ConfigureAwait(false);
					}
					else if (immResult != null)
					{
						// Any other non-null result type still gets the long delay and renders
						// through the default branch, which names its type.
						await StartAutoCloseAsync(10000).ConfigureAwait(false);
					}

					// This runs even when immResult is null, which keeps CurrentResult null and
					// lets the next update try again.
					CurrentResult = immResult;
				}
				
				// The fields above changed inside a subscription callback rather than a Blazor
				// event handler, so the component would not re-render without this call.
				StateHasChanged();
			}, "SelectResultAsync")
			.SubscribeResult(_ => { }, "background task subscription");
	}

	public void Dispose()
	{
		// Nulling the field after disposing makes a repeated Dispose skip the already-released
		// subscription.
		_subscription?.Dispose();
		_subscription = null;

		base.Dispose();
	}
	
    /// <summary>
    /// This only drives the pointer cursor. The click handler is attached in every layout, and
    /// OnToastClickedAsync itself ignores clicks when there is no id.
    /// </summary>
    private bool CanNavigate => BackgroundJobId.HasValue;

    // Async handler that waits for navigation to complete, then closes the toast
    private async Task OnToastClickedAsync()
    {
        // Without an id there is no job page to open, so the click does nothing and the toast
        // stays open.
        if (BackgroundJobId == null)
        {
			return;
		}
		
        await NavigationService.NavigateToBackgroundJobAsync(BackgroundJobId.Value).ConfigureAwait(false);
        await CloseAsync().ConfigureAwait(false);
    }

	#pragma warning disable BL0006
	/// <summary>
	/// Chooses one of five layouts from CurrentResult: a spinner while the job runs, then success
	/// (warning colours when a Reason exists), failure, download, or a fallback naming an unknown
	/// result type. Each branch uses its own block of sequence numbers (0–31, 32–65, 66–99,
	/// 100–130, 131–133), so Blazor's diff treats a layout switch as new content instead of
	/// patching the old frames.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		#line hidden
		if (CurrentResult == null)
		{
			__builder.OpenElement(0, "div");

			__builder.AddAttribute(1, "class", "el-toast border border-primary rounded pe-auto");
			__builder.AddAttribute(2, "role", "alert");
			__builder.AddAttribute(3, "aria-live", "assertive");
			__builder.AddAttribute(4, "aria-atomic", "true");
			__builder.AddAttribute(5, "tabindex", "0");
			__builder.AddAttribute(6, "style", $"cursor: {(CanNavigate ? "pointer" : "default")}");
			// Clicking anywhere on the toast navigates to the job and then closes the toast.
			__builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToastClickedAsync));

			__builder.OpenElement(8, "div");

			__builder.AddAttribute(9, "class", "el-toast__header bg-primary text-white d-flex gap-1 align-items-center");

			__builder.OpenComponent<HxSpinner>(10);
			__builder.AddComponentParameter(11, "Type", SpinnerType.Grow);
			__builder.AddComponentParameter(12, "Size", SpinnerSize.Small);
			__builder.CloseComponent();

			__builder.AddMarkupContent(13, "\n			");

			__builder.OpenElement(14, "span");

			__builder.AddAttribute(15, "class", "me-auto");
			__builder.AddContent(16, Title);
			__builder.CloseElement();

			__builder.AddMarkupContent(17, "\n			");

			__builder.OpenElement(18, "span");

			// Stops the close button's click from bubbling to the toast's onclick, so closing
			// never also navigates.
			__builder.AddEventStopPropagationAttribute(19, "onclick", true);

			__builder.OpenComponent<ElButton>(20);
			__builder.AddComponentParameter(21, "CssClass", "pe-auto text-white");
			__builder.AddComponentParameter(22, "Icon", FontAwesomeIcon.XmarkLarge);
			__builder.AddComponentParameter(23, "Size", ButtonSize.Small);
			__builder.AddComponentParameter(24, "Color", ThemeColor.None);
			__builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));

			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.CloseElement();

			__builder.AddMarkupContent(26, "\n		");

			__builder.OpenElement(27, "div");

			__builder.AddAttribute(28, "class", "el-toast__body bg-white pe-auto");

			__builder.OpenElement(29, "pre");

			__builder.AddAttribute(30, "class", "el-toast__body-codeblock");
			// A pre block keeps the newlines that separate the three output messages.
			__builder.AddContent(31, Output);

			__builder.CloseElement();
			__builder.CloseElement();

			__builder.CloseElement();
		}
		else
		{
			switch (CurrentResult)
			{
				case SuccessOperationResultDto successResult:
					// A success that carries a Reason is shown as a warning: yellow border and
					// header, a solid triangle icon, and the reason printed below the output.
					bool hasReason = successResult.Reason != null;
					var borderClass = hasReason ? "border-warning" : "border-success";
					var headerClass = hasReason ? "bg-warning" : "bg-success";

					__builder.OpenElement(32, "div");

					__builder.AddAttribute(33, "class", $"el-toast {borderClass} rounded pe-auto");
					__builder.AddAttribute(34, "role", "alert");
					__builder.AddAttribute(35, "aria-live", "assertive");
					__builder.AddAttribute(36, "aria-atomic", "true");
					__builder.AddAttribute(37, "tabindex", "0");
					__builder.AddAttribute(38, "style", $"cursor: {(CanNavigate ? "pointer" : "default")}");
					__builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToastClickedAsync));

					__builder.OpenElement(40, "div");

					__builder.AddAttribute(41, "class", $"el-toast__header {headerClass} text-white d-flex gap-1 align-items-center");

					__builder.OpenComponent<HxIcon>(42);
					__builder.AddComponentParameter(43, "Icon", hasReason ? FontAwesomeIcon.TriangleExclamation.MakeSolid() : FontAwesomeIcon.Check);
					__builder.CloseComponent();

					__builder.AddMarkupContent(44, "\n			");

					__builder.OpenElement(45, "strong");

					__builder.AddAttribute(46, "class", "me-auto");
					__builder.AddContent(47, Title);
					__builder.CloseElement();

					__builder.AddMarkupContent(48, "\n			");

					__builder.OpenElement(49, "span");

					__builder.AddEventStopPropagationAttribute(50, "onclick", true);

					__builder.OpenComponent<ElButton>(51);
					__builder.AddComponentParameter(52, "CssClass", "pe-auto text-white");
					__builder.AddComponentParameter(53, "Icon", FontAwesomeIcon.XmarkLarge);
					__builder.AddComponentParameter(54, "Size", ButtonSize.Small);
					__builder.AddComponentParameter(55, "Color", ThemeColor.None);
					__builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));

					__builder.CloseComponent();
					__builder.CloseElement();
					__builder.CloseElement();

					__builder.AddMarkupContent(57, "\n		");

					__builder.OpenElement(58, "div");

					__builder.AddAttribute(59, "class", "el-toast__body bg-white");

					__builder.OpenElement(60, "pre");

					__builder.AddAttribute(61, "class", "el-toast__body-codeblock");
					__builder.AddContent(62, Output);
					__builder.CloseElement();

					if (hasReason)
					{
						__builder.OpenElement(63, "pre");

						__builder.AddAttribute(64, "class", "el-toast__body-codeblock");
						// The null-forgiving operator is covered by the hasReason check above.
						__builder.AddContent(65, successResult.Reason!.ToHumanReadableReason());
						__builder.CloseElement();
					}

					__builder.CloseElement();

					__builder.CloseElement();
					break;

				case FailOperationResultDto failResult:
					__builder.OpenElement(66, "div");

					// The failure layout always uses danger colours and the triangle icon, whether
					// or not a Reason is present.
					__builder.AddAttribute(67, "class", "el-toast border border-danger rounded pe-auto");
					__builder.AddAttribute(68, "role", "alert");
					__builder.AddAttribute(69, "aria-live", "assertive");
					__builder.AddAttribute(70, "aria-atomic", "true");
					__builder.AddAttribute(71, "tabindex", "0");
					__builder.AddAttribute(72, "style", $"cursor: {(CanNavigate ? "pointer" : "default")}");
					__builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToastClickedAsync));

					__builder.OpenElement(74, "div");

					__builder.AddAttribute(75, "class", "el-toast__header bg-danger text-white d-flex gap-1 align-items-center");

					__builder.OpenComponent<HxIcon>(76);
					__builder.AddComponentParameter(77, "Icon", FontAwesomeIcon.TriangleExclamation.MakeSolid());
					__builder.CloseComponent();

					__builder.AddMarkupContent(78, "\n			");

					__builder.OpenElement(79, "span");

					__builder.AddAttribute(80, "class", "me-auto");
					__builder.AddContent(81, Title);
					__builder.CloseElement();

					__builder.AddMarkupContent(82, "\n			");

					__builder.OpenElement(83, "span");

					__builder.AddEventStopPropagationAttribute(84, "onclick", true);

					__builder.OpenComponent<ElButton>(85);
					__builder.AddComponentParameter(86, "CssClass", "pe-auto text-white");
					__builder.AddComponentParameter(87, "Icon", FontAwesomeIcon.XmarkLarge);
					__builder.AddComponentParameter(88, "Size", ButtonSize.Small);
					__builder.AddComponentParameter(89, "Color", ThemeColor.None);
					__builder.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));

					__builder.CloseComponent();
					__builder.CloseElement();
					__builder.CloseElement();

					__builder.AddMarkupContent(91, "\n		");

					__builder.OpenElement(92, "div");

					__builder.AddAttribute(93, "class", "el-toast__body bg-white");

					__builder.OpenElement(94, "pre");

					__builder.AddAttribute(95, "class", "el-toast__body-codeblock");
					// Only the failure layout substitutes "..." for empty output, so its block
					// never renders blank.
					__builder.AddContent(96, Output.OrIfNullOrWhiteSpace("..."));
					__builder.CloseElement();

					// The reason block appears only when the failure carries a reason; otherwise
					// the body shows the output alone.
					if (failResult.Reason != null)
					{
						__builder.OpenElement(97, "pre");

						__builder.AddAttribute(98, "class", "el-toast__body-codeblock");
						__builder.AddContent(99, failResult.Reason!.ToHumanReadableReason());
						__builder.CloseElement();
					}

					__builder.CloseElement();

					__builder.CloseElement();
					break;

				case DownloadOperationResultDto downloadResult:
					__builder.OpenElement(100, "div");

					__builder.AddAttribute(101, "class", "el-toast border border-success rounded pe-auto");
					__builder.AddAttribute(102, "role", "alert");
					__builder.AddAttribute(103, "aria-live", "assertive");
					__builder.AddAttribute(104, "aria-atomic", "true");
					__builder.AddAttribute(105, "tabindex", "0");
					__builder.AddAttribute(106, "style", $"cursor: {(CanNavigate ? "pointer" : "default")}");
					__builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToastClickedAsync));

					__builder.OpenElement(108, "div");

					__builder.AddAttribute(109, "class", "el-toast__header bg-success text-white d-flex gap-1 align-items-center");

					__builder.OpenComponent<HxIcon>(110);
					__builder.AddComponentParameter(111, "Icon", FontAwesomeIcon.Download);
					__builder.CloseComponent();

					__builder.AddMarkupContent(112, "\n			");

					__builder.OpenElement(113, "span");

					__builder.AddAttribute(114, "class", "me-auto");
					__builder.AddContent(115, Title);
					__builder.CloseElement();

					__builder.AddMarkupContent(116, "\n			");

					__builder.OpenElement(117, "span");

					__builder.AddEventStopPropagationAttribute(118, "onclick", true);

					__builder.OpenComponent<ElButton>(119);
					__builder.AddComponentParameter(120, "CssClass", "pe-auto text-white");
					__builder.AddComponentParameter(121, "Icon", FontAwesomeIcon.XmarkLarge);
					__builder.AddComponentParameter(122, "Size", ButtonSize.Small);
					__builder.AddComponentParameter(123, "Color", ThemeColor.None);
					__builder.AddComponentParameter(124, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));

					__builder.CloseComponent();
					__builder.CloseElement();
					__builder.CloseElement();

					__builder.AddMarkupContent(125, "\n		");

					__builder.OpenElement(126, "div");

					__builder.AddAttribute(127, "class", "el-toast__body bg-white pe-auto");
					// The download body shows only the file name under a fixed label, not the job
					// output.
					__builder.AddMarkupContent(128, "<div>Downloading:</div>\n			");

					__builder.OpenElement(129, "div");
					__builder.AddContent(130, downloadResult.FileName);
					__builder.CloseElement();

					__builder.CloseElement();

					__builder.CloseElement();
					break;
				default:
					__builder.OpenElement(131, "div");
					// Fallback for any other result type. The full type name tells a maintainer
					// which result class this switch does not handle.
					__builder.AddMarkupContent(132, "\n		Unknown result type: ");
					__builder.AddContent(133, CurrentResult.GetType().FullName);
					__builder.CloseElement();
					break;
			}
		}
		#line default
	}

	#pragma warning restore BL0006
}
