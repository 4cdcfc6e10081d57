/*
 * Loads a read-only list of management-group Id/Nome pairs from a stored procedure, optionally
 * headed by an extra entry keyed with Guid.Empty. The static Get overloads pass a FilterCriteria
 * through the CSLA data portal to DataPortal_Fetch, which fills the list. The TryGet overloads
 * wrap Get and report failures in a Mensagem instead of throwing.
 */
using System;
using System.Data;
using CoreLibrary;
using Csla;
using OtimizaCoreSF;

namespace PrincipalLibrary.GruposGerenciais
{
	[Serializable]
	public class GrupoGerencialListValue : NameValueListBase<Guid, string>
	{
		private GrupoGerencialListValue() { }

		public static GrupoGerencialListValue Get()
		{
			// Verificação pelo método DataPortal_Fetch do próprio objeto é apenas um
			// complemento a implementação original da CSLA.
			return DataPortal.Fetch<GrupoGerencialListValue>(new FilterCriteria());
		}

		public static GrupoGerencialListValue Get(string initialValue)
		{
			// Verificação pelo método DataPortal_Fetch do próprio objeto é apenas um
			// complemento a implementação original da CSLA.
			return DataPortal.Fetch<GrupoGerencialListValue>(new FilterCriteria(initialValue));
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			// List-change events are off while filling, so bound controls are not notified once
			// per added pair; they are turned back on after the load.
			RaiseListChangedEvents = false;
			using (var cn = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
			{
				using (var cm = cn.CreateCommand())
				{
					try { cn.Open(); }
					catch (Exception ex) { throw new DatabaseConnectionException(cn.SqlConnection, ex); }

					cm.CommandType = CommandType.StoredProcedure;
					cm.CommandText = "Principal_GruposGerenciais_GetListValue";
					using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
					{
						// The list is unlocked only for the fill and locked again afterwards, so
						// callers cannot add or remove pairs.
						IsReadOnly = false;
						// The caller's text goes first, keyed by Guid.Empty, ahead of every
						// database row.
						if (criteria.InitialValueEnabled) Add(new NameValuePair(Guid.Empty, criteria.InitialValue));
						while (dr.Read()) Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Nome")));
						IsReadOnly = true;
					}
				}
			}
			RaiseListChangedEvents = true;
		}

		public static Mensagem TryGet(out GrupoGerencialListValue businessObject)
		{
			var mensagem = new Mensagem();
			// businessObject stays null when Get throws, so callers must check the returned
			// Mensagem before using it.
			businessObject = null;
			try { businessObject = GrupoGerencialListValue.Get(); }
			catch(Exception ex) { ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem); }
			return mensagem;
		}

		public static Mensagem TryGet(string initialValue, out GrupoGerencialListValue businessObject)
		{
			var mensagem = new Mensagem();
			businessObject = null;
			try { businessObject = GrupoGerencialListValue.Get(initialValue); }
			catch(Exception ex) { ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem); }
			return mensagem;
		}

		[Serializable]
		private class FilterCriteria
		{
			public string InitialValue = string.Empty;
			public bool InitialValueEnabled = false;

			public FilterCriteria(string initialValue)
			{
				this.InitialValue = initialValue;
				this.InitialValueEnabled = true;
			}
			/// <summary>
			/// This constructor leaves InitialValueEnabled false, so no extra entry is added.
			/// </summary>
			public FilterCriteria() { }
		}
	}
}
