/*
 * Shows a modal dialog for creating or editing a temperature controller, built by hand on a
 * RenderTreeBuilder instead of Razor markup. OpenNewAsync or OpenAsync fills a
 * CreateOrUpdateTemperatureControllerCommand, sets the title and passes the command to the
 * captured ElDialog, and the body's inputs write straight into that command. CanConfirm decides
 * whether the confirm button is enabled, and OnConfirmAsync sends the command to the server and
 * closes the dialog only when that call returns true. The dialog reference is assigned during
 * rendering, so the open methods rely on the component having rendered once.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Utils;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Chambers;

public class CreateOrUpdateTemperatureControllerDialog : ComponentBase
{
    /// <summary>
    /// Help text shown beside the connection string input; it contains HTML tags and is handed to
    /// HelpPopup as HtmlContent.
    /// </summary>
    private const string ConnectionStringHelpHtml =
        "A connection string is a piece of text that specifies how to connect to a resource. For the temperature controller, the format of the connection string is flexible and can be defined by the Lua script. Here are some examples of what a connection string might look like:\n<ul>\n<li>\nAn IP address or hostname: 192.168.1.100 or temperature-controller.local\n</li>\n<li>\nAn IP or hostname with a port: 192.168.1.100:502 or temperature-controller.local:8080\n</li>\n<li>\nA web URL: http://192.168.1.100/api/v1 or https://temperature-controller.local/data\n</li>\n<li>\nA custom format, depending on your needs: host=192.168.1.100;port=502 or url=https://temperature-controller.local/api;auth=token\n</li>\n</ul>\n\nThe connection string will be accessible in the Lua script under settings.Connection.ConnectionString.\n\n<strong>Make sure the format matches what the Lua script expects, and test the connection string to verify it works.</strong>";

    [Inject]
    private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree, so it stays null until the component
    /// has rendered; both open methods and OnConfirmAsync call through it.
    /// </summary>
    private ElDialog<CreateOrUpdateTemperatureControllerCommand, bool> _createOrUpdateDialog = null!;

    /// <summary>
    /// Read by the Title delegate whenever the dialog renders; each open method overwrites it
    /// before showing the dialog.
    /// </summary>
    private string _title = "Create Temperature Controller";
    private bool _isNetwork = false;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders. The
    /// Title and ConfirmDisabled delegates receive the dialog's current command, so the button
    /// state follows every edit that triggers a re-render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ElDialog<CreateOrUpdateTemperatureControllerCommand, bool>>(0);
        builder.AddComponentParameter(1, "Title",
            new Func<CreateOrUpdateTemperatureControllerCommand, string>(_ => _title));
        // Negates CanConfirm, so a name of "  " yields true here and disables the confirm button.
        builder.AddComponentParameter(2, "ConfirmDisabled",
            new Func<CreateOrUpdateTemperatureControllerCommand, bool>(command => !CanConfirm(command)));
        builder.AddComponentParameter(3, "OnConfirmClick",
            EventCallback.Factory.Create<CreateOrUpdateTemperatureControllerCommand>(this, OnConfirmAsync));
        builder.AddAttribute(4, "BodyTemplate",
            (RenderFragment<CreateOrUpdateTemperatureControllerCommand>)RenderBody);
        builder.AddComponentReferenceCapture(31,
            dialog => _createOrUpdateDialog = (ElDialog<CreateOrUpdateTemperatureControllerCommand, bool>)dialog);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the body for one command object; every ValueChanged callback writes into that same
    /// object, so the command passed to OnConfirmAsync already carries the user's edits.
    /// </summary>
    private RenderFragment RenderBody(CreateOrUpdateTemperatureControllerCommand item) => body =>
    {
        body.OpenElement(5, "div");

        body.OpenComponent<HxInputText>(6);
        body.AddComponentParameter(7, "Label", "Name");
        body.AddComponentParameter(8, "BindEvent", BindEvent.OnChange);
        body.AddComponentParameter(9, "Value", item.Name);
        // StateHasChanged re-renders the dialog so ConfirmDisabled is evaluated against the new
        // name; the description and script callbacks do not call it, and CanConfirm reads neither
        // field.
        body.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            item.Name = value;
            StateHasChanged();
        }));
        body.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => item.Name));
        body.CloseComponent();

        body.OpenComponent<HxInputTextArea>(13);
        body.AddComponentParameter(14, "Label", "Description");
        body.AddComponentParameter(15, "BindEvent", BindEvent.OnChange);
        body.AddComponentParameter(16, "Value", item.Description);
        body.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
        {
            item.Description = value;
        }));
        body.AddComponentParameter(18, "ValueExpression", (Expression<Func<string>>)(() => item.Description));
        body.CloseComponent();

        // The connection string input is rendered only for a network connection; for any other
        // connection type nothing appears here and CanConfirm checks just the name.
        if (item.Connection is NetworkTemperatureControllerConnectionDto network)
        {
            body.OpenComponent<HxInputText>(19);
            body.AddComponentParameter(20, "Label", "Connection String");
            body.AddComponentParameter(21, "Value", network.ConnectionString);
            // As with the name, this re-render lets an emptied connection string disable
            // confirming at once.
            body.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
            {
                network.ConnectionString = value;
                StateHasChanged();
            }));
            body.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => network.ConnectionString));
            body.AddAttribute(24, "InputGroupEndTemplate", (RenderFragment)(help =>
            {
                help.OpenComponent<HelpPopup>(25);
                help.AddComponentParameter(26, "Title", "Connection String");
                help.AddComponentParameter(27, "HtmlContent", ConnectionStringHelpHtml);
                help.CloseComponent();
            }));
            body.CloseComponent();
        }

        // The script picker is bound through its ChamberControlScript and
        // ChamberControlScriptChanged parameters rather than Value and ValueChanged.
        body.OpenComponent<TemperatureControlScriptSelection>(28);
        body.AddComponentParameter(29, "ChamberControlScript", item.TemperatureControlScript);
        body.AddComponentParameter(30, "ChamberControlScriptChanged",
            EventCallback.Factory.Create<TemperatureControlScriptReferenceDto>(this, value =>
            {
                item.TemperatureControlScript = value;
            }));
        body.CloseComponent();

        body.CloseElement();
    };

    /// <summary>
    /// Starts from a fresh Guid and an empty network connection, so the confirm button begins
    /// disabled until both a name and a connection string are entered.
    /// </summary>
    public async Task OpenNewAsync()
    {
        _title = "Create Temperature Controller";

        var uiModel = new CreateOrUpdateTemperatureControllerCommand
        {
            TemperatureControllerId = Guid.NewGuid(),
            Description = "",
            Name = "",
            Connection = new NetworkTemperatureControllerConnectionDto()
            {
                ConnectionString = ""
            },
            TemperatureControlScript = null
        };
       
        _isNetwork = true;

        await _createOrUpdateDialog.ShowAsync(
            uiModel
        ).ConfigureAwait(false);
    }

    /// <summary>
    /// Copies the existing controller's fields into a command that keeps its id; the script is
    /// converted with As, and a null result throws before the dialog is shown.
    /// </summary>
    public async Task OpenAsync(RuntimeTemperatureControllerDto item)
    {
        _title = "Edit Temperature Controller";

        var uiModel = new CreateOrUpdateTemperatureControllerCommand
        {
            TemperatureControllerId = item.TemperatureController.Id,
            Description = item.TemperatureController.Description,
            Name = item.TemperatureController.Name,
            Connection = item.TemperatureController.Connection,
            TemperatureControlScript = (item.TemperatureController.Script.As<TemperatureControlScriptReferenceDto>()) ??
                                       throw new Exception("Temperature Control Script is null")
        };
        _isNetwork = uiModel.Connection is NetworkTemperatureControllerConnectionDto;
        await _createOrUpdateDialog.ShowAsync(
            uiModel
        ).ConfigureAwait(false);
    }

    /// <summary>
    /// Only a true result from ExecuteAsync closes the dialog with the result true; otherwise the
    /// dialog stays open with the user's input unchanged.
    /// </summary>
    private async Task OnConfirmAsync(CreateOrUpdateTemperatureControllerCommand item)
    {
        if (await ServerConnection.ExecuteAsync(
            item, "create or update chamber"
        ).ConfigureAwait(false))
        {
           await _createOrUpdateDialog.HideAsync(true).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// When useNetwork is true, the command's connection is replaced with an empty network
    /// connection; false throws NotSupportedException.
    /// </summary>
    private void SetNetworkConnection(bool useNetwork,
        CreateOrUpdateTemperatureControllerCommand item)
    {
        if (useNetwork)
        {
            item.Connection = new NetworkTemperatureControllerConnectionDto()
            {
                ConnectionString = ""
            };
        }
        else
        {
            throw new NotSupportedException("Only network connections are supported");
        }
    }

    private static bool CanConfirm(CreateOrUpdateTemperatureControllerCommand command)
    {
        if (command.Name.IsNullOrWhiteSpace())
        {
            return false;
        }
        
        if (command.Connection is NetworkTemperatureControllerConnectionDto networkModel)
        {
            if (networkModel.ConnectionString.IsNullOrWhiteSpace())
            {
                return false;
            }
        }

        return true;
    }
}
