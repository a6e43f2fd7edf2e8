/*
 * Chooses the comma-separated binder for enumerable parameters whose element type is not string;
 * returning null lets other providers handle the rest.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace SollaRix.Server.Tools.ModelBinders;

public class CommaSeparatedModelBinderProvider : IModelBinderProvider
{
    public IModelBinder? GetBinder(ModelBinderProviderContext? context)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (context.Metadata.IsEnumerableType && context.Metadata.ElementType != typeof(string))
        {
            return new CommaSeparatedModelBinder();
        }

        return null;
    }
} 
