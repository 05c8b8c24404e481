/*
 * Turns a property lambda such as x => x.Settings into a PropertyInfo once, then reads and writes
 * that property on any owner object through reflection. A lambda that is not a plain property
 * access fails the casts in the constructor.
 */
namespace Obrotro.StoreFrontConfiguration.Manager
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class ConfigObjectProperty<TOwnerObject, TProperty> where TProperty : IConfigObject
    {
        private readonly PropertyInfo propertyInfo;

        public ConfigObjectProperty(Expression<Func<TOwnerObject, TProperty>> propExpression)
        {
            var memberExpression = (MemberExpression)propExpression.Body;

            this.propertyInfo = (PropertyInfo)memberExpression.Member;
        }

        public TProperty Get(TOwnerObject ownerObject)
        {
            return (TProperty)this.propertyInfo.GetValue(ownerObject, null);
        }

        public void Set(TOwnerObject ownerObject, TProperty value)
        {
            this.propertyInfo.SetValue(ownerObject, value, null);
        }
    }
}
