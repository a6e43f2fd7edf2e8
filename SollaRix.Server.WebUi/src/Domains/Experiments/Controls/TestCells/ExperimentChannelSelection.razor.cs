/*
 * Renders a search box for picking a channel that is not yet assigned and has a cell inserted.
 * Selecting a channel assigns the test cell given by TestCellId to it. The box is given a factory
 * that turns the typed text into a ListUnassignedChannelsWithCells query. Each result row shows
 * the controller type, the controller name and the channel name. A not-found template explains
 * what must be in place for channels to appear. On selection, the channel's id and its
 * controller's id are sent with the test cell id in an AssignTestCellToChannelCommand.
 */
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.SearchBox;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.TestCells;

public class ExperimentChannelSelection : ComponentBase
{
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; }
	[Parameter]
	public required Guid TestCellId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SubscriptionSearchBox<UnassignedChannelWithCellResultDto>>(0);
        // Each search text produces a new query whose Filter is that text, so typing "ch2" gives
        // Filter "ch2".
        __builder.AddComponentParameter(1, "ListQuery", (object)new Func<string, IListQuery<UnassignedChannelWithCellResultDto>>(((string query) =>
        {
            return new ListUnassignedChannelsWithCells()
            {
                Filter = query
            };
        })));
        __builder.AddComponentParameter(2, "CssClass", (object)"experiment-channel-selection");
        __builder.AddComponentParameter(3, "Placeholder", (object)"Select Channel");
        // Small input size; the value is passed as a nullable InputSize to match the parameter
        // type.
        __builder.AddComponentParameter(4, "InputSize", (object)RuntimeHelpers.TypeCheck<InputSize?>((InputSize?)InputSize.Small));
        // The callback is created with this component as its receiver, so Blazor re-renders this
        // component after OnChannelSelectedAsync completes.
        __builder.AddComponentParameter(5, "OnItemSelected", (object)RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<UnassignedChannelWithCellResultDto>(this, OnChannelSelectedAsync)));
        // Item template for one result: a row of three cells holding the controller type next to a
        // circle icon, the controller name and the channel name.
        __builder.AddAttribute(6, "ItemTemplate", (RenderFragment<UnassignedChannelWithCellResultDto>)(unassignedChannel =>
       {
           return new RenderFragment((Action<RenderTreeBuilder>)(__builder2 =>
           {
               __builder2.OpenElement(7, "div");
               __builder2.OpenElement(8, "div");
               __builder2.AddAttribute(9, "class", "experiment-channel-selection__cell");
               __builder2.OpenComponent<HxIcon>(10);
               __builder2.AddComponentParameter(11, "Icon", (object)RuntimeHelpers.TypeCheck((IconBase?)FontAwesomeIcon.Circle));
               __builder2.CloseComponent();
               __builder2.AddMarkupContent(12, "\n\t\t\t\t");
               // ControllerType is passed as an object, so its ToString text is what appears.
               __builder2.AddContent(13, (object)unassignedChannel.ControllerType);
               __builder2.CloseElement();
               __builder2.AddMarkupContent(14, "\n\n\t\t\t");
               __builder2.OpenElement(15, "div");
               __builder2.AddAttribute(16, "class", "experiment-channel-selection__cell");
               __builder2.AddContent(17, unassignedChannel.ControllerName);
               __builder2.CloseElement();
               __builder2.AddMarkupContent(18, "\n\n\t\t\t");
               __builder2.OpenElement(19, "div");
               __builder2.AddAttribute(20, "class", "experiment-channel-selection__cell");
               __builder2.AddContent(21, unassignedChannel.Name);
               __builder2.CloseElement();
               __builder2.CloseElement();
           }));
       }));
        // Content shown when no channel matches; it lists the conditions a channel must meet
        // before it can appear.
        __builder.AddAttribute(22, "NotFoundTemplate", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<HxIcon>(23);
            __builder2.AddComponentParameter(24, "CssClass", (object)"me-2");
            __builder2.AddComponentParameter(25, "Icon", (object)RuntimeHelpers.TypeCheck((IconBase?)FontAwesomeIcon.Ban));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(26, "\n\t\t");
            __builder2.AddMarkupContent(27, "<div><div class=\"mb-1\">No channel with an inserted cell without a PAT-Button was found.</div>\n\t\t\t<div>Make sure a channel is connected and that a PAT-Cell without a PAT-Button is inserted.</div>\n\t\t\t<div>Make sure the corresponding PAT-Tester is up to date and connected.</div></div>");
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Builds the command from this component's TestCellId and from the selected channel's Id and
    /// ControllerId. The "assign channel" label is passed to ExecuteAsync with it.
    /// ConfigureAwait(false) is harmless here because nothing runs after the await.
    /// </summary>
    private async Task OnChannelSelectedAsync(UnassignedChannelWithCellResultDto channel)
    {
        await ServerConnection.ExecuteAsync(new AssignTestCellToChannelCommand()
        { TestCellId = TestCellId, ChannelId = channel.Id, ControllerId = channel.ControllerId }, "assign channel")
            .ConfigureAwait(false);
    }
}
