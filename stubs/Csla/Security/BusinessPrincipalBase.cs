// Stand-in for CSLA .NET (Csla.Security.BusinessPrincipalBase, Csla.Serialization), written from its callers in this repository.
using System;
using System.Security.Principal;

namespace Csla.Security
{
    [Serializable]
    public class BusinessPrincipalBase : IPrincipal
    {
        private readonly IIdentity _identity;

        protected BusinessPrincipalBase(IIdentity identity) { _identity = identity; }

        public virtual IIdentity Identity => _identity;

        public virtual bool IsInRole(string role) => false;
    }
}

namespace Csla.Serialization
{
    /// <summary>Marks an object as serializable by the framework's own formatter.</summary>
    public interface IMobileObject { }
}
