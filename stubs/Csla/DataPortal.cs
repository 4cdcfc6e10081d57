// Stand-in for CSLA .NET (Csla.DataPortal, run locally), written from its callers in this repository.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Csla.Core;

namespace Csla
{
    public enum DataPortalOperations { Create, Fetch, Update, Delete, Execute }

    public class DataPortalEventArgs : EventArgs
    {
        internal DataPortalEventArgs(DataPortalOperations operation) { Operation = operation; }

        public DataPortalOperations Operation { get; }
    }

    /// <summary>Creates the object and calls its DataPortal_XYZ method in this process; criteria are handed over as they are.</summary>
    public static class DataPortal
    {
        public static T Create<T>()
        {
            T obj = New<T>();
            if (obj is Core.BusinessBase bb)
                bb.CreateCore();
            else
                Call(obj, "DataPortal_Create", null);
            Complete(obj, DataPortalOperations.Create);
            return obj;
        }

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
            Type type = criteria.GetType().DeclaringType
                ?? throw new ArgumentException("Criteria must be nested in its business class.", nameof(criteria));
            object obj = Activator.CreateInstance(type, true);
            Call(obj, "DataPortal_Delete", criteria);
            Complete(obj, DataPortalOperations.Delete);
        }

        public static T Execute<T>(T command) where T : CommandBase
        {
            command.ExecuteCore();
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
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>The method whose parameter is the criteria type; else one that accepts it, (object) last.</summary>
        private static MethodInfo Find(Type type, string name, Type criteriaType)
        {
            MethodInfo fits = null, fallback = null;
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
                    Type p = ps[0].ParameterType;
                    if (p == criteriaType) return m;
                    if (p == typeof(object)) fallback = fallback ?? m;
                    else if (p.IsAssignableFrom(criteriaType)) fits = fits ?? m;
                }
            }
            return fits ?? fallback;
        }
    }
}
