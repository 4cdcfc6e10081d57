using System;
using CoreLibrary.Business.Core;
using CoreLibrary.DataAccess;

namespace CoreLibrary.Business
{
    /// <summary>
    /// Critérios de pesquisa, com as regras [StringMaxLength] de suas propriedades.
    /// </summary>
    [Serializable]
    public abstract class CytatorSearchBase<T> : Csla.Core.BusinessBase where T : CytatorSearchBase<T>
    {
        protected override void AddBusinessRules()
        {
            CytatorRules.AddStringMaxLengthRules(ValidationRules, GetType());
        }

        protected void SetValue<V>(V value, ref V field, string propertyName)
        {
            if (CytatorValues.Change(value, ref field))
                PropertyHasChanged(propertyName);
        }

        protected void SetValue(string value, ref string field, bool trim, string propertyName)
        {
            if (CytatorValues.Change(value, ref field, trim))
                PropertyHasChanged(propertyName);
        }

        /// <summary>
        /// Nova pesquisa, com os valores iniciais de seus campos.
        /// </summary>
        public static T New()
        {
            T obj = CytatorData.Create<T>();
            obj.ValidationRules.CheckRules();
            return obj;
        }
    }
}
