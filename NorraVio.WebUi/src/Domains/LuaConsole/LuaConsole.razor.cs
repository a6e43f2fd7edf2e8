/*
 * Lets the user send a Lua script to channels chosen from a list. The list is built once, from the
 * cascading controller, when it first arrives. It holds one item per channel and three group
 * items: all channel boards, all mainboards, and all channels. On send, the selected items are
 * flattened into one distinct set of channel IDs and posted together with the script as JSON. The
 * input box is cleared only after a success status. A non-success status or a thrown exception is
 * shown as an error message.
 */
using System.Net.Http.Json;
using NorraVio.Device.Messages.Messages;
using NorraVio.WebUi.Settings;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using NorraVio.Core.Extensions;
using System.Net.Http;

namespace NorraVio.WebUi.Domains.LuaConsole;

public partial class LuaConsole
{
    [Inject] private HttpClient HttpClient { get; set; } = null!;
    [Inject] private IHxMessengerService Messenger { get; set; } = null!;
    [Inject] private Shared.Api Api { get; set; } = null!;
    [CascadingParameter] protected CompleteControllerDto? Controller { get; set; }

    private string _command = "";
    private List<SelectedChannelItem> _selectedChannels = [];

    private List<SelectedChannelItem> _channelList = [];

    /// <summary>
    /// Ensures the list is built only once; later parameter updates with a different Controller do
    /// not rebuild it.
    /// </summary>
    private bool _channelsSet;

    /// <summary>
    /// Name and BoardType come from the first channel in the array. They fall back to "unknown"
    /// when the array is empty or, for BoardType, when that channel has no board.
    /// </summary>
    private record SelectedChannelItem(ChannelDto[] ChannelDtos)
    {
        public string Name { get; init; } = ChannelDtos.FirstOrDefault()?.Name ?? "unknown";
        public string BoardType { get; init; } = ChannelDtos.FirstOrDefault()?.Board?.Type ?? "unknown";
        public Guid[] ChannelIds => ChannelDtos.Select(ch => ch.Id).ToArray();
    }

    private string TextSelector(SelectedChannelItem channelItem) => channelItem.Name;

    protected override void OnParametersSet()
    {
        if (Controller == null || _channelsSet)
        {
            return;
        }

        var mainBoardChannels = Controller.Channels.Where(ch => ch.Board?.Type == "Mainboard").ToArray();
        var channelBoardChannels = Controller.Channels.Where(ch => ch.Board?.Type == "ChannelBoard").ToArray();
        // For example, channels A and B give the items [A], [B], then the three group items added
        // below, five items in all.
        _channelList = Controller.Channels.Select(ch => new SelectedChannelItem([ch])).ToList();
        // Only Name is overridden here, so BoardType is that of the first channel board, or
        // "unknown" if the controller has none.
        _channelList.Add(new SelectedChannelItem(channelBoardChannels) { Name = "-All ChannelBoards-" });
        _channelList.Add(new SelectedChannelItem(mainBoardChannels) { Name = "-All Mainboards-", BoardType = "All Mainboards"});
        _channelList.Add(new SelectedChannelItem(Controller.Channels) { Name = "-All-"});
        _channelsSet = true;
    }

    private async Task OnSendClickAsync() => await SendCommandAsync(_command).ConfigureAwait(false);

    private async Task OnPressEnterAsync(KeyboardEventArgs? e)
    {
        // The keyboard shortcut needs Ctrl plus either Enter key and at least one selected item.
        // The send button path has no selection check.
        if (e is { CtrlKey: true, Code: "Enter" or "NumpadEnter" } && _selectedChannels.Any())
        {
            await SendCommandAsync(_command).ConfigureAwait(false);
        }
    }

    private async Task SendCommandAsync(string command)
    {
        if (string.IsNullOrEmpty(command))
        {
            return;
        }

        try
        {
            // Distinct removes duplicates when the selections overlap. For example, selecting
            // channel A together with "-All-" over {A, B} sends [A, B], not [A, A, B].
            var result = await HttpClient.PostAsJsonAsync(AppSettings.ServerUrl + "api/connections/luacommand",
                    new ExecuteLuaMessageBody
                    {
                        ChannelIds = _selectedChannels.SelectMany(item => item.ChannelIds).Distinct().ToArray(),
                        Script = _command
                    })
                .ConfigureAwait(false);
            if (!result.IsSuccessStatusCode)
            {
                // Shows the numeric status and its reason phrase, for example "500 Internal Server
                // Error". The command text is kept so it can be resent.
                Messenger.AddError("Error", $"{(int)result.StatusCode} {result.ReasonPhrase}");
                return;
            }
            _command = "";
        }
        catch (Exception e)
        {
            Messenger.AddError("Error", e.Message);
        }
    }
}
