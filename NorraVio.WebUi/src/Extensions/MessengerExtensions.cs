using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using NorraVio.Core.Results;
using NorraVio.WebUi.Models;

namespace NorraVio.WebUi.Extensions;

public static class MessengerExtensions
{
    /// <summary>
    /// An error stays until it is closed; other messages hide after five seconds.
    /// </summary>
    public static void AddMessage(this IHxMessengerService messenger, Message message)
        => messenger.AddMessage(new BootstrapMessengerMessage
        {
            Text = message.Text,
            Color = message.Type switch
            {
                MessageType.Error => ThemeColor.Danger,
                MessageType.Success => ThemeColor.Success,
                _ => ThemeColor.Info
            },
            AutohideDelay = message.Type == MessageType.Error ? null : 5000
        });

    /// <summary>
    /// Shows why a result failed; a result without an error shows nothing.
    /// </summary>
    public static void AddMessage<T>(this IHxMessengerService messenger, Result<T> result)
    {
        if (result.HasError)
        {
            messenger.AddError(result.ErrorReason!.ToString());
        }
    }
}
