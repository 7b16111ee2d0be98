using System;
using System.ComponentModel;
using System.Reflection;

namespace MudTool
{
    public static class OtherTool
    {
        /// <summary>
        /// The [Description] text of an enum member; the member's name when it has none, and the
        /// number when the value is no declared member.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            DescriptionAttribute description = field.GetCustomAttribute<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }
    }
}
