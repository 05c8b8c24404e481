using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Reads property names out of lambda expressions such as () => IsChecked, so change
    /// notifications are written without string literals.
    /// </summary>
    public static class ReflectionUtilities
    {
        /// <summary>
        /// The name of the last property in the expression: () => Parent.IsChecked gives
        /// "IsChecked".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return GetMember(property).Member.Name;
        }

        /// <summary>
        /// The dotted path of properties below the object the expression starts from:
        /// () => IsChecked gives "IsChecked" and () => Parent.IsChecked gives "Parent.IsChecked".
        /// </summary>
        public static string GetQualifiedPropertyName<T>(Expression<Func<T>> property)
        {
            var names = new List<string>();
            for (var member = GetMember(property); member != null; member = Unwrap(member.Expression) as MemberExpression)
            {
                names.Insert(0, member.Member.Name);
            }

            return string.Join(".", names);
        }

        private static MemberExpression GetMember<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            var member = Unwrap(property.Body) as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property", "property");
            }

            return member;
        }

        private static Expression Unwrap(Expression expression)
        {
            // A value-type property read as object arrives wrapped in a Convert node.
            var unary = expression as UnaryExpression;
            return unary != null && unary.NodeType == ExpressionType.Convert ? unary.Operand : expression;
        }
    }
}
