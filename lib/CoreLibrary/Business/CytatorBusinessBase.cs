/*
 * Maps a Csla business object onto database objects named by class attributes: New builds and
 * validates an instance, Get and TrySelect read it from the [Procedures] Get procedure or the
 * [View], and Save routes through Csla to the Insert, Update or DeleteSelf overrides, which each
 * call one procedure with one parameter per selected property. Every read ends in OnFetched, which
 * marks the object old. Save returns the rows affected, which Execute stores in a field during the
 * data portal call and Save reads back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using CoreLibrary.Business.Core;
using CoreLibrary.Connector;
using CoreLibrary.DataAccess;
using CoreLibrary.Resources;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace CoreLibrary.Business
{
    /// <summary>
    /// Objeto de negócio lido da [View] e gravado pelas [Procedures], a partir de suas propriedades públicas.
    /// </summary>
    [Serializable]
    public abstract class CytatorBusinessBase<T> : BusinessBase<T> where T : CytatorBusinessBase<T>
    {
        /// <summary>
        /// Zeroed by Save, set by Execute during base.Save, then returned by Save.
        /// </summary>
        [NonSerialized]
        private int _rowsAffected;

        /// <summary>
        /// Every read and write opens its connection through the connector returned here.
        /// </summary>
        public abstract CytatorSqlConnector GetConnector();

        /// <summary>
        /// Chamado com o erro do banco de dados de uma procedure; por padrão relança o erro.
        /// </summary>
        protected virtual void CheckDataBaseRules(CheckDatabaseRulesEventArgs e)
        {
            // Rethrowing makes the SqlException leave Save; an override that returns normally
            // makes Execute report 0 rows affected.
            throw e.Exception;
        }

        protected override void AddBusinessRules()
        {
            // Adds one length rule for each property marked [StringMaxLength].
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

        protected void SetValue(DateTime value, ref SmartDate field, string propertyName)
        {
            if (CytatorValues.Change(value, ref field))
                PropertyHasChanged(propertyName);
        }

        protected void SetValue(string value, ref SmartDate field, string propertyName)
        {
            if (CytatorValues.Change(value, ref field))
                PropertyHasChanged(propertyName);
        }

        /// <summary>
        /// Novo objeto, com os valores iniciais de seus campos.
        /// </summary>
        public static T New()
        {
            T obj = CytatorData.Create<T>();
            // Runs the rules at once, so broken rules for the initial field values are known
            // before any property is set.
            obj.ValidationRules.CheckRules();
            return obj;
        }

        /// <summary>
        /// Objeto lido pela procedure Get de [Procedures] com a chave primária; HasData diz se o registro existe.
        /// </summary>
        public static T Get(object id)
        {
            // The key travels in a serializable criteria object so the Csla data portal can call
            // the private DataPortal_Fetch below.
            return DataPortal.Fetch<T>(new GetCriteria(id));
        }

        [Serializable]
        private class GetCriteria
        {
            public readonly object Id;

            public GetCriteria(object id)
            {
                Id = id;
            }
        }

        private void DataPortal_Fetch(GetCriteria criteria)
        {
            string procedure = Procedure("Get", p => p.Get);
            // First throws when no property has [PrimaryKey]; the key's property name also names
            // the parameter, so a key property Id is sent as @Id.
            PropertyInfo key = CytatorData.GetProperties(GetType()).First(p => CytatorData.Has<PrimaryKeyAttribute>(p));

            using (CytatorSqlConnection cn = CytatorData.Open(GetConnector()))
            using (CytatorSqlCommand cm = cn.CreateCommand())
            {
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = procedure;
                cm.Parameters.AddWithValue("@" + key.Name, CytatorData.ToDbValue(criteria.Id));
                SqlDataReader dr = cm.ExecuteReader();
                using (SafeDataReader safe = new SafeDataReader(dr))
                {
                    // Properties are filled only when ReadData returns true; Fill reads the raw
                    // reader with the columns found in its result.
                    if (ReadData(safe))
                        CytatorData.Fill(this, dr, CytatorData.Columns(GetType(), dr));
                }
            }
            // Runs whether or not a row was read, marking the object old.
            OnFetched();
        }

        public static Mensagem TrySelect(out List<T> list, QueryOptions options, string filter, params object[] args)
        {
            // Passes OnFetched as the per-item callback, so every listed object is marked old like
            // one read by Get.
            return CytatorData.Select(out list, options, filter, args, x => x.GetConnector(), x => x.OnFetched());
        }

        internal virtual void OnFetched()
        {
            MarkOld();
        }

        /// <summary>
        /// Grava o objeto (Add, Update ou Delete) e retorna o número de registros afetados.
        /// </summary>
        public new virtual int Save()
        {
            // Reset first, so a Save that runs no procedure, such as an Update of a clean object,
            // returns 0.
            _rowsAffected = 0;
            base.Save();
            return _rowsAffected;
        }

        protected override void DataPortal_Insert()
        {
            // Insert sends every readable, non-[Ignore] property except those marked [GetOnly].
            Execute("Add", p => p.Add, p => !CytatorData.Has<GetOnlyAttribute>(p));
        }

        protected override void DataPortal_Update()
        {
            // A clean object skips the procedure and leaves the row count at 0.
            if (IsDirty)
                Execute("Update", p => p.Update, p => !CytatorData.Has<GetOnlyAttribute>(p));
        }

        protected override void DataPortal_DeleteSelf()
        {
            // Delete sends only the [PrimaryKey] properties.
            Execute("Delete", p => p.Delete, p => CytatorData.Has<PrimaryKeyAttribute>(p));
        }

        /// <summary>
        /// O nome da procedure da operação no atributo [Procedures] da classe.
        /// </summary>
        private string Procedure(string operation, Func<ProceduresAttribute, string> procedure)
        {
            ProceduresAttribute procedures = CytatorData.Get<ProceduresAttribute>(GetType());
            string name = procedures == null ? null : procedure(procedures);
            // A missing [Procedures] attribute and an empty name for the operation both end here,
            // with the operation and class name in the message.
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException(string.Format(CoreTexts.ProcedureNaoInformada, operation, GetType().Name));
            return name;
        }

        private void Execute(string operation, Func<ProceduresAttribute, string> procedure, Func<PropertyInfo, bool> parameter)
        {
            string name = Procedure(operation, procedure);
            // Common filter for every operation: readable and not [Ignore], then the operation's
            // own predicate.
            IEnumerable<PropertyInfo> properties = CytatorData.GetProperties(GetType())
                .Where(p => p.CanRead && !CytatorData.Has<IgnoreAttribute>(p) && parameter(p));
            // Database errors reach CheckDataBaseRules wrapped in event args; whatever the
            // procedure reports as affected rows is kept for Save.
            _rowsAffected = CytatorData.Execute(this, GetConnector(), name, properties, ex => CheckDataBaseRules(new CheckDatabaseRulesEventArgs(ex)));
        }
    }
}
