/*
 * Supplies the fixed list of NFS-e standards offered for selection. Get builds a new instance each
 * time, and the private constructor fills it from two in-memory pairs with no database access.
 */
namespace PrincipalLibrary.UnidadesOrganizacionais
{
    using System;

    using Csla;
    using Csla.Serialization;

    using OtimizaCoreSF;

    using CoreLibrary;
    using CoreLibrary.Config;
    using CoreLibrary.DataAccess;
    using CoreLibraryResources = CoreLibrary.Resources;

    [Serializable()]
    public class UnidadeOrganizacionalPadraoNfseListValue : NameValueListBase<string, string>
    {
        #region Construtores

        private UnidadeOrganizacionalPadraoNfseListValue()
        {
            this.AddItems();
        }

        #endregion

        #region Métodos

        public static UnidadeOrganizacionalPadraoNfseListValue Get()
        {
            return new UnidadeOrganizacionalPadraoNfseListValue();
        }  
        
        private void AddItems()
        {
            // The list is unlocked and its events are silenced only while the fixed pairs are
            // added. Both are restored at the end, so callers see a read-only list.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            
            // The key "Talberia" matches the case-insensitive comparison in PadraoTalberia.
            this.Add(new NameValuePair("Talberia", "Talberia"));
            // Each key equals its display text, so the selected key can be stored directly as the
            // unit's standard name.
            this.Add(new NameValuePair("Outro", "Outro"));           

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
