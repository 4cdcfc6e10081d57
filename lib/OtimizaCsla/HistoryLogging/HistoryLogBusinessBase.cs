/*
 * Base for business objects that report field-level change history. After a data-portal fetch or
 * create, StoreFields snapshots the string form of each tracked property. Save picks the operation
 * before base.Save runs, then Registrar compares the current values with the snapshot, hands the
 * differences to OnSaveHistory and keeps the current values as the next baseline.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Csla;
using CoreLibrary;
using OtimizaCsla.Core;

namespace OtimizaCsla.HistoryLogging
{
    /// <summary>
    /// Guarda os valores das propriedades públicas (menos as marcadas com [NotNotifyPropertyChange]) e, a cada
    /// gravação, entrega a OnSaveHistory as que mudaram.
    /// </summary>
    [Serializable]
    public abstract class HistoryLogBusinessBase<T> : BusinessBase<T>, INoticeable, IHistoryLogging where T : HistoryLogBusinessBase<T>
    {
        /// <summary>
        /// Maps property names to their string values. It stays null until StoreFields or Registrar
        /// runs, and Compare then treats every property as having no original.
        /// </summary>
        private Dictionary<string, string> _campos;

        [NotNotifyPropertyChange]
        public virtual Guid HistoryLogId
        {
            // Returns Guid.Empty when the identifier is not a Guid, for example an int key.
            get { object id = GetIdValue(); return id is Guid ? (Guid)id : Guid.Empty; }
        }

        [NotNotifyPropertyChange]
        public virtual string HistoryLogObjectName
        {
            get { return GetType().Name; }
        }

        protected abstract void OnSaveHistory(HistoryLogPropertyInfo[] historyLogProperties, OperationTypes operationType);

        public override T Save()
        {
            // Create passes no originals, so every non-empty value counts as a change from empty.
            OperationTypes operacao = IsDeleted ? OperationTypes.Delete : IsNew ? OperationTypes.Create : OperationTypes.Update;
            Dictionary<string, string> originais = operacao == OperationTypes.Create ? null : _campos;
            T salvo = base.Save();
            // This runs only if base.Save did not throw. On failure nothing is logged and the
            // snapshot is kept.
            Registrar(originais, operacao);
            return salvo;
        }

        /// <summary>Toma os valores atuais como base para as próximas alterações.</summary>
        public void StoreFields()
        {
            _campos = HistoryLogChanges.Values(this, Propriedades());
        }

        /// <summary>Registra a exclusão feita fora do Save.</summary>
        public void NotifyDeleted()
        {
            Registrar(_campos, OperationTypes.Delete);
        }

        protected override void DataPortal_OnDataPortalInvokeComplete(DataPortalEventArgs e)
        {
            base.DataPortal_OnDataPortalInvokeComplete(e);
            // Only fetch and create reset the baseline here; after a save, Registrar resets it.
            if (e.Operation == DataPortalOperations.Fetch || e.Operation == DataPortalOperations.Create)
                StoreFields();
        }

        private void Registrar(Dictionary<string, string> originais, OperationTypes operacao)
        {
            var alteradas = HistoryLogChanges.Compare(this, Propriedades(), originais, operacao,
                (nome, exibicao, anterior, atual) => new HistoryLogPropertyInfo(nome, exibicao, anterior, atual), out _campos);
            OnSaveHistory(alteradas.ToArray(), operacao);
        }

        private IEnumerable<PropertyInfo> Propriedades()
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Keeps only readable, non-indexed properties declared in derived classes that
                // lack NotNotifyPropertyChange, so HistoryLogId and BusinessBase members are
                // excluded.
                if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null
                    || !typeof(HistoryLogBusinessBase<T>).IsAssignableFrom(p.DeclaringType) || p.DeclaringType == typeof(HistoryLogBusinessBase<T>)
                    || Attribute.IsDefined(p, typeof(NotNotifyPropertyChangeAttribute), true))
                    continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // A nullable int is tracked as int, while collections and child objects are
                // ignored.
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Guid) || t == typeof(DateTime) || t == typeof(decimal) || t == typeof(SmartDate))
                    yield return p;
            }
        }
    }
}
