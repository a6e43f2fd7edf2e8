/*
 * Defines a command that names a controller and one of its channels by reference, asking that the
 * test cell assigned to that channel be unassigned. It also builds an example request and a
 * description for its API documentation.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Commands;

[EntityInformation(Name="Controller")]
[ApiVersion("integration-v1-alpha")]
[ApiDocumentation(nameof(BuildDocumentation))]
public class UnassignTestCellFromChannelIntegrationCommand : BaseCommand
{
    /// <summary>
    /// The reference to the controller that owns the channel.
    /// </summary>
    /// <example>{"type": "name","value": "PAT-Tester-1"}</example>
    public required Ref ControllerRef { get; set; }

    /// <summary>
    /// The reference to the channel that should be used.
    /// </summary>
    /// <example>{"type": "name","value": "CH1"}</example>
    public required Ref ChannelRef { get; set; }

    /// <summary>
    /// Being private and static, this method is reached only through the name handed to the
    /// ApiDocumentation attribute.
    /// </summary>
    private static ApiDocumentationResult BuildDocumentation()
    {
        // Both properties are required, so the initializer must set each or the class fails to
        // compile.
        var request = new UnassignTestCellFromChannelIntegrationCommand
        {
            ControllerRef = new NameRef { Value = IntegrationExampleValues.ControllerName },
            ChannelRef = new NameRef { Value = "CH1" },
        };

        const string documentation =
                """
                Unassigns the currently assigned test cell from a channel of a PAT-Tester controller.
                Use ControllerRef to identify the controller and ChannelRef to identify the channel.
                """;

        return new ApiDocumentationResult(request, documentation, "default");
    }
}
