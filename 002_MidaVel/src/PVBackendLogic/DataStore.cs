/*
 * Holds one object of the data model (the player or a resource) and reads and writes its values
 * by key. A key is a dotted path through public fields, properties and string-keyed dictionaries,
 * e.g. "iapPurchasses.noAdsBought" or "inventory.coins". Values written are converted to the type
 * of the field or dictionary they go into.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace PVBackendLogic
{
    public class DataStore
    {
        public object Data { get; private set; }

        public DataStore(object data)
        {
            Data = data;
        }

        /// <summary>
        /// The value at the key, or null when the path does not exist.
        /// </summary>
        public object GetData(string key)
        {
            object current = Data;
            // Each dotted part goes one level deeper, so "inventory.coins" reads member
            // "inventory" of Data and then "coins" of that result. A null at any level stops the
            // walk and returns null instead of throwing.
            foreach (var part in key.Split('.'))
            {
                if (current == null)
                    return null;
                current = GetMember(current, part);
            }
            return current;
        }

        public T GetData<T>(string key, T defaultValue)
        {
            object value = GetData(key);
            if (value == null)
                return defaultValue;
            // A value already of type T is returned as it is. Any other value is converted, e.g. a
            // stored long 5 read as int. If conversion fails for any reason, the caller gets
            // defaultValue, the same as for a missing path.
            if (value is T)
                return (T)value;
            try
            {
                return (T)ConvertTo(value, typeof(T));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public void SetData(string key, object value)
        {
            // For "inventory.coins", dot is 9, the parent is GetData("inventory") and the name is
            // "coins". For "vp", dot is -1, the parent is Data and the name is the whole key.
            // Intermediate objects are never created, so the parent must already exist.
            int dot = key.LastIndexOf('.');
            object parent = dot < 0 ? Data : GetData(key.Substring(0, dot));
            string name = key.Substring(dot + 1);
            if (parent == null)
                throw new ArgumentException("No data at " + key);

            if (parent is IDictionary dictionary)
            {
                // Dictionary<string,int> gives int directly. A class that derives from a generic
                // dictionary is not itself generic, so its base chain is searched for the value
                // type instead.
                Type[] args = parent.GetType().IsGenericType ? parent.GetType().GetGenericArguments() : null;
                Type valueType = args != null && args.Length == 2 ? args[1] : BaseDictionaryValueType(parent.GetType());
                // The indexer adds the key when it is missing, so writing to a new dictionary
                // entry succeeds where a missing field or property would throw.
                dictionary[name] = ConvertTo(value, valueType);
                return;
            }

            Type type = parent.GetType();
            // Fields are tried before properties, in the same order as GetMember, so a read and a
            // write of one key resolve to the same member.
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(parent, ConvertTo(value, field.FieldType));
                return;
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                property.SetValue(parent, ConvertTo(value, property.PropertyType), null);
                return;
            }
            throw new ArgumentException("No data at " + key);
        }

        public object GetAllData()
        {
            return Data;
        }

        private static object GetMember(object obj, string name)
        {
            if (obj is IDictionary dictionary)
                return dictionary.Contains(name) ? dictionary[name] : null;

            Type type = obj.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
                return field.GetValue(obj);
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // Indexers are skipped because they cannot be read without arguments.
            if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
                return property.GetValue(obj, null);
            return null;
        }

        /// <summary>
        /// The value type of a class derived from a generic dictionary, such as Inventory.
        /// </summary>
        private static Type BaseDictionaryValueType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericArguments().Length == 2)
                    return t.GetGenericArguments()[1];
            }
            // With no generic base found, the target type is object, and ConvertTo then stores the
            // value unconverted.
            return typeof(object);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return value is string s ? Enum.Parse(target, s) : Enum.ToObject(target, value);
            // InvariantCulture makes "1.5" parse the same on every device locale. A value outside
            // the target range throws OverflowException, which SetData passes on to its caller and
            // GetData<T> turns into the default.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
