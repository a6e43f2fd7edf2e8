/*
 * Renders the Home page to HTML outside a browser, with the controller state supplied as a
 * cascading value. It then checks the load figures shown on the controller card.
 */
using System.Text.RegularExpressions;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Pages;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace NorraVio.Tests.WebUi;

/// <summary>The daemon UI's home page: what it shows of the controller's state.</summary>
public class HomePageTests
{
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
        // Supplies the services the page and its child components inject, so rendering can
        // construct them.
        var services = new ServiceCollection()
            .AddLogging()
            .AddSingleton(new HttpClient())
            .AddSingleton(new RestartHelper(new PollHttpClient(new HttpClientHandler())))
            .AddSingleton<IHxMessengerService, HxMessengerService>()
            .BuildServiceProvider();
        // HtmlRenderer renders components without a browser, and all its work has to run on its
        // own Dispatcher.
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);

        // Home is rendered as the child of a CascadingValue, which is how it receives the
        // controller. Both RenderComponentAsync and ToHtmlString run inside the dispatcher call.
        var html = await renderer.Dispatcher.InvokeAsync(async () => (await renderer.RenderComponentAsync<CascadingValue<CompleteControllerDto>>(
            ParameterView.FromDictionary(new Dictionary<string, object?>
            {
                ["Value"] = controller,
                ["ChildContent"] = (RenderFragment)(page => { page.OpenComponent<Home>(0); page.CloseComponent(); }),
            }))).ToHtmlString());

        // Collapses runs of whitespace and line breaks into single spaces, so markup formatting
        // between a label and its value does not break the match.
        var text = Regex.Replace(html, @"\s+", " ");
        // The fraction 0.25 from the controller must show as 25%, so the page multiplies each
        // fraction by 100.
        Assert.Contains("CPU: 25%", text);
        Assert.Contains("RAM: 45%", text);
        Assert.Contains("Disk: 60%", text);
    }
}
