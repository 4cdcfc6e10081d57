/*
 * Holds one changed property's name, display name, and previous and new values as strings, created
 * only inside this library when history is saved.
 */
using System;

namespace CoreLibrary.BusinessHistory
{
    /// <summary>
    /// Valor anterior e atual de uma propriedade alterada.
    /// </summary>
    [Serializable]
    public class HistoryLogPropertyValueInfo
    {
        internal HistoryLogPropertyValueInfo(string propertyName, string displayName, string originalValueString, string valueString)
        {
            PropertyName = propertyName;
            DisplayName = displayName;
            OriginalValueString = originalValueString;
            ValueString = valueString;
        }

        public string PropertyName { get; private set; }
        public string DisplayName { get; private set; }
        public string OriginalValueString { get; private set; }
        public string ValueString { get; private set; }
    }
}
