using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
namespace aldeTec.UnicodeNs
{
    public partial class Unicode {
        /// <summary>
        /// Static, so one table is shared by all instances and threads. Filled once from the
        /// const char members of the nested letter classes, named as they are declared.
        /// </summary>
        static Unicode()
        {
            _charNames = new Dictionary<char, string>();
            foreach (var nested in typeof(Unicode).GetNestedTypes())
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.IsLiteral && field.FieldType == typeof(char))
                        _charNames[(char)field.GetRawConstantValue()] = field.Name;
        }
    }
}
