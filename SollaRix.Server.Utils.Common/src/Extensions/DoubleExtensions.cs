/*
 * Double helpers for rounding, for comparing temperatures within a fixed tolerance and for
 * formatting electrode weights. The nullable comparison defers to the non-nullable one.
 */
using System.Globalization;

namespace SollaRix.Server.Utils.Common.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Always shows three decimals and at most seven, so 1.5 gives "1.500" and 1.23456789 gives
        /// "1.2345679".
        /// </summary>
        public const string ElectrodeWeightFormat = "0.000####";

        public static double Round(this double value, int decimalPlaces)
        {
            return double.Round(value, decimalPlaces);
        }

        public static bool IsSameTemperatureAs(this double temp1, double temp2)
        {
            // The comparison is strict, so a difference of exactly 0.001 counts as different.
            return double.Abs(temp1 - temp2) < 0.001;
        }

        public static bool IsSameTemperatureAs(this double? temp1, double? temp2)
        {
            // Two missing temperatures match; exactly one missing never matches.
            if (!temp1.HasValue && !temp2.HasValue)
                return true;
            if (!temp1.HasValue)
                return false;
            if (!temp2.HasValue)
                return false;
            return temp1.Value.IsSameTemperatureAs(temp2.Value);
        }

        public static string ToElectrodeWeight(this double weight)
        {
            // Invariant culture keeps the decimal point a dot on every machine.
            return weight.ToString(ElectrodeWeightFormat, CultureInfo.InvariantCulture);
        }
    }
}
