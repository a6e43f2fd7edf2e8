/*
 * Contract for requests that carry a readable and writable network connection id string.
 */
namespace NorraVio.Core.Actors;

public interface IControllerRequest
{
    string NetworkConnectionId { get; set; }
}
