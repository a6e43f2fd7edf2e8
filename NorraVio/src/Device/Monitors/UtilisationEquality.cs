/*
 * Treats two utilisation readings as equal when CPU temperature, CPU, RAM and HDD utilisation all
 * match, and hashes the same four values, so equal readings give equal hashes.
 */
using System;
using System.Collections.Generic;
using NorraVio.Controller.Collections.Dto.ControllerDevice;

namespace NorraVio.Device.Monitors
{
    public class UtilisationEquality : IEqualityComparer<UtilisationChangedDto>
    {
        public bool Equals(UtilisationChangedDto? x, UtilisationChangedDto? y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }

            if (ReferenceEquals(y, null))
            {
                return false;
            }

            // Readings of different runtime types are unequal even with matching values. Two nulls
            // count as equal, while one null against a reading does not.
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.CpuTemperature == y.CpuTemperature &&
                   x.CpuUtilisation == y.CpuUtilisation &&
                   x.RamUtilisation == y.RamUtilisation &&
                   x.HddUtilisation == y.HddUtilisation;
        }

        public int GetHashCode(UtilisationChangedDto obj)
        {
            return HashCode.Combine(obj.CpuTemperature, obj.CpuUtilisation, obj.RamUtilisation, obj.HddUtilisation);
        }
    }
}
