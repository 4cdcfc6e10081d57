/*
 * Loads a read-only list that pairs each row's Id with a display text, filtered by a
 * GrupoGerencialId, through the CSLA data portal. The Get overloads build a private criteria
 * object, and the portal passes it to DataPortal_Fetch, which runs a stored procedure and fills
 * the list. The two-argument overload also puts a leading entry keyed by Guid.Empty, holding the
 * caller's text, before the database rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Csla;
using CoreLibrary;
using Csla.Data;

namespace PrincipalLibrary.Contatos
{
  [Serializable]
  public class ContatoListValue : NameValueListBase<Guid, string>
  {
    #region Factory Methods

    /// <summary>
    /// Private so instances come only from Get through the data portal.
    /// </summary>
    private ContatoListValue() { /* require use of factory method */ }

    [Serializable]
    private class FilterCriteria
    {
      /// <summary>
      /// Only the two-argument constructor sets this to true, which adds the Guid.Empty entry.
      /// </summary>
      public bool InitialValueEnabled = false;
      public string InitialValue = string.Empty;
      public Guid GrupoGerencialId;

      public FilterCriteria(string initialValue, Guid grupoGerencialId)
      {
        InitialValue = initialValue;
        InitialValueEnabled = true;
        GrupoGerencialId = grupoGerencialId;
      }

      public FilterCriteria(Guid grupoGerencialId)
      {
        GrupoGerencialId = grupoGerencialId;
      }
    }

    public static ContatoListValue Get(Guid grupoGerencialId)
    {
      return DataPortal.Fetch<ContatoListValue>(new FilterCriteria(grupoGerencialId));
    }

    public static ContatoListValue Get(string initialValue, Guid grupoGerencialId)
    {
      return DataPortal.Fetch<ContatoListValue>(new FilterCriteria(initialValue, grupoGerencialId));
    }

    #endregion // Factory Methods

    #region Data Access

    // called to load data from the database
    private void DataPortal_Fetch(FilterCriteria criteria)
    {
      // Suppresses a change notification for each Add while loading; events are re-enabled once
      // loading ends.
      this.RaiseListChangedEvents = false;

      using (CytatorSqlConnection Connection = new CytatorSqlConnection(CoreDatabase.PrincipalConnections))
      {
        using (CytatorSqlCommand cmd = Connection.CreateCommand())
        {
          Connection.Open();

          cmd.CommandType = CommandType.StoredProcedure;

          cmd.CommandText = "Principal_Contatos_GetListValue";
          cmd.Parameters.AddWithValue("@Principal_GrupoGerencialId", criteria.GrupoGerencialId);

          using (var dr = new SafeDataReader(cmd.ExecuteReader()))
          {
            // The list must be writable for Add to succeed and is locked again after the last row.
            IsReadOnly = false;

            // Added before reading rows, so this entry is always first.
            if (criteria.InitialValueEnabled)
              this.Add(new NameValuePair(Guid.Empty, criteria.InitialValue));

            while (dr.Read())
            {
              // The display text joins two columns with " - ", so Cpf_Cnpj "A" and
              // Nome_RazaoSocial "B" give "A - B".
              this.Add(new NameValuePair(dr.GetGuid("Id"), dr.GetString("Cpf_Cnpj") + " - " + dr.GetString("Nome_RazaoSocial")));
            }
            IsReadOnly = true;
          }
        }
      }
      this.RaiseListChangedEvents = true;
    }

    #endregion // Data Access
  }
}
