/*
 * Carries one optional repository URI, which stays null unless set.
 */
namespace NorraVio.Controller.Collections.Dto.ControllerDevice;

public sealed record ConfigureAptDto
{
    public Uri? RepositoryUrl { get; set; }
}
