using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.Console.CommonControls.ListControls
{
     /// <summary>
    /// This examines a list of SortDefinitions and constructs a single comparer from all of them.
    /// </summary>
    public static class ComparerGenerator
    {
        /// <summary>
        /// This examines a list of SortDefinitions and constructs a single comparer from all of them.
        /// </summary>
        public static IComparer Generate(IList<SortDefinition> sortDefinitions, ListSortDirection direction, Type sortOnType, string propertyName)
        {
            // One compare func per definition, kept in list order, so the first definition is the
            // primary sort key and later ones only break ties.
            List<Func<object, object, int>> sortFuncs = sortDefinitions.Select(sortDefinition => Generate(sortDefinition, sortOnType)).ToList();

            // Later funcs run only while earlier ones tie. If every func returns 0, or there are
            // no definitions, FirstOrDefault yields 0 and the items count as equal.
            Func<object, object, int> finalFunc = (x, y) => sortFuncs
                                                                .Select(sortFunc => sortFunc(x, y))
                                                                .FirstOrDefault(result => result != 0);

            return new ComparerFuncWrapper(finalFunc, direction, propertyName);
        }

        /// <summary>
        /// This takes a single sortDefinition and uses it to return a func which uses the relevant comparer to compare two of the relevant items.
        /// </summary>
        static Func<object, object, int> Generate(SortDefinition sortDefinition, Type sortOnType)
        {
            var property = sortOnType.GetProperty(sortDefinition.FieldName);
            var p_IComparerOfPropertyType = typeof(IComparer<>).MakeGenericType(property.PropertyType);

            // The comparer must implement IComparer<T> for the exact property type. For example,
            // an int property needs IComparer<int>, so a comparer for a base type or object is
            // rejected.
            if (!sortDefinition.Comparer.GetType().GetInterfaces().Contains(p_IComparerOfPropertyType))
            { 
                throw new ArgumentException("sortDefinitions compairer does not contain iComparerOfPropertyType");
            }

            var objX = Expression.Parameter(typeof(object), "x");
            var objY = Expression.Parameter(typeof(object), "y");

            var propertyX = Expression.Property(Expression.Convert(objX, sortOnType), property);
            var propertyY = Expression.Property(Expression.Convert(objY, sortOnType), property);

            var comparer = Expression.Constant(sortDefinition.Comparer);

            // IComparer<T> declares only Compare, so Single finds exactly that method.
            var compare = p_IComparerOfPropertyType.GetMethods().Single();
            Expression lambdaBody = Expression.Call(comparer, compare, propertyX, propertyY);

            // Each definition carries its own direction, applied here by negating the result. The
            // overall direction passed to the wrapper only affects group header comparisons.
            var lambdaExpression = Expression.Lambda<Func<object, object, int>>(sortDefinition.Direction == ListSortDirection.Descending ? Expression.Negate(lambdaBody) : lambdaBody, objX, objY);
            return lambdaExpression.Compile();
        }

        /// <summary>
        /// This just wraps an inner comparer func so that it can be used via the IComparer interface.
        /// </summary>
        class ComparerFuncWrapper : IComparer
        {
            readonly Func<object, object, int> _func;
            readonly ListSortDirection _direction;
            readonly string _propertyName;

            public ComparerFuncWrapper(Func<object, object, int> func, ListSortDirection direction, string propertyName)
            {
                _func = func;
                _direction = direction;
                _propertyName = propertyName;
            }

            /// <summary>
            /// Calls the wrapped _func. The check for reverse order is moved here.
            /// </summary>
            public int Compare(object x, object y)
            {
                var xAsHeader = x as IGroupHeader;
                var yAsHeader = y as IGroupHeader;

                // check for group headers equality
                if (null != xAsHeader && null != yAsHeader)
                {
                    // Two headers are ordered by their own CompareTo, flipped when the overall
                    // direction is descending.
                    var result = xAsHeader.CompareTo(yAsHeader);
                    if (_direction == ListSortDirection.Descending)
                    {
                        return (-result);
                    }
                    return result;
                }

                // neither is a group header
                if (xAsHeader == null && yAsHeader == null)
                {
                    return _func(x, y);
                }
                
                // See if ICanBeGrouped implementing objects and IGroupHeaders
                // are of same group
                if (null != xAsHeader)
                {
                    // A row compared with a header must implement ICanBeGrouped so its own header
                    // for _propertyName can be looked up.
                    var yGroupable = y as ICanBeGrouped;
                    var result = xAsHeader.CompareTo(yGroupable.GetGroupHeader(_propertyName));
                    // An object always falls in the next group
                    if (result == 0)
                    {
                        // This returns before the direction flip, so a header stays above its own
                        // rows in both directions.
                        return -1;
                    }

                    // The modified value is used for sorting
                    if (_direction == ListSortDirection.Descending)
                    {
                        return (-result);
                    }
                    return result;
                }

                // Reached only when y is a header and x is not.
                var xGroupable = x as ICanBeGrouped;
                {
                    var result = xGroupable.GetGroupHeader(_propertyName).CompareTo(yAsHeader);
                    // An object always falls in the next group
                    if (result == 0)
                    {
                        // The mirror of the case above: the row sorts after its own header.
                        return 1;
                    }

                    // The modified value is used for sorting
                    if (_direction == ListSortDirection.Descending)
                    {
                        return (-result);
                    }
                    return result;
                }
            }
        }
    }
}
