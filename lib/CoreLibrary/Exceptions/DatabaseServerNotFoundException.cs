using System;
using CoreLibrary.Resources;

namespace CoreLibrary.Exceptions
{
    /// <summary>
    /// Nenhuma das strings de conexão abriu.
    /// </summary>
    [Serializable]
    public class DatabaseServerNotFoundException : Exception
    {
        public DatabaseServerNotFoundException(Exception innerException)
            : base(CoreTexts.NenhumServidorDisponivel, innerException) { }
    }
}
