/*
 * Extends FluentValidation contexts with a bag of side values keyed by a type's short name.
 * SetOnContextData and the CreateValidationContext overloads write into RootContextData, and
 * GetFromContextData reads back with the same key, so a value must be requested with the same type
 * argument it was stored under. Each CreateValidationContext overload wraps an entity with a
 * SharedTransaction and zero to seven further values. The class also attaches a file-name
 * validator to a rule and walks nested contexts to find an enclosing object of a given type.
 */
using System;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation;

namespace SollaRix.Server.Utils.Server.Validation;

public static class ValidationContextExtensions
{
    /// <summary>
    /// T is the static type at the call site, not the runtime type, so a derived object passed as
    /// its base type is stored under the base type's name and must be read back as that base type.
    /// </summary>
    public static void SetOnContextData<T>(this IValidationContext context, T thing)
    {
        // Keys are the short type name, so two types with the same name in different namespaces
        // overwrite each other.
        var typedKey = typeof(T).Name;
        // The indexer assignment replaces any existing entry instead of throwing. Storing null
        // succeeds here, but a later GetFromContextData for that type will throw.
        context.RootContextData[typedKey] = thing;
    }

    /// <summary>
    /// Throws when the key is absent, and also when the stored value is null or not a T.
    /// </summary>
    public static T GetFromContextData<T>(this IValidationContext context) where T : class
    {
        var typedKey = typeof(T).Name;
        // An absent key throws a plain Exception, while a present key whose value is null or not a
        // T falls through to the ArgumentNullException below.
        if (!context.RootContextData.ContainsKey(typedKey))
            throw new Exception($"{typedKey} is missing in the validation context");

        // The `as` cast yields null rather than throwing when the stored object has the right name
        // but the wrong type. For example, an object of another class that is also named Order
        // still fails the read of Order.
        var result = context.RootContextData[typedKey] as T;
        if (result is null)
            throw new ArgumentNullException($"{nameof(T)} is missing in the validation context");

        return result;
    }


    public static IRuleBuilderOptions<T, TElement> IsFileNameConform<T, TElement>(this IRuleBuilder<T, TElement> ruleBuilder)
    {
        // The FileNameConformValidator returns the rule builder's options, so calls such as
        // WithMessage can be chained after this one.
        return ruleBuilder.SetValidator(new FileNameConformValidator<T, TElement>());
    }


    /// <summary>
    /// The transaction is stored under the literal key "SharedTransaction", which matches
    /// typeof(SharedTransaction).Name, so GetFromContextData&lt;SharedTransaction&gt; finds it.
    /// </summary>
    public static ValidationContext<T> CreateValidationContext<T>(this T entity, SharedTransaction transaction) where T : class
    {
        // The nested initializer adds to the dictionary that the new context already owns. It
        // calls that dictionary's indexer rather than assigning a new dictionary.
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction
            }
        };
    }

    /// <summary>
    /// Extra values are keyed by their static type name; passing two values of the same type, or
    /// one of type SharedTransaction, replaces the earlier entry without error.
    /// </summary>
    public static ValidationContext<T> CreateValidationContext<T, T1>(this T entity, SharedTransaction transaction, T1 context1 ) where T : class
    {
        // T1 is inferred from the argument's compile-time type, and a null argument is stored as a
        // null value under that name.
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2>(this T entity, SharedTransaction transaction, T1 context1, T2 context2) where T : class
    {
        // The indexer assignments run top to bottom, so on a key clash the later argument wins.
        // For example, if T1 and T2 share a short name, only context2 remains.
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2, T3>(this T entity, SharedTransaction transaction, T1 context1, T2 context2, T3 context3) where T : class
    {
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2,
                [typeof(T3).Name] = context3
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2, T3, T4>(this T entity, SharedTransaction transaction, T1 context1, T2 context2, T3 context3, T4 context4) where T : class
    {
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2,
                [typeof(T3).Name] = context3,
                [typeof(T4).Name] = context4
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2, T3, T4, T5>(this T entity, SharedTransaction transaction, T1 context1, T2 context2, T3 context3, T4 context4, T5 context5) where T : class
    {
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2,
                [typeof(T3).Name] = context3,
                [typeof(T4).Name] = context4,
                [typeof(T5).Name] = context5
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2, T3, T4, T5, T6>(this T entity, SharedTransaction transaction, T1 context1, T2 context2, T3 context3, T4 context4, T5 context5, T6 context6) where T : class
    {
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2,
                [typeof(T3).Name] = context3,
                [typeof(T4).Name] = context4,
                [typeof(T5).Name] = context5,
                [typeof(T6).Name] = context6
            }
        };
    }

    public static ValidationContext<T> CreateValidationContext<T, T1, T2, T3, T4, T5, T6, T7>(
        this T entity, SharedTransaction transaction, T1 context1, T2 context2, T3 context3, T4 context4, T5 context5, T6 context6, T7 context7) where T : class
    {
        return new ValidationContext<T>(entity)
        {
            RootContextData =
            {
                ["SharedTransaction"] = transaction,
                [typeof(T1).Name] = context1,
                [typeof(T2).Name] = context2,
                [typeof(T3).Name] = context3,
                [typeof(T4).Name] = context4,
                [typeof(T5).Name] = context5,
                [typeof(T6).Name] = context6,
                [typeof(T7).Name] = context7
            }
        };
    }

    /// <summary>
    /// Walks from this context up through ParentContext and returns the nearest instance being
    /// validated that is a T, or null at the root.
    /// </summary>
    public static T? GetAncestorWithValueType<T>(this IValidationContext context) where T : class
    {
        // The walk starts at the current context, so the instance being validated right now is
        // checked before any parent.
        var tmpContext = context;
        while (tmpContext != null)
        {
            // The type pattern also matches subclasses of T, so the nearest object that is a T or
            // a subtype of it is returned.
            if (tmpContext.InstanceToValidate is T item)
                return item;

            // The root context's ParentContext ends the loop, which produces the null result.
            tmpContext = tmpContext.ParentContext;
        }
        return null;
    }
}
