// Stand-in for CSLA .NET (Csla.DataPortal, run locally, and its event arguments), written from its callers in this repository.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Csla.Core;

namespace Csla
{
    public enum DataPortalOperations { Create, Fetch, Update, Delete }

    public class DataPortalEventArgs : EventArgs
    {
        internal DataPortalEventArgs(DataPortalOperations operation) { Operation = operation; }

        public DataPortalOperations Operation { get; }
    }

    /// <summary>Creates the object and calls its DataPortal_XYZ method in this process; criteria are handed over as they are.</summary>
    public static class DataPortal
    {
        public static T Create<T>() => Create<T>(null);

        public static T Create<T>(object criteria)
        {
            T obj = New<T>();
            Call(obj, "DataPortal_Create", criteria);
            Complete(obj, DataPortalOperations.Create);
            return obj;
        }

        public static T Fetch<T>(object criteria)
        {
            T obj = New<T>();
            IPortalTarget target = obj as IPortalTarget;
            target?.SetHasData(true);
            Call(obj, "DataPortal_Fetch", criteria);
            target?.Fetched();
            Complete(obj, DataPortalOperations.Fetch);
            return obj;
        }

        /// <summary>Deletes through the DataPortal_Delete of the class that declares the criteria type.</summary>
        public static void Delete(object criteria)
        {
            object obj = Activator.CreateInstance(criteria.GetType().DeclaringType, true);
            Call(obj, "DataPortal_Delete", criteria);
            Complete(obj, DataPortalOperations.Delete);
        }

        public static T Execute<T>(T command) where T : CommandBase
        {
            Call(command, "DataPortal_Execute", null);
            return command;
        }

        private static T New<T>() => (T)Activator.CreateInstance(typeof(T), true);

        private static void Complete(object obj, DataPortalOperations operation)
        {
            (obj as IPortalTarget)?.InvokeComplete(new DataPortalEventArgs(operation));
        }

        private static void Call(object obj, string name, object criteria)
        {
            MethodInfo method = Find(obj.GetType(), name, criteria?.GetType());
            if (method == null)
                throw new NotSupportedException(string.Format("{0}.{1}({2}) not found.", obj.GetType().Name, name, criteria?.GetType().Name));
            try
            {
                method.Invoke(obj, criteria == null ? null : new[] { criteria });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // This rethrows the method's own exception as it is, unlike CSLA, which wraps it
                // in a DataPortalException.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>Without criteria the method without parameters; else the one whose parameter is the criteria type, (object) last.</summary>
        private static MethodInfo Find(Type type, string name, Type criteriaType)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (criteriaType == null)
                    {
                        if (ps.Length == 0) return m;
                        continue;
                    }
                    if (ps.Length != 1) continue;
                    if (ps[0].ParameterType == criteriaType) return m;
                    if (ps[0].ParameterType == typeof(object)) fallback = fallback ?? m;
                }
            }
            return fallback;
        }
    }
}
