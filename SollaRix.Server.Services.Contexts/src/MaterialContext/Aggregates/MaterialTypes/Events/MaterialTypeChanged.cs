using SollaRix.Server.Contract.Infrastructure;


namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events
{
    /// <summary>
    /// MaterialTypeChanged
    /// </summary>
    public class MaterialTypeChanged : EventBase
    {
        /****************************************************************/
        #region properties
        /****************************************************************/
  
        /// <summary>
        /// Name 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ShortName 
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// IsReuseable 
        /// </summary>
        public bool IsReuseable { get; set; }
        #endregion
    }
}
