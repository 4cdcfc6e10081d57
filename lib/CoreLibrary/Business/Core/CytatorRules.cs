/*
 * Validation and assignment helpers shared by the Cytator business and search bases: one turns
 * [StringMaxLength] attributes into Csla rules, and the other applies a new value to a backing
 * field only when it differs, so that SetValue raises PropertyHasChanged just on real changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CoreLibrary.Connector;
using CoreLibrary.DataAccess;
using Csla;
using Csla.Validation;

namespace CoreLibrary.Business.Core
{
    internal static class CytatorRules
    {
        /// <summary>
        /// Uma regra StringMaxLength por propriedade marcada com [StringMaxLength].
        /// </summary>
        internal static void AddStringMaxLengthRules(ValidationRules rules, Type type)
        {
            foreach (PropertyInfo p in CytatorData.GetProperties(type))
            {
                // The lookup includes inherited attributes; ErrorMessage may be null and is passed
                // on as it is.
                StringMaxLengthAttribute a = (StringMaxLengthAttribute)Attribute.GetCustomAttribute(p, typeof(StringMaxLengthAttribute), true);
                if (a != null)
                    rules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs(p.Name, a.MaxLength, a.ErrorMessage));
            }
        }
    }

    /// <summary>
    /// Atribuição dos SetValue: só altera o campo (e retorna true) quando o valor muda.
    /// </summary>
    internal static class CytatorValues
    {
        /// <summary>
        /// Compares with the default equality of V, so two nulls count as equal and leave the field
        /// untouched.
        /// </summary>
        internal static bool Change<V>(V value, ref V field)
        {
            if (EqualityComparer<V>.Default.Equals(field, value))
                return false;
            field = value;
            return true;
        }

        /// <summary>
        /// Null becomes an empty string before trimming, so assigning null or "  " to a field
        /// already holding "" reports no change when trim is on.
        /// </summary>
        internal static bool Change(string value, ref string field, bool trim)
        {
            value = value ?? string.Empty;
            return Change(trim ? value.Trim() : value, ref field);
        }

        /// <summary>
        /// Compares only the Date of the SmartDate against the new DateTime.
        /// </summary>
        internal static bool Change(DateTime value, ref SmartDate field)
        {
            if (field.Date == value)
                return false;
            field.Date = value;
            return true;
        }

        internal static bool Change(string value, ref SmartDate field)
        {
            // Null is compared as empty text, so assigning null to an empty date reports no
            // change.
            if (field.Text == (value ?? string.Empty))
                return false;
            field.Text = value;
            return true;
        }
    }
}
