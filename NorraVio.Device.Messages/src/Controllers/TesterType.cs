using SollaRix.Server.Utils.Common;

namespace NorraVio.Device.Messages.Controllers
{
    /// <summary>
    /// Each member maps to the string in its EnumPropertyValue attribute, so renaming a member
    /// keeps its string but changing that attribute changes it.
    /// </summary>
    [EnumPropertyType(typeof(string))]
    public enum TesterType
    {
        
        /// <summary>
        /// Tester type not defined. For backwards compatibility purposes.  
        /// </summary>
        [EnumPropertyValue("-")]
        NotIdentified,

        /// <summary>
        /// Tester type I16
        /// </summary>
        [EnumPropertyValue("I16")]
        I16,

        /// <summary>
        /// Tester type X8
        /// </summary>
        [EnumPropertyValue("X8")]
        X8,

        /// <summary>
        /// Tester type Simulator
        /// </summary>
        [EnumPropertyValue("Simulator")]
        Simulator,
    }
}
