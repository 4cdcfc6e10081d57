using System;
using System.Collections.Generic;
using CoreLibrary.Connector;
using CoreLibrary.DataAccess;
using Csla;
using OtimizaCoreSF;

namespace CoreLibrary.Business
{
    /// <summary>
    /// Objeto somente leitura preenchido a partir das colunas de mesmo nome da [View].
    /// </summary>
    [Serializable]
    public abstract class CytatorReadOnlyBase<T> : ReadOnlyBase<T> where T : CytatorReadOnlyBase<T>
    {
        public abstract CytatorSqlConnector GetConnector();

        public static Mensagem TrySelect(out List<T> list, QueryOptions options, string filter, params object[] args)
        {
            return CytatorData.Select(out list, options, filter, args, x => x.GetConnector(), null);
        }
    }
}
