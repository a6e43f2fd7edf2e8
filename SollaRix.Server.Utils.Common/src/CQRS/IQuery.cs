using System.Reflection;

namespace SollaRix.Server.Utils.Common.CQRS
{
    /// <summary>
    /// The representation of a safe (not changing the server state) request to the backend. Is connected to a class implementing <see cref="IQueryHandler{TQuery, TQueryResult}"/> which performs the action for this command and returns the <see cref="ListResult{T}"/>. 
    /// </summary>
    /// <remarks>
    /// Implementors must manually create a class inheriting from this interface, implementing the required methods. Further, <see cref="ListQueryAttribute"/> must be utilized.
    /// Using a Source Generator, those are created automatically on a build of the project. If you implemented a query, only build the project you are trying to use it in.
    /// Otherwise, it might be the case that not all queryhandler information is complete.
    /// </remarks>
    public interface IQuery
    {
        /// <summary>
        /// Opt out of notification to this single query.
        /// 
        /// This method will be sent the changes instead of the sql patch here
        /// </summary>
        /// <param name="patch"></param>
        /// <returns><see langword="true"/> if this client is interested in the communicated patch contents and would like to be notified</returns>
        public bool IsInterestedIn(IPatch patch)
        {
            // Default is true, so single queries receive every patch unless they override this.
            return true;
        }
    }

    /// <summary>
    /// The representation of a safe (not changing the server state) request to the backend. Is connected to a class implementing <see cref="IQueryHandler{TQuery, TQueryResult}"/> which performs the action for this command and returns the <see cref="QueryResult{T}"/>
    /// </summary>
    public interface IQuery<T> : IQuery
    {
        public string EntityTypeName
        {
            get
            {
                // Unlike GetEntityInfoName, inherited attributes are not searched here, so the
                // attribute must sit on the query type itself.
                var information = GetType().GetCustomAttributes<EntityInformationAttribute>().FirstOrDefault();

                if (information == null)
                {
                    // Throws instead of returning null, so a query type without the attribute
                    // fails whenever the entity name is read.
                    throw new Exception($"Missing EntityInformationAttribute on {GetType().Name}");
                }

                return information.Name;
            }
        }
    }
}
