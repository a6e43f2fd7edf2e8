/*
 * Renders Blazor components to HTML with HtmlRenderer, with no browser, and asserts on the markup
 * and on the messages the dialog sends. The controller card test hands a CompleteControllerDto to
 * Home as a cascading value. The dialog tests share ShowUploadDialogAsync, which sets up three
 * test doubles: an activator that records each component it creates, a messenger whose message
 * texts are collected in a list, and a JS runtime that answers every call with a default. Through
 * the activator's list, tests reach the dialog's InputFile components and raise their OnChange.
 * All rendering and event work runs on the renderer's Dispatcher.
 */
using System.Text.RegularExpressions;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Domains.Systems.Certificates;
using NorraVio.WebUi.Pages;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.HtmlRendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;

namespace NorraVio.Tests.WebUi;

/// <summary>The daemon UI's home page: what it shows of the controller's state; its certificate upload dialog.</summary>
public class HomePageTests
{
    /// <summary>
    /// The fractions 0.25, 0.45 and 0.6 are expected on the card as 25%, 45% and 60%.
    /// </summary>
    [Fact]
    public async Task Controller_card_shows_the_cpu_ram_and_disk_load_in_percent()
    {
        // The daemon's hardware monitor reports each load as a fraction of one.
        var controller = new CompleteControllerDto
        {
            EmbeddedComputer = new EmbeddedComputerDto
            {
                Hostname = "tester", IPs = [],
                Utilization = new UtilizationDto { CpuUtilisation = 0.25, RamUtilisation = 0.45, HddUtilisation = 0.6 },
            },
            TemperatureControllers = [], Channels = [],
        };
        // The renderer takes component injections from this provider, so it holds only what is
        // registered here.
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(new HttpClient())
            .AddSingleton(new RestartHelper(new PollHttpClient(new HttpClientHandler())))
            .AddSingleton<IHxMessengerService, HxMessengerService>()
            .BuildServiceProvider();
        // Loggers handed to the renderer itself are discarded through NullLoggerFactory.
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);

        // Rendering and ToHtmlString both run inside the dispatcher. Home is rendered as the
        // ChildContent of CascadingValue, so the controller reaches it as a cascading value and
        // not as a parameter.
        var html = await renderer.Dispatcher.InvokeAsync(async () => (await renderer.RenderComponentAsync<CascadingValue<CompleteControllerDto>>(
            ParameterView.FromDictionary(new Dictionary<string, object?>
            {
                ["Value"] = controller,
                ["ChildContent"] = (RenderFragment)(page => { page.OpenComponent<Home>(0); page.CloseComponent(); }),
            }))).ToHtmlString());

        // Runs of whitespace become one space, so a value split across markup lines still matches,
        // e.g. "CPU:\n    25%" becomes "CPU: 25%".
        var text = Regex.Replace(html, @"\s+", " ");
        Assert.Contains("CPU: 25%", text);
        Assert.Contains("RAM: 45%", text);
        Assert.Contains("Disk: 60%", text);
    }

    [Fact]
    public async Task Certificate_upload_dialog_shows_a_too_big_file_as_an_error()
    {
        // The renderer comes back as host and is owned by the await using below, which disposes it
        // when the test ends.
        var (host, activator, messages, _) = await ShowUploadDialogAsync();
        await using var renderer = host;

        // The first InputFile the activator made gets a file of 1024 * 1024 + 1 = 1,048,577 bytes,
        // one byte over a mebibyte.
        await renderer.Dispatcher.InvokeAsync(() => activator.Made.OfType<InputFile>().First().OnChange.InvokeAsync(
            new InputFileChangeEventArgs([new PickedFile(1024 * 1024 + 1)])));

        // The collected texts come from the messenger's OnMessage handler set up in
        // ShowUploadDialogAsync.
        Assert.Contains("Certificate file is too big", messages);
    }

    [Fact]
    public async Task Certificate_upload_dialog_offers_upload_only_once_both_files_are_picked()
    {
        var (host, activator, _, root) = await ShowUploadDialogAsync();
        await using var renderer = host;
        // The root is read again on each call, so the button's opening tag reflects the latest
        // render.
        var upload = () => renderer.Dispatcher.InvokeAsync(() => Regex.Match(root.ToHtmlString(), "<button[^>]*>\\s*Upload and Apply").Value);
        // No file has been picked yet, so the tag must carry disabled.
        Assert.Contains("disabled", await upload());

        // ToList takes a snapshot because raising OnChange can re-render and add components to
        // Made, and a List changed while it is enumerated throws. Each input gets a 10-byte file.
        foreach (var input in activator.Made.OfType<InputFile>().ToList())
            await renderer.Dispatcher.InvokeAsync(() => input.OnChange.InvokeAsync(new InputFileChangeEventArgs([new PickedFile(10)])));

        Assert.DoesNotContain("disabled", await upload());
    }

    /// <summary>
    /// Returns the renderer, the activator, the collected message texts and the root component with
    /// the upload dialog already opened. The caller owns and must dispose the renderer.
    /// </summary>
    private static async Task<(HtmlRenderer, Activator, List<string>, HtmlRootComponent)> ShowUploadDialogAsync()
    {
        var messenger = new HxMessengerService();
        var messages = new List<string>();
        // Each message shown through the messenger is recorded by its text.
        messenger.OnMessage += m => messages.Add(m.Text);
        var activator = new Activator();
        var services = new ServiceCollection()
            .AddSingleton<IComponentActivator>(activator)
            .AddSingleton<IHxMessengerService>(messenger)
            .AddSingleton(new Api(new HttpClient(), new PollHttpClient(new HttpClientHandler()), messenger))
            .AddSingleton<IJSRuntime, NoScript>()
            .BuildServiceProvider();
        var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        // The dialog is the root component, so its instance is the one the activator records as a
        // CertificateUploadDialog.
        var root = await renderer.Dispatcher.InvokeAsync(() => renderer.RenderComponentAsync<CertificateUploadDialog>());
        // ShowAsync is started and its task discarded. Single throws if the activator made more
        // than one dialog.
        await renderer.Dispatcher.InvokeAsync(() => { _ = activator.Made.OfType<CertificateUploadDialog>().Single().ShowAsync(); });
        return (renderer, activator, messages, root);
    }

    /// <summary>
    /// Creates components the way the default activator does and keeps each instance in Made, in
    /// creation order, so tests can reach components the renderer built.
    /// </summary>
    private sealed class Activator : IComponentActivator
    {
        public List<IComponent> Made { get; } = [];

        public IComponent CreateInstance(Type componentType)
        {
            // Only types with a public parameterless constructor can be created here.
            var component = (IComponent)System.Activator.CreateInstance(componentType)!;
            Made.Add(component);
            return component;
        }
    }

    /// <summary>
    /// A picked file that reports a fixed name and the given size. Its content stream is always
    /// empty, so only the size matters to the dialog.
    /// </summary>
    private sealed class PickedFile(long size) : IBrowserFile
    {
        public string Name => "tester.crt";
        public DateTimeOffset LastModified => DateTimeOffset.UnixEpoch;
        public long Size => size;
        public string ContentType => "";
        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => Stream.Null;
    }

    /// <summary>
    /// Answers every JS interop call at once with the default of the requested type, so no call
    /// reaches a browser.
    /// </summary>
    private sealed class NoScript : IJSRuntime
    {
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => ValueTask.FromResult(default(TValue)!);
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) => ValueTask.FromResult(default(TValue)!);
    }
}
