/*
 * Holds a query response for one named field, carrying a list that pairs string values with
 * integers; the constructor hands the response id and version number to ResponseBase.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice;

public class MeasurementHeaderDefaultMapping : ResponseBase
{
    public MeasurementHeaderDefaultMapping(Guid responseId, long versionNumber, string fieldName) : base(responseId,
        versionNumber)
    {
        FieldName = fieldName;
    }

    public string FieldName { get; set; }

    public List<MappedString> Mappings { get; set; } = new();
}

public class MappedString
{
    
    public string Value { get; set; }
    public int Integer { get; set; }
}
