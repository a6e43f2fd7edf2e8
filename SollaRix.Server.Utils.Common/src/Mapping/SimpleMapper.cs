using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace SollaRix.Server.Utils.Common.Mapping;

/// <summary>
/// Provides a simple mapper for handling object-to-object and collection mappings
/// </summary>
public class SimpleMapper
{
    /// <summary>
    /// Maps the source object to the target object using the specified mapping rules. Returns 
    /// a collection of triggered results that describe the changes made during the mapping process.
    /// </summary>
    /// <param name="source">The source object to be mapped. Cannot be null.</param>
    /// <param name="target">The target object that will receive the mapped values. Cannot be null.</param>
    /// <param name="rules">A list of mapping rules that specify which properties should be mapped from the source to the target. Cannot be
    /// null.</param>
    /// <returns>A collection of <see cref="RuleTriggeredResult"/> objects indicating which mapping rules were triggered and
    /// the changes they produced. The collection will be empty if no rules were triggered.</returns>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="source"/> or <paramref name="target"/> is null.</exception>
    public static ICollection<RuleTriggeredResult> Map<TSource, TTarget>([DisallowNull] TSource source, [DisallowNull] TTarget target, IList<MappingRule> rules)
    {
        // Checked at run time as well, since DisallowNull only affects nullable analysis.
        if (source is null) throw new ArgumentNullException(nameof(source));
        if (target is null) throw new ArgumentNullException(nameof(target));
        MappingContext context = new() {Rules = rules};
        MapInternal(context, source, target);
        return context.Results;
    }
    
    /// <summary>
    /// Performs the core mapping logic between the specified source and target objects.
    /// </summary>
    /// <remarks>This method iterates over the properties of the source object and attempts to assign matching property values
    /// to the corresponding properties on the target object. Only properties with write access and matching names are considered
    /// for mapping. The method delegates to specialized handlers for arrays, value types, and reference types to ensure correct
    /// mapping behavior. All triggered rule results are tracked in the provided context.</remarks>
    /// <param name="context">The mapping context used to record mapping progress and results during the operation.</param>
    /// <param name="source">The source object from which property values are read. Cannot be null.</param>
    /// <param name="target">The target object to which property values are written. Cannot be null.</param>
    private static void MapInternal(MappingContext context, object source, object target)
    {
        // Properties are matched by name only; a source property without a same-named writable
        // target property is skipped.
        var sourceProperties = source.GetType().GetProperties();
        var targetProperties = target.GetType().GetProperties();

        foreach (var sourceProperty in sourceProperties)
        {
            // find target property by name
            var targetProperty = targetProperties.FirstOrDefault(p => p.Name == sourceProperty.Name);
            // if target property not found, or it cannot be written, skip
            if (targetProperty == null || !targetProperty.CanWrite) continue;

            // Each pushed layer holds the property name and the object that owns it; rule matching
            // and ancestor lists read this stack, so every push must be paired with the pop below.
            context.MappingStack.Push(new MappingLayerInformation(sourceProperty.Name, target));

            if (sourceProperty.PropertyType.IsArray)
            {
                MapArrayInternal(context, sourceProperty, targetProperty, source, target);
            }
            else
            {
                HandleNonArrayPropertyMapping(context, sourceProperty, targetProperty, source, target);
            }

            // Not in a finally block, so an exception thrown while mapping leaves the stack and
            // CheckRules as they were when it was thrown.
            context.MappingStack.Pop();
        }
    }
    
    /// <summary>
    /// Handles the mapping of a non-array property between source and target objects based on their property
    /// types.
    /// </summary>
    /// <remarks>This method chooses the appropriate mapping strategy depending on whether the source and
    /// target properties have the same type or are of different but compatible types. It delegates to specialized
    /// helper methods for primitive/value types.</remarks>
    /// <param name="context">The mapping context that provides information about the current mapping operation.</param>
    /// <param name="sourceProperty">The source property to be mapped.</param>
    /// <param name="targetProperty">The target property to receive the mapped value.</param>
    /// <param name="source">The source object from which the property value is obtained.</param>
    /// <param name="target">The target object to which the property value is assigned.</param>
    /// <exception cref="InvalidOperationException">Thrown if the source property type is an unsupported collection type.</exception>
    private static void HandleNonArrayPropertyMapping(MappingContext context, PropertyInfo sourceProperty, PropertyInfo targetProperty, object source, object target)
    {
        // Type identity picks the path: equal types are compared and copied as values, while
        // differing reference types are mapped member by member.
        var isSameType = sourceProperty.PropertyType == targetProperty.PropertyType;
        var isPrimitiveOrValueType = IsPrimitiveOrValueType(sourceProperty.PropertyType) ||
                                     IsPrimitiveOrValueType(targetProperty.PropertyType);
        if (sourceProperty.CanRead && isSameType)
        {
            HandleMatchingTypeProperties(context, sourceProperty, targetProperty, source, target);
        }
        else if (sourceProperty.CanRead && !isSameType && !isPrimitiveOrValueType && !IsUnsupportedCollectionType(sourceProperty.PropertyType))
        {
            HandleNonMatchingNonPrimitiveTypeProperties(context, sourceProperty, targetProperty, source, target);
        }
        else if (IsUnsupportedCollectionType(sourceProperty.PropertyType))
        {
            // Only reached when the types differ or the source cannot be read.
            throw new InvalidOperationException($"Unsupported collection type: {sourceProperty.PropertyType.FullName}");
        }
    }

    /// <summary>
    /// Compares and updates properties of the target object based on the corresponding properties of the source object.
    /// 
    /// If the target property value differs from the source property value,
    /// evaluates configured mapping rules and records any rule-triggered results. The target property is updated to match the
    /// source property value.
    /// </summary>
    /// <param name="context">The mapping context containing rules and configuration for property mapping operations.</param>
    /// <param name="sourceProperty">The property information of the source object to compare and map from.</param>
    /// <param name="targetProperty">The property information of the target object to compare and map to.</param>
    /// <param name="source">The source object from which property values are read.</param>
    /// <param name="target">The target object on which property values are updated.</param>
    private static void HandleMatchingTypeProperties(MappingContext context, PropertyInfo sourceProperty, PropertyInfo targetProperty, object source, object target)
    {
        var targetValue = targetProperty.GetValue(target);
        var sourceValue = sourceProperty.GetValue(source);
        // Equals on the boxed values, so reference types without an Equals override are compared
        // by reference; a new but equal-content object still counts as changed and is assigned.
        if (!EqualityComparer<object>.Default.Equals(targetValue, sourceValue))
        {
            foreach (var rule in GetValidRules(context))
            {
                context.Results.Add(new RuleTriggeredResult(rule, GetAncestors(context), MappingAction.Changed,
                    targetValue, sourceValue));
            }
            // Assigns the source instance itself, so a reference-typed value ends up shared
            // between the two graphs.
            targetProperty.SetValue(target, sourceValue);
        }
    }

    /// <summary>
    /// Handles mapping when the source and target properties have different, non-primitive types by recursively
    /// mapping their values.
    /// </summary>
    /// <remarks>If the source value is null and the target value is not, the target value is set to null.
    /// If the target value is null and the source value is not, a new instance of the target type is created and populated from
    /// the source. If both are non-null, a recursive mapping is performed between their properties.</remarks>
    /// <param name="context">The mapping context that provides information about the current mapping operation.</param>
    /// <param name="sourceProperty">The source property to be mapped.</param>
    /// <param name="targetProperty">The target property to receive the mapped value.</param>
    /// <param name="source">The source object containing the property value to be mapped.</param>
    /// <param name="target">The target object that will receive the mapped property value.</param>
    private static void HandleNonMatchingNonPrimitiveTypeProperties(MappingContext context, PropertyInfo sourceProperty, PropertyInfo targetProperty, object source, object target)
    {
        var sourceObject = sourceProperty.GetValue(source);
        var targetObject = targetProperty.GetValue(target);

        // When both are null nothing happens and no result is recorded.
        if (sourceObject is null && targetObject is not null)
        {
            SetTargetValueToNull(context, targetProperty, targetObject, target);
        }
        else if (sourceObject is not null && targetObject is null)
        {
            CreateAndMapNewTargetValue(context, targetProperty, sourceObject, target);
        }
        else if (sourceObject is not null && targetObject is not null)
        {
            // Recursing into an existing object keeps its identity; only its members change, and
            // rules are matched against the deeper path.
            MapInternal(context, sourceObject, targetObject);
        }
    }

    /// <summary>
    /// Sets the specified target property to null and records the action in the mapping context.
    /// </summary>
    /// <param name="context">The mapping context used to track rules and record the result of the operation.</param>
    /// <param name="targetProperty">The property information for the target property to be set to null.</param>
    /// <param name="oldValue">The previous value of the target property before it is set to null.</param>
    /// <param name="target">The target object whose property is being set to null.</param>
    private static void SetTargetValueToNull(MappingContext context, PropertyInfo targetProperty, object oldValue, object target)
    {
        foreach (var rule in GetValidRules(context))
        {
            context.Results.Add(new RuleTriggeredResult(rule, GetAncestors(context), MappingAction.Changed, oldValue, null));
        }
        targetProperty.SetValue(target, null);
    }

    /// <summary>
    /// Creates a new instance of the specified target property type, applies source values using the source value, and assigns it to the target object.
    /// </summary>
    /// <param name="context">The mapping context that controls rule execution and result tracking during creation and mapping of the target property.</param>
    /// <param name="targetProperty">The property information for the target property to be created and populated.</param>
    /// <param name="sourceValue">The source object whose values are mapped to the newly created target property instance.</param>
    /// <param name="target">The target object on which the new property value will be assigned.</param>
    /// <exception cref="NotSupportedException">Thrown if the target property type cannot be instantiated.</exception>
    private static void CreateAndMapNewTargetValue(MappingContext context, PropertyInfo targetProperty, object sourceValue, object target)
    {
        // Needs a public parameterless constructor; Activator throws for abstract types,
        // interfaces and types without one.
        var newTargetValue = Activator.CreateInstance(targetProperty.PropertyType) ??
                             throw new NotSupportedException($"Could not activate {targetProperty.PropertyType.Name}");

        foreach (var rule in GetValidRules(context))
        {
            context.Results.Add(new RuleTriggeredResult(rule, GetAncestors(context), MappingAction.Changed, null,
                newTargetValue));
        }
        targetProperty.SetValue(target, newTargetValue);

        // The creation itself is reported once above; changes to the fresh object's members are
        // not reported again, since rule checking is off during this copy.
        var previousCheckRules = context.CheckRules;
        context.CheckRules = false;
        MapInternal(context, sourceValue, newTargetValue);
        // Set back to its earlier value, so a nested creation leaves checking off while an outer
        // creation is still filling its object.
        context.CheckRules = previousCheckRules;
    }
    
    /// <summary>
    /// Determines whether the specified type represents a primitive type, enum, string, decimal, or a non-generic value type.
    /// </summary>
    /// <param name="type">The type to evaluate. Cannot be null.</param>
    /// <returns>true if the type is a primitive type, enum, string, decimal, or a non-generic value type; otherwise, false.</returns>
    public static bool IsPrimitiveOrValueType(Type type)
    {
        // Non-generic structs count as simple values and are copied whole; a generic value type
        // such as a nullable struct is not, so it takes the member-by-member path when types
        // differ.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
               (type.IsValueType && !type.IsGenericType);
    }

    /// <summary>
    /// Gets an array of ancestor objects from the current mapping context.
    /// </summary>
    /// <param name="context">The mapping context containing the mapping stack with ancestor information. Cannot be null.</param>
    /// <returns>An array of objects representing the ancestors, ordered from root to current. The array is empty if there are
    /// no ancestors in the context.</returns>
    private static object[] GetAncestors(MappingContext context)
    {
        // The stack enumerates top first, so it is reversed to list owners from the root object
        // down to the current one.
        return context.MappingStack.Reverse().Select(i => i.CurrentObject).ToArray();
    }

    /// <summary>
    /// Returns all mapping rules from the specified context whose property name paths match the current mapping
    /// path.
    /// </summary>
    /// <param name="context">The mapping context containing the set of mapping rules and the current mapping stack.</param>
    /// <returns>An enumerable collection of mapping rules that apply to the current property path in the mapping context.
    /// Returns an empty collection if rule checking is disabled or no matching rules are found.</returns>
    private static IEnumerable<MappingRule> GetValidRules(MappingContext context)
    {
        if (!context.CheckRules) return Enumerable.Empty<MappingRule>();
        // Also root first, so paths match MappingRule.PropertyNames, which are written from the
        // outermost property inward.
        var path = context.MappingStack.Reverse().Select(i => i.PropertyName);
        return context.Rules.Where(i => i.PropertyNames.SequenceEqual(path));
    }
    
    /// <summary>
    /// Maps the contents of an array property from the source object to the target object, handling both primitive and
    /// complex element types.
    /// </summary>
    /// <remarks>If the source array property is null, the target property is set to null. For primitive element types, the array is mapped by value. For
    /// complex element types, the method matches elements by their key properties and recursively maps their properties. Items in
    /// the target array that no longer exist in the source array are removed from the result. All property values are assigned using
    /// reflection.</remarks>
    /// <param name="context">The mapping context that tracks mapping operations and maintains state during recursive mapping.</param>
    /// <param name="sourceProperty">The property information for the array property on the source object.</param>
    /// <param name="targetProperty">The property information for the array property on the target object.</param>
    /// <param name="source">The source object whose array property is to be mapped.</param>
    /// <param name="target">The target object that will receive the mapped array property.</param>
    /// <exception cref="ArgumentException">Thrown if either the source or target property does not define an element type.</exception>
    /// <exception cref="InvalidOperationException">Thrown if the element type of the array is a complex type and neither the source nor target element type has a property
    /// decorated with the Key attribute.</exception>
    private static void MapArrayInternal(MappingContext context, PropertyInfo sourceProperty,
        PropertyInfo targetProperty, object source, object target)
    {
        // Get source Array
        var sourceArray = sourceProperty.GetValue(source) as Array;
        // If source array is null, set target array to null and return
        if (sourceArray is null)
        {
            // Reports a change to every rule matching this path, unless the target array is
            // already null.
            var currentTargetArray = targetProperty.GetValue(target);
            if (currentTargetArray is not null)
                SetTargetValueToNull(context, targetProperty, currentTargetArray, target);
            return;
        }

        // Get element type
        var elementType = targetProperty.PropertyType.GetElementType() ?? throw new ArgumentException($"Property {targetProperty.Name} has no type");
        // Create new array
        var newTargetArray = Array.CreateInstance(elementType, sourceArray.Length);

        // If element type is primitive or value type, process it
        if (IsPrimitiveOrValueType(elementType))
        {
            // Returns before the key checks, so arrays of simple elements need no Key attribute.
            MapPrimitiveArray(context, sourceProperty, targetProperty, source, target);
            return;
        }

        // Get key property for array element for target
        var targetKeyProperty = elementType
            .GetProperties()
            .FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null);

        // Get key property for array element for source
        var sourceElementType = sourceProperty.PropertyType.GetElementType() ?? throw new ArgumentException($"Property {sourceProperty.Name} has no type");
        // Source and target element types may differ, so each side needs its own Key-marked
        // property; the first one found is used.
        var sourceKeyProperty = sourceElementType
            .GetProperties()
            .FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null);

        // If key property is missing, throw exception
        if (targetKeyProperty is null)
            throw new InvalidOperationException(
                $"Element type {elementType.FullName} does not have a property with the Key attribute");
        if (sourceKeyProperty is null)
            throw new InvalidOperationException(
                $"Element type {sourceElementType.FullName} does not have a property with the Key attribute");

        // Get target array
        var targetArray = targetProperty.GetValue(target) as Array;
        // With no existing target array there is nothing to remove, and every source item is
        // reported as added.
        if (targetArray is not null)
        {
            // Remove elements from target array that are not in source array
            RemoveNonMatchingItemsFromTargetArray(context, sourceArray, targetArray, sourceKeyProperty, targetKeyProperty);
        }
        
        // Populate new target array with values
        PopulateNewTargetArray(context, sourceArray, targetArray, newTargetArray, sourceKeyProperty, targetKeyProperty, elementType);

        // Set target property to new array
        targetProperty.SetValue(target, newTargetArray);
    }

    /// <summary>
    /// Maps an array of primitive values from a source property to a target property using reflection, applying any
    /// mapping rules defined in the context.
    /// </summary>
    /// <remarks>Only primitive types and simple value types are supported for mapping. Complex or reference types are
    /// not handled by this method. When the arrays differ, matching mapping rules are recorded and the target property
    /// is set to the source array.</remarks>
    /// <param name="context">The mapping context containing rules and state information for the mapping operation.</param>
    /// <param name="sourceProperty">The reflection property information for the source array property to map from.</param>
    /// <param name="targetProperty">The reflection property information for the target array property to map to.</param>
    /// <param name="source">The source object containing the array property to be mapped.</param>
    /// <param name="target">The target object containing the array property to be updated with mapped values.</param>
    private static void MapPrimitiveArray(MappingContext context, PropertyInfo sourceProperty,
        PropertyInfo targetProperty, object source, object target)
    {
        // Get Value of current property
        var targetValue = (targetProperty.GetValue(target) as IEnumerable)?.Cast<object>() ?? Array.Empty<object>();
        var sourceValue = (sourceProperty.GetValue(source) as IEnumerable)?.Cast<object>() ?? Array.Empty<object>();
        // The element-wise check is what decides; HandleMatchingTypeProperties then records the
        // change and assigns the source array itself to the target.
        if (!sourceValue.SequenceEqual(targetValue))
        {
            HandleMatchingTypeProperties(context, sourceProperty, targetProperty, source, target);
        }
    }

    /// <summary>
    /// Removes elements from the target array that do not have a corresponding key in the source array.
    /// </summary>
    /// <remarks>This method updates the context with the result of each removal, allowing callers to track
    /// which items were removed. The comparison is based on the key property values; items with null keys in the target
    /// array are ignored.</remarks>
    /// <param name="context">The mapping context used to track rule matches and removal operations for the target array.</param>
    /// <param name="sourceArray">The source array containing elements whose keys are used to determine which items to retain in the target
    /// array.</param>
    /// <param name="targetArray">The target array from which elements without a matching key in the source array will be removed.</param>
    /// <param name="sourceKeyProperty">The property information for the key property in the source array elements, used to compare against target items.</param>
    /// <param name="targetKeyProperty">The property information for the key property in the target array elements, used to identify items for removal.</param>
    private static void RemoveNonMatchingItemsFromTargetArray(MappingContext context, Array sourceArray, Array targetArray, PropertyInfo sourceKeyProperty, PropertyInfo targetKeyProperty)
    {
        // Only reports removals; dropping the items happens because the new array is built only
        // from source items.
        foreach (var targetItem in targetArray)
        {
            var targetItemId = targetKeyProperty.GetValue(targetItem);
            // A target item without a key can never match a source item, so it is dropped from the
            // new array without being reported.
            if (targetItemId is null) continue;
            var sourceItemExists = sourceArray
                .Cast<object>()
                .Any(sourceObject =>
                {
                    var sourceId = sourceKeyProperty.GetValue(sourceObject);
                    // Keys are compared with the boxed Equals, so key types must match: an int key
                    // never equals a long key of the same number.
                    return sourceId is not null && sourceId.Equals(targetItemId);
                });

            if (sourceItemExists) continue;
            // Runs for each missing item, so with two matching rules one removed item gives two
            // results.
            foreach (var rule in GetValidRules(context))
                context.Results.Add(new RuleTriggeredResult(rule, GetAncestors(context),
                    MappingAction.RemovedFromList, targetItem, null));
        }
    }
    
    /// <summary>
    /// Populates a new target array with mapped values from a source array, matching elements by a specified key
    /// property and optionally reusing or creating target elements as needed.
    /// </summary>
    /// <param name="context">The mapping context containing information about the current mapping operation and rules to apply.</param>
    /// <param name="sourceArray">The source array containing elements to be mapped. Cannot be null.</param>
    /// <param name="targetArray">The target array from which existing elements may be reused for mapping. May be null if no existing elements are available.</param>
    /// <param name="newTargetArray">The array to populate with mapped elements. The length must match or exceed the source array.</param>
    /// <param name="sourceKeyProperty">The property information used to retrieve the unique key from source array elements.</param>
    /// <param name="targetKeyProperty">The property information used to match and identify target array elements by key.</param>
    /// <param name="targetElementType">The type of element to create in the target array if no matching element is found.</param>
    /// <exception cref="InvalidOperationException">Thrown if a source element is null or its key property value is null.</exception>
    /// <exception cref="NotSupportedException">Thrown if a new target element cannot be instantiated.</exception>
    private static void PopulateNewTargetArray(MappingContext context, Array sourceArray, Array? targetArray, Array newTargetArray, PropertyInfo sourceKeyProperty, PropertyInfo targetKeyProperty, Type targetElementType)
    {
        // Foreach element in newTargetArray
        for (var i = 0; i < sourceArray.Length; i++)
        {
            var sourceValue = sourceArray.GetValue(i);
            // Null elements and null keys stop the whole mapping; the target property is not
            // assigned by then, but earlier properties and matched items may already be changed.
            if (sourceValue is null) throw new InvalidOperationException("Source array contains a null element");

            // Get key of source array element
            var sourceItemId = sourceKeyProperty.GetValue(sourceValue);
            if (sourceItemId is null) throw new InvalidOperationException("Source item does not have an Id property");

            // Find item in targetValue Array
            var targetValue = targetArray?.Cast<object>().FirstOrDefault(tgtItem =>
            {
                var tgtId = targetKeyProperty.GetValue(tgtItem);
                return tgtId is not null && tgtId.Equals(sourceItemId);
            });

            // if it was not found, create new instance and add to targetValue
            if (targetValue is null)
            {
                targetValue = Activator.CreateInstance(targetElementType) ??
                              throw new NotSupportedException($"Could not activate {targetElementType.Name}");
                // Reported while the stack still names the array property, so AddedToList results
                // match rules on the array's path.
                AddNewItemToList(context, targetValue);

                var previousCheckRules = context.CheckRules;
                context.CheckRules = false;
                MapInternal(context, sourceValue, targetValue);
                context.CheckRules = previousCheckRules;
            }
            else
            {
                // item exists map all sub-properties
                MapInternal(context, sourceValue, targetValue);
            }

            // add item to new targetValue
            newTargetArray.SetValue(targetValue, i);
        }
    }
    
    /// <summary>
    /// Adds the specified item to the target list and records a rule triggered result for each valid mapping rule in the context.
    /// </summary>
    /// <param name="context">
    /// The mapping context containing the rules and results to update.
    /// </param>
    /// <param name="newItem">
    /// The item to add to the target list.
    /// </param>
    private static void AddNewItemToList(MappingContext context, object newItem)
    {
        foreach (var rule in GetValidRules(context))
        {
            context.Results.Add(new RuleTriggeredResult(rule, GetAncestors(context),
                MappingAction.AddedToList, null, newItem));
        }
    }
    
    /// <summary>
    /// Determines whether the specified type is a generic collection interface that is not supported.
    /// </summary>
    /// <remarks>This method identifies generic collection interfaces such as <see cref="ICollection{T}"/>, <see cref="IList{T}"/>, and <see cref="IEnumerable{T}"/> 
    /// as unsupported types. This can be useful in scenarios where only non-generic collections or specific implementations are 
    /// acceptable.</remarks>
    /// <param name="type">The type to check. This parameter must not be null.</param>
    /// <returns><see langword="true"/> if the type is a generic collection interface; otherwise, <see langword="false"/>.</returns>
    private static bool IsUnsupportedCollectionType(Type type)
    {
        // Checks the property's type and its interfaces, for example those of List<>, against the
        // open interfaces.
        return type.IsGenericType &&
               type.GetInterfaces().Append(type).Any(i => i.IsGenericType &&
                   (i.GetGenericTypeDefinition() == typeof(ICollection<>) ||
                    i.GetGenericTypeDefinition() == typeof(IList<>) ||
                    i.GetGenericTypeDefinition() == typeof(IEnumerable<>)));
    }

}
