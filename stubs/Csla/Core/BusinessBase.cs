// Stand-in for CSLA .NET (Csla.Core.BusinessBase, IReportTotalRowCount), written from its callers in this repository.
using System;
using System.ComponentModel;
using Csla.Data;
using Csla.Validation;

namespace Csla.Core
{
    internal interface IPortalTarget
    {
        void SetHasData(bool value);
        void Fetched();
        void InvokeComplete(DataPortalEventArgs e);
    }

    /// <summary>Editable business object: new/dirty/deleted state, validation rules and change notification.</summary>
    [Serializable]
    public abstract class BusinessBase : INotifyPropertyChanged, IPortalTarget
    {
        private bool _isNew = true;
        private bool _isDirty = true;
        private bool _isDeleted;
        private bool _hasData;
        [NonSerialized]
        private ValidationRules _validationRules;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected BusinessBase() { }

        public bool IsNew => _isNew;
        public bool IsDirty => _isDirty;
        public bool IsDeleted => _isDeleted;
        public bool IsValid => ValidationRules.BrokenRules.Count == 0;
        public bool IsSavable => IsValid && IsDirty;
        public bool HasData => _hasData;
        public BrokenRulesCollection BrokenRulesCollection => ValidationRules.BrokenRules;

        /// <summary>Rules of this instance; AddBusinessRules and AddInstanceBusinessRules run on first use.</summary>
        protected ValidationRules ValidationRules
        {
            get
            {
                if (_validationRules == null)
                {
                    _validationRules = new ValidationRules(this);
                    AddBusinessRules();
                    AddInstanceBusinessRules();
                }
                return _validationRules;
            }
        }

        protected virtual object GetIdValue() => null;
        protected virtual void AddBusinessRules() { }
        protected virtual void AddInstanceBusinessRules() { }

        protected void MarkOld() { _isNew = false; _isDirty = false; }
        protected void MarkNew() { _isNew = true; _isDirty = true; _isDeleted = false; }

        /// <summary>Marks the object for deletion by the next Save.</summary>
        public void Delete() { _isDeleted = true; _isDirty = true; }

        /// <summary>No undo levels are ever opened, so there is nothing to commit.</summary>
        public void ApplyEdit() { }

        protected void PropertyHasChanged(string propertyName)
        {
            _isDirty = true;
            foreach (string name in ValidationRules.CheckRules(propertyName))
                OnPropertyChanged(name);
        }

        /// <summary>Fields were written directly: marks dirty, re-checks every rule and notifies a change of all properties.</summary>
        protected void AttributesHaveChanged()
        {
            _isDirty = true;
            ValidationRules.CheckRules();
            OnPropertyChanged(string.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Moves the reader to the next row; HasData tells whether there was one.</summary>
        protected bool ReadData(SafeDataReader dr)
        {
            _hasData = dr.Read();
            return _hasData;
        }

        protected virtual void DataPortal_Create() { ValidationRules.CheckRules(); }
        protected virtual void DataPortal_Insert() { throw new NotSupportedException("DataPortal_Insert"); }
        protected virtual void DataPortal_Update() { throw new NotSupportedException("DataPortal_Update"); }
        protected virtual void DataPortal_DeleteSelf() { throw new NotSupportedException("DataPortal_DeleteSelf"); }
        protected virtual void DataPortal_Delete(object criteria) { throw new NotSupportedException("DataPortal_Delete"); }

        /// <summary>Called after every data portal operation and save on this object.</summary>
        protected virtual void DataPortal_OnDataPortalInvokeComplete(DataPortalEventArgs e) { }

        internal void SaveCore()
        {
            if (_isDeleted)
            {
                DataPortal_DeleteSelf();
                MarkNew();
            }
            else
            {
                if (!IsValid)
                    throw new ValidationException("O objeto não é válido para ser salvo." + Environment.NewLine + BrokenRulesCollection);
                if (_isNew)
                    DataPortal_Insert();
                else
                    DataPortal_Update();
                MarkOld();
            }
            DataPortal_OnDataPortalInvokeComplete(new DataPortalEventArgs(DataPortalOperations.Update));
        }

        void IPortalTarget.SetHasData(bool value) => _hasData = value;
        void IPortalTarget.Fetched() => MarkOld();
        void IPortalTarget.InvokeComplete(DataPortalEventArgs e) => DataPortal_OnDataPortalInvokeComplete(e);
    }

    /// <summary>A list that knows the total number of rows of the query it shows a page of.</summary>
    public interface IReportTotalRowCount
    {
        int TotalRowCount { get; }
    }
}
