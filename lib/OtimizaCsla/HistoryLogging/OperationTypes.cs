/*
 * Operation kinds for the change history and their conversions. GetKey gives the stored code,
 * GetValue gives the Portuguese label, and GetEnum parses a code back, with Information as the
 * fallback in each. HistoryLogPropertyInfo holds one changed property, and HistoryLogException
 * wraps a failure to record history.
 */
using System;

namespace OtimizaCsla.HistoryLogging
{
    public enum OperationTypes
    {
        Create,
        Update,
        Delete,
        Information,
        /// <summary>
        /// Insert has the same value as Create, so GetKey and GetValue treat it as Create.
        /// </summary>
        Insert = Create
    }

    /// <summary>
    /// Código gravado na coluna Operacao do histórico (GetKey) e texto de exibição (GetValue).
    /// </summary>
    public static class OperationTypeListValue
    {
        public static string GetKey(OperationTypes operation)
        {
            switch (operation)
            {
                case OperationTypes.Create: return "Create";
                case OperationTypes.Update: return "Update";
                case OperationTypes.Delete: return "Delete";
                default: return "Information";
            }
        }

        public static string GetValue(OperationTypes operation)
        {
            switch (operation)
            {
                case OperationTypes.Create: return "Inclusão";
                case OperationTypes.Update: return "Alteração";
                case OperationTypes.Delete: return "Exclusão";
                default: return "Informação";
            }
        }

        public static OperationTypes GetEnum(string key)
        {
            OperationTypes operation;
            // Matching ignores case and surrounding spaces, so " delete " gives Delete. Numeric
            // text also parses, so "1" gives Update.
            if (!string.IsNullOrEmpty(key) && Enum.TryParse(key.Trim(), true, out operation))
                return operation;
            return OperationTypes.Information;
        }
    }

    public interface IHistoryLogging { }

    [Serializable]
    public class HistoryLogPropertyInfo
    {
        internal HistoryLogPropertyInfo(string propertyName, string displayName, string originalValueString, string valueString)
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

    [Serializable]
    public class HistoryLogException : Exception
    {
        /// <summary>
        /// With a null inner exception, the message ends right after the fixed prefix.
        /// </summary>
        public HistoryLogException(Exception inner)
            : base("Falha ao gravar o histórico de alterações: " + (inner == null ? string.Empty : inner.Message), inner) { }
    }
}
