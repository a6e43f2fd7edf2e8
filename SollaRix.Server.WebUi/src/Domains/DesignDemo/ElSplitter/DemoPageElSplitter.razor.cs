using SollaRix.Server.WebUi.Shared.Controls.Splitters;
using Microsoft.AspNetCore.Components;
using static SollaRix.Server.WebUi.Shared.Controls.Splitters.ElSplitter;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElSplitter;

[Route("/demo/elsplitter")]
public partial class DemoPageElSplitter : ComponentBase
{

}
