/*
 * Binds one request value such as "1,2,,3" into an array or collection of the target element type.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace SollaRix.Server.Tools.ModelBinders;

public class CommaSeparatedModelBinder : IModelBinder
{
    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        if (bindingContext == null)
        {
            throw new ArgumentNullException(nameof(bindingContext));
        }

        var val = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
        // With no value present, the binder returns without setting a result, so binding is not
        // successful.
        if (val == ValueProviderResult.None)
        {
            return Task.CompletedTask;
        }

        var s = val.FirstValue;
        // Arrays report their element type; for other types, such as List<int>, the first generic
        // argument is used.
        var elementType = bindingContext.ModelType.GetElementType() ?? bindingContext.ModelType.GetGenericArguments()[0]; 
        var converter = TypeDescriptor.GetConverter(elementType);
        // Empty entries are dropped, so "1,2,,3" for int[] yields 1, 2 and 3.
        var values = s.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
        var typedValues = Array.CreateInstance(elementType, values.Length);

        for (var i = 0; i < values.Length; i++)
        {
            typedValues.SetValue(converter.ConvertFromString(values[i]), i);
        }

        bindingContext.ModelState.SetModelValue(bindingContext.ModelName, val);
        // An array already fits array targets; other types are built by passing the array to their
        // constructor.
        bindingContext.Result = ModelBindingResult.Success(bindingContext.ModelType.IsInstanceOfType(typedValues)
            ? typedValues
            : Activator.CreateInstance(bindingContext.ModelType, new object[] { typedValues }));
        return Task.CompletedTask;
    }
}
