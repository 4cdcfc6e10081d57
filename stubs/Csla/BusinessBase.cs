// Stand-in for CSLA .NET (Csla.BusinessBase<T>, ReadOnlyBase<T>, CommandBase, RunLocal and NotUndoable), written from its callers in this repository.
using System;
using Csla.Core;
using Csla.Data;

namespace Csla
{
    [Serializable]
    public abstract class BusinessBase<T> : Core.BusinessBase where T : BusinessBase<T>
    {
        /// <summary>Inserts a new object, updates an existing one (deletes a deleted one) and marks it old. Throws ValidationException when invalid.</summary>
        public virtual T Save()
        {
            SaveCore();
            return (T)this;
        }
    }

    [Serializable]
    public abstract class ReadOnlyBase<T> : IPortalTarget where T : ReadOnlyBase<T>
    {
        private bool _hasData;

        protected ReadOnlyBase() { }

        public bool HasData => _hasData;

        protected virtual object GetIdValue() => null;

        protected bool ReadData(SafeDataReader dr)
        {
            _hasData = dr.Read();
            return _hasData;
        }

        void IPortalTarget.SetHasData(bool value) => _hasData = value;
        void IPortalTarget.Fetched() { }
        void IPortalTarget.InvokeComplete(DataPortalEventArgs e) { }
    }

    [Serializable]
    public abstract class CommandBase
    {
        protected CommandBase() { }

        protected virtual void DataPortal_Execute() { throw new NotSupportedException("DataPortal_Execute"); }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RunLocalAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotUndoableAttribute : Attribute { }
}
