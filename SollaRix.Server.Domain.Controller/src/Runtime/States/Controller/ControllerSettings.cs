/*
 * Record holding a controller's name, network addresses and coupling, built on BaseEntity.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

public record ControllerSettings : BaseEntity
{
    public required string[] NetworkAddresses { get; set; }

    public required string Name { get; set; }

    /// <summary>
    /// Not required, so it keeps its type's default value unless an initializer sets it.
    /// </summary>
    public Coupling Coupling { get; set; }
}
