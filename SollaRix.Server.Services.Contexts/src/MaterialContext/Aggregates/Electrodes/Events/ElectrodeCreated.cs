/*
 * Event recording the matchcode, description and Base64 picture an electrode was created with,
 * mirroring CreateElectrode.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Events;

using SollaRix.Server.Contract.Infrastructure;

public class ElectrodeCreated : EventBase
{
    public string Matchcode { get; set; }
    
    public string? Description { get; set; }
    
    public string? Base64Picture { get; set; }
}
