/*
 * Finds by reflection the entity type a query concerns, preferring an ISubscribableSingleQuery<>
 * type argument over the IQuery<> result type, and separately strips one array level from a type.
 */
using System.Reflection;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public static class QueryExtensions
    {
        public static Type GetQueryEntityType(this IQuery query)
        {
            if (query is null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // Checked first, so a query implementing both interfaces resolves to this type
            // argument rather than to its result type.
            var subscribableSingleQu = query.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISubscribableSingleQuery<>));

            if (subscribableSingleQu != null)
            {
                return subscribableSingleQu.GetGenericArguments().First();
            }

            var queryInterface = query.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>));

            if (queryInterface == null)
            {
                throw new NotSupportedException("IQuery must implement nameof IQuery<> to use GetQueryEntityType");
            }

            var returnType = queryInterface.GetGenericArguments().First();

            // A list result is unwrapped one level: IQuery<ListResult<OrderDto>> yields OrderDto,
            // while IQuery<OrderDto[]> yields OrderDto[] unchanged.
            if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(ListResult<>))
            {
                return returnType.GetGenericArguments().First();
            }

            return returnType;
        }

        /// <summary>
        /// Null passes through as null and a non-array type is returned as is; only one level is
        /// removed, so int[][] gives int[].
        /// </summary>
        public static Type? UnwrapArrayType(this Type? type)
        {
            if (type == null)
            {
                return null;
            }

            if (!type.IsArray)
            {
                return type;
            }

            return type.GetElementType();
        }
    }
}
