/*
 * Static checks that decide, from a measurement's field names, which kinds of data can be
 * published. Each check uses Any with exact, case-sensitive name matches, so field order and
 * duplicates do not matter and an empty list gives false.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public static class ExperimentCustomScriptHelper
{
    /// <summary>
    /// True only when all six names V12, V1R, V2R, I12, I1R and I2R are present; one missing name
    /// gives false.
    /// </summary>
    public static bool CanPublishVoltageAndCurrentData(IList<MeasurementField> fields)
    {
        if (fields.Any(item => item.Name == "V12"))
        {
            if (fields.Any(item => item.Name == "V1R"))
            {
                if (fields.Any(item => item.Name == "V2R"))
                {
                    if (fields.Any(item => item.Name == "I12"))
                    {
                        if (fields.Any(item => item.Name == "I1R"))
                        {
                            return fields.Any(item => item.Name == "I2R");
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Requires all five of p/g, type, con, step and cycle.
    /// </summary>
    public static bool CanPublishConnectionMatrixData(IList<MeasurementField> fields)
    {
        if (fields.Any(item => item.Name == "p/g"))
        {
            if (fields.Any(item => item.Name == "type"))
            {
                if (fields.Any(item => item.Name == "con"))
                {
                    if (fields.Any(item => item.Name == "step"))
                    {
                        return fields.Any(item => item.Name == "cycle");
                    }
                }
            }
        }
        return false;
    }

    public static bool CanPublishStepAndType(IList<MeasurementField> fields)
    {
        if (fields.Any(item => item.Name == "step"))
        {
            return fields.Any(item => item.Name == "type");
        }
        return false;
    }

    /// <summary>
    /// Needs t plus either the full voltage triple or the full current triple; for example, {t,
    /// V12, I12, I1R, I2R} fails the voltage test but passes the current one, so it returns true.
    /// </summary>
    public static bool FieldListHasAtLeastVoltageOrCurrent(IList<MeasurementField> fields)
    {
        if (fields.Any(item => item.Name == "t"))
        {
            // Entered when any voltage name is missing; then only the complete current set can
            // still give true.
            if (!fields.Any(item => item.Name == "V12") || !fields.Any(item => item.Name == "V1R") || !fields.Any(item => item.Name == "V2R"))
            {
                if (fields.Any(item => item.Name == "I12"))
                {
                    if (fields.Any(item => item.Name == "I1R"))
                    {
                        return fields.Any(item => item.Name == "I2R");
                    }
                }
                return false;
            }
            return true;
        }
        return false;
    }

}
