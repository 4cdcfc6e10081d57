// Stand-in for CSLA .NET (Csla.ApplicationContext and the Csla exceptions), written from its callers in this repository.
using System;
using System.Data;
using System.Security.Principal;
using System.Threading;

namespace Csla
{
    public static class ApplicationContext
    {
        /// <summary>The current thread's principal; an unauthenticated one when none was set.</summary>
        public static IPrincipal User
        {
            get
            {
                // This is always the thread principal, unlike CSLA, which uses the HttpContext
                // user under ASP.NET.
                IPrincipal p = Thread.CurrentPrincipal;
                if (p == null)
                    Thread.CurrentPrincipal = p = Unauthenticated();
                return p;
            }
            set
            {
                Thread.CurrentPrincipal = value ?? Unauthenticated();
            }
        }

        private static IPrincipal Unauthenticated() => new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
    }

    [Serializable]
    public class DatabaseConnectionException : Exception
    {
        public DatabaseConnectionException(IDbConnection connection, Exception innerException)
            : base("Não foi possível conectar ao banco de dados '" + connection.Database + "': " + innerException.Message, innerException) { }
    }

    [Serializable]
    public class DatabaseValidationException : Exception
    {
        public DatabaseValidationException(string message) : base(message) { }
    }

    [Serializable]
    public class DataReaderException : Exception
    {
        public DataReaderException(Exception innerException) : base(innerException.Message, innerException) { }
    }

    [Serializable]
    public class RowNotFoundException : Exception
    {
        public RowNotFoundException() : base("Registro não encontrado.") { }
    }
}
