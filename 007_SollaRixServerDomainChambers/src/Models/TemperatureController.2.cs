using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Database.Mappings;

namespace SollaRix.Server.Domain.Chambers.Models;

public class TemperatureController : Entity
{
    public string Name { get; set; } = "";

    public string CreatedByControllerName { get; set; } = "";
    public string? ControllerName { get; set; }
    public string? ChamberName { get; set; }
    public Guid? CreatedByControllerId { get; set; }
    public Guid ControllerId { get; set; }
    public Guid? ChamberId { get; set; }

    public TemperatureControllerType Type { get; set; } = TemperatureControllerType.Simulated;

    public TemperatureControllerAssignmentMode AssignmentMode { get; set; } = TemperatureControllerAssignmentMode.Automatic;

    public TemperatureControlScript? TemperatureControlScript { get; set; }
    public Guid? TemperatureControlScriptId { get; set; }
}

public enum TemperatureControllerType
{
    I16Chamber = 0,
    TempController1 = 1,
    Simulated = 2,
}

public enum TemperatureControllerAssignmentMode
{
    Automatic = 1,
    Manual = 2
}
