using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer
{
    public static class SiPrefixExtentions
    {
        /// <summary>
        /// Converts a value given in this prefix to the base SI unit
        /// </summary>
        public static decimal CalculateToBaseSiUnit( this SiPrefixEnum siPrefix, decimal value )
        {
            // Multiplies by ten to the prefix power, e.g. Kilo with 2.5 gives 2.5 × 10^3 = 2500.
            return value * ( decimal ) Math.Pow( 10.0, GetPotenz( siPrefix ) );
        }

        /// <summary>
        /// Converts a value given in this prefix to the other prefix
        /// </summary>
        public static decimal CalculateToOtherSiUnit( this SiPrefixEnum siPrefix, SiPrefixEnum othersiPrefix,  decimal value )
        {
            // Equal prefixes return the value unchanged, without going through the power of ten or
            // the double conversion.
            if (siPrefix == othersiPrefix) return value;

            var powerUs = GetPotenz( siPrefix );
            var powerOth = GetPotenz( othersiPrefix );

            // The difference is kept as a positive number and then given its sign below.
            var diff = Math.Abs( powerUs - powerOth );

            
            // Going to a smaller prefix multiplies, going to a larger one divides: 5 Milli to
            // Micro gives 5 × 10^3 = 5000, and 5 Milli to SiUnit gives 5 × 10^-3 = 0.005.
            if (powerOth > powerUs)
                diff *= -1;

            // Math.Pow works on double, and the result is cast back to decimal before the
            // multiplication.
            return value * ( decimal ) Math.Pow( 10.0, diff);
        }

        /// <summary>
        /// Returns the base-ten exponent for a prefix; any enum value not listed here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static int GetPotenz( SiPrefixEnum siPrefix )
        {
            switch ( siPrefix )
            {
                case SiPrefixEnum.Kilo:
                    return 3 ;
                case SiPrefixEnum.Undefined:
                    return 0;
                // None gives the same factor as Undefined, so a value without a prefix is taken to
                // already be in the base unit.
                case SiPrefixEnum.None:
                    return 0;
                case SiPrefixEnum.Milli:
                    return -3;
                case SiPrefixEnum.Micro:
                    return -6;
                case SiPrefixEnum.Nano:
                    return -9;
                default:
                    throw new ArgumentOutOfRangeException( nameof( siPrefix ), siPrefix, null );
            }
        }
    }
}
