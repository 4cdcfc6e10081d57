using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace OtimizaCsla.HistoryLogging
{
    /// <summary>
    /// Compara os valores atuais das propriedades registradas com os guardados e diz quais mudaram;
    /// serve às duas bases de histórico.
    /// </summary>
    internal static class HistoryLogChanges
    {
        internal static Dictionary<string, string> Values(object target, IEnumerable<PropertyInfo> properties)
        {
            var values = new Dictionary<string, string>();
            foreach (PropertyInfo p in properties)
                values[p.Name] = Value(target, p);
            return values;
        }

        /// <summary>
        /// Cada propriedade cujo valor difere do guardado (na criação, de vazio; na exclusão, para vazio), como
        /// make(nome, nome de exibição, valor anterior, valor atual); current recebe os valores atuais.
        /// </summary>
        internal static List<I> Compare<I>(object target, IEnumerable<PropertyInfo> properties, Dictionary<string, string> original,
            OperationTypes operation, Func<string, string, string, string, I> make, out Dictionary<string, string> current)
        {
            var changed = new List<I>();
            current = new Dictionary<string, string>();
            foreach (PropertyInfo p in properties)
            {
                string value = Value(target, p), originalValue;
                current[p.Name] = value;
                if (original == null || !original.TryGetValue(p.Name, out originalValue))
                    originalValue = operation == OperationTypes.Create ? string.Empty : value;
                if (operation == OperationTypes.Delete)
                    value = string.Empty;
                if (originalValue != value)
                {
                    var dn = (DisplayNameAttribute)Attribute.GetCustomAttribute(p, typeof(DisplayNameAttribute), true);
                    changed.Add(make(p.Name, dn == null ? p.Name : dn.DisplayName, originalValue, value));
                }
            }
            return changed;
        }

        private static string Value(object target, PropertyInfo p)
        {
            try
            {
                return Convert.ToString(p.GetValue(target, null)) ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
