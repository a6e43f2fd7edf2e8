/*
 * Immutable record holding an output field's name, unit and type as plain strings; the constructor
 * and Deconstruct use the same three values in the same order.
 */
using System;

namespace SollaRix.Server.Domain.Measurements.Contract
{
    public record OutputFieldDto
    {
        #region Constructor

        public OutputFieldDto(
             string Name, 
             string Unit,
             string Type)
        {
            this.Name = Name;
            this.Unit = Unit;
            this.Type = Type;
        }

        #endregion
        #region Properties


        public string Name
        {
            get; init;
        }
    
        public string Unit
        {
            get; init;
        }
        public string Type
        {
            get; init;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Lets callers write var (name, unit, type) = dto; nothing is validated, so null strings
        /// pass through unchanged.
        /// </summary>
        public void Deconstruct(
             out string Name,
             out string Unit,
             out string Type)
        {
            Name = this.Name;
            Unit = this.Unit;
            Type = this.Type;
        }

        #endregion
    }
}
