using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

[Route("/demo/elgrid")]
public partial class DemoPageElGrid : ComponentBase
{
}
