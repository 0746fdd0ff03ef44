/*
 * Looks up an attribute of type TAttribute on the enum member that matches the value's name, and
 * returns null when the member has none.
 */
using System.Reflection;

namespace Syrizo.Models
{
    public static class Extensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue)
            where TAttribute : Attribute
        {
            return enumValue.GetType()
                .GetMember(enumValue.ToString())
                .First()
                .GetCustomAttribute<TAttribute>();
        }
    }
}
