/*
 * Extends CytatorBusinessBase so each Save that had changes passes the list of changed properties
 * to OnSaveHistory. A snapshot of property values as strings is taken when the object is fetched
 * and replaced after every history save, and HistoryLogChanges compares it with the current
 * values. Properties marked [NotNotifyPropertyChange] are left out of both the snapshot and the
 * comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreLibrary.Business;
using CoreLibrary.Connector;
using CoreLibrary.DataAccess;
using Csla;
using OtimizaCsla.HistoryLogging;

namespace CoreLibrary.BusinessHistory
{
    /// <summary>
    /// CytatorBusinessBase que, a cada gravação, entrega a OnSaveHistory as propriedades alteradas
    /// (menos as marcadas com [NotNotifyPropertyChange]).
    /// </summary>
    [Serializable]
    public abstract class CytatorHistoryLogBusinessBase<T> : CytatorBusinessBase<T> where T : CytatorHistoryLogBusinessBase<T>
    {
        /// <summary>
        /// String values of the tracked properties, keyed by name; null until a fetch or a history
        /// save fills it.
        /// </summary>
        private Dictionary<string, string> _fields;

        [Ignore, NotNotifyPropertyChange]
        public virtual Guid HistoryLogId
        {
            // Guid.Empty when the object's id is not a Guid.
            get { object id = GetIdValue(); return id is Guid ? (Guid)id : Guid.Empty; }
        }

        [Ignore, NotNotifyPropertyChange]
        public virtual string HistoryLogObjectName
        {
            get { return GetType().Name; }
        }

        protected abstract void OnSaveHistory(HistoryLogPropertyValueInfo[] historyLogProperties, OperationTypes operationType);

        public override int Save()
        {
            // Read before base.Save so they describe the object as it was when Save was called.
            OperationTypes operation = IsDeleted ? OperationTypes.Delete : IsNew ? OperationTypes.Create : OperationTypes.Update;
            bool dirty = IsDirty;
            int rows = base.Save();
            if (dirty)
                SaveHistory(operation == OperationTypes.Create ? null : _fields, operation);
            return rows;
        }

        internal override void OnFetched()
        {
            base.OnFetched();
            // Snapshot taken after marking old, giving the baseline for the next Save.
            _fields = Values();
        }

        private void SaveHistory(Dictionary<string, string> original, OperationTypes operation)
        {
            // The out argument replaces the snapshot, so the next Save compares against the values
            // just saved.
            var changed = HistoryLogChanges.Compare(this, Properties(), original, operation,
                (name, displayName, originalValue, value) => new HistoryLogPropertyValueInfo(name, displayName, originalValue, value), out _fields);
            OnSaveHistory(changed.ToArray(), operation);
        }

        private IEnumerable<PropertyInfo> Properties()
        {
            // Only properties with a public getter and without [NotNotifyPropertyChange] are
            // tracked.
            return CytatorData.GetProperties(GetType()).Where(p => p.GetGetMethod() != null && !CytatorData.Has<NotNotifyPropertyChangeAttribute>(p));
        }

        private Dictionary<string, string> Values()
        {
            return HistoryLogChanges.Values(this, Properties());
        }
    }
}
