/*
 * Covariant read access to a read model as IQueryable. HasFlags takes the property as an
 * expression tree, together with the enum values to filter by.
 */
using System.Linq.Expressions;

namespace SollaRix.Server.Contract.Infrastructure.Queries;

public interface IReadModelReader<out T> : IReadmodelDatabase where T:IResponse
{
	public IQueryable<T> Get();

	IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items,
	Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues)
	   where TEnum : Enum;
}
