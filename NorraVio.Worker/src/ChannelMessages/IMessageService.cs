/*
 * Declares an asynchronous sink that records a message text under a level string.
 */
namespace NorraVio.Worker.ChannelMessages;

public interface IMessageService
{
    Task AddMessage(string level, string message);
}
