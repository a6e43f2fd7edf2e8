/*
 * Extends the controller request contract with a readable and writable Guid server identifier.
 */
namespace NorraVio.Core.Actors;

public interface IControllerFromServer : IControllerRequest
{
    Guid ServerId { get; set; }
}
