using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Storage.DocumentDb
{
    /// <summary>The member an expression such as <c>x =&gt; x.Id</c> reads: its name, and setting it on a document.</summary>
    internal static class MemberAccess
    {
        public static MemberInfo Find(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return (body as MemberExpression)?.Member;
        }

        /// <summary>Sets a property, or the field behind a property that has no setter.</summary>
        public static void Set(object target, MemberInfo member, string value)
        {
            var type = target.GetType();
            var property = member as PropertyInfo;
            var field = property?.CanWrite == true ? null : member as FieldInfo
                ?? type.GetField(char.ToLowerInvariant(member.Name[0]) + member.Name.Substring(1), BindingFlags.Instance | BindingFlags.NonPublic)
                ?? type.GetField("_" + member.Name, BindingFlags.Instance | BindingFlags.NonPublic);
            var memberType = field?.FieldType ?? property.PropertyType;
            var converted = Convert.ChangeType(value, Nullable.GetUnderlyingType(memberType) ?? memberType, System.Globalization.CultureInfo.InvariantCulture);

            if (field != null)
            {
                field.SetValue(target, converted);
            }
            else
            {
                property.SetValue(target, converted);
            }
        }
    }
}
