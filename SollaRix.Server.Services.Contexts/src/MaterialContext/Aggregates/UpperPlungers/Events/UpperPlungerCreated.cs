/*
 * Records the matchcode, description, material type and Base64 picture with which an upper plunger
 * was created.
 */
using System;

using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Events;
public class UpperPlungerCreated : EventBase
{
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public Guid MaterialTypeId { get; set; }    
    public string Base64Picture { get; set; }
}
