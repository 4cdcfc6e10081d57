/*
 * Holds optional search criteria for pending email dispatches tied to a complaint (recipient,
 * subject, body, attachment, sent flag and failure reason, plus date ranges on the last attempt
 * and on inclusion) and turns them into a parameterized filter. Each property stores its value
 * through SetValue. GetFilter then reads the properties in a fixed order. For every active
 * criterion it appends a clause with a "?" placeholder and adds one value to the parameter list at
 * the same position, so the text and the list must stay aligned. A criterion counts as inactive
 * when it is an empty Guid or an empty or unparseable string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CoreLibrary;
using CoreLibrary.Connector;
using CoreLibrary.Business;
using OtimizaCsla;


namespace PrincipalLibrary.Reclamacoes
{
    [Serializable]
    public class ReclamacaoPendenteEnvioPesquisa : CytatorSearchBase<ReclamacaoPendenteEnvioPesquisa>
    {
        #region Criteria

        #region Forward declarations

        private Guid _id = Guid.Empty;
        private Guid _reclamacaoId = Guid.Empty;
        /// <summary>
        /// Records whether Enviado was ever assigned. A bool cannot express "no filter", so
        /// GetFilter checks this string instead of the flag itself.
        /// </summary>
        private string _enviadoString = string.Empty;
        private bool _enviado = false;
        private string _falhaMotivo = string.Empty;
        private string _assunto = string.Empty;
        private string _corpoEmail = string.Empty;
        private string _destinatario = string.Empty;
        private Guid _arquivoAnexoId = Guid.Empty;
        private string _ultimaTentativaDataHoraDe = string.Empty;
        private string _ultimaTentativaDataHoraAte = string.Empty;
        private string _incluidoDataHoraDe = string.Empty;
        private string _incluidoDataHoraAte = string.Empty;
        private string _genericFilter = string.Empty;

        #endregion Forward declarations
                
        /// <summary>
        /// Under System.ComponentModel's DataObjectField(true, false), Id is the primary key and
        /// not an identity column. Guid.Empty leaves it out of the filter.
        /// </summary>
        [DataObjectField(true, false), PrimaryKey]
        public Guid Id
        {
            get { return _id; }
            set { SetValue(value, ref _id, "Id"); }
        }
        public Guid ReclamacaoId
        {
            get { return _reclamacaoId; }
            set { SetValue(value, ref _reclamacaoId, "ReclamacaoId"); }
        }
        public bool Enviado
        {
            get { return _enviado; }
            set 
            {
                // Set before SetValue so that even assigning false leaves a non-empty "False"
                // here, which makes GetFilter filter on Enviado = false instead of ignoring it.
                _enviadoString = value.ToString();
                SetValue(value, ref _enviado, "Enviado");
            }
        }
        [StringMaxLength(255)]
        public string FalhaMotivo
        {
            get { return _falhaMotivo; }
            set { SetValue(value, ref _falhaMotivo, true, "FalhaMotivo"); }
        }
        [StringMaxLength(255)]
        public string Assunto
        {
            get { return _assunto; }
            set { SetValue(value, ref _assunto, true, "Assunto"); }
        }
        public string CorpoEmail
        {
            get { return _corpoEmail; }
            set { SetValue(value, ref _corpoEmail, true, "CorpoEmail"); }
        }
        [StringMaxLength(255)]
        public string Destinatario
        {
            get { return _destinatario; }
            set { SetValue(value, ref _destinatario, true, "Destinatario"); }
        }
        public Guid ArquivoAnexoId
        {
            get { return _arquivoAnexoId; }
            set { SetValue(value, ref _arquivoAnexoId, "ArquivoAnexoId"); }
        }
        /// <summary>
        /// Date bounds are kept as text and only parsed inside GetFilter, so an invalid value is
        /// silently dropped from the search rather than rejected here.
        /// </summary>
        public string UltimaTentativaDataHoraDe
        {
            get { return _ultimaTentativaDataHoraDe; }
            set { SetValue(value, ref _ultimaTentativaDataHoraDe, true, "UltimaTentativaDataHoraDe"); }
        }
        public string UltimaTentativaDataHoraAte
        {
            get { return _ultimaTentativaDataHoraAte; }
            set { SetValue(value, ref _ultimaTentativaDataHoraAte, true, "UltimaTentativaDataHoraAte"); }
        }
        public string IncluidoDataHoraDe
        {
            get { return _incluidoDataHoraDe; }
            set { SetValue(value, ref _incluidoDataHoraDe, true, "IncluidoDataHoraDe"); }
        }
        public string IncluidoDataHoraAte
        {
            get { return _incluidoDataHoraAte; }
            set { SetValue(value, ref _incluidoDataHoraAte, true, "IncluidoDataHoraAte"); }
        }
        
        [StringMaxLength(30, ErrorMessage = "A pesquisa genérica não pode exceder 30 caracteres")]
        public string GenericFilter
        {
            get { return _genericFilter; }
            set { SetValue(value, ref _genericFilter, true, "GenericFilter"); }
        }
        
        /// <summary>
        /// Obtem o filtro utilizado para pesquisa
        /// </summary>
        public void GetFilter(out string filter, out List<object> filterParams)
        {
            // The parameter list is always replaced with a new one, even when no criterion is
            // active, in which case filter comes back as an empty string.
            StringBuilder filterBuilder = new StringBuilder();
            filterParams = new List<object>();

            if (Id != Guid.Empty)
            {
                filterBuilder.Append("Id = ? AND ");
                filterParams.Add(Id);
            }
            if (ReclamacaoId != Guid.Empty)
            {
                filterBuilder.Append("ReclamacaoId = ? AND ");
                filterParams.Add(ReclamacaoId);
            }
            if (!string.IsNullOrEmpty(_enviadoString))
            {
                filterBuilder.Append("Enviado = ? AND ");
                filterParams.Add(Enviado);
            }
            // The value is bound unchanged with no "%" added, so LIKE only matches the whole
            // column unless the caller puts wildcards in the text.
            if (!string.IsNullOrEmpty(FalhaMotivo))
            {
                filterBuilder.Append("FalhaMotivo LIKE ? AND ");
                filterParams.Add(FalhaMotivo);
            }
            if (!string.IsNullOrEmpty(Assunto))
            {
                filterBuilder.Append("Assunto LIKE ? AND ");
                filterParams.Add(Assunto);
            }
            if (!string.IsNullOrEmpty(CorpoEmail))
            {
                filterBuilder.Append("CorpoEmail LIKE ? AND ");
                filterParams.Add(CorpoEmail);
            }
            if (!string.IsNullOrEmpty(Destinatario))
            {
                filterBuilder.Append("Destinatario LIKE ? AND ");
                filterParams.Add(Destinatario);
            }
            if (ArquivoAnexoId != Guid.Empty)
            {
                filterBuilder.Append("ArquivoAnexoId = ? AND ");
                filterParams.Add(ArquivoAnexoId);
            }
            if(!string.IsNullOrEmpty(UltimaTentativaDataHoraDe))
            {
                // When TryParse fails it leaves dtChave at DateTime.MinValue, so that check is
                // what skips text that does not parse under the current culture.
                DateTime dtChave = new DateTime();
                DateTime.TryParse(UltimaTentativaDataHoraDe,out dtChave);
                if (dtChave != DateTime.MinValue)
                {
                    filterBuilder.Append("UltimaTentativaDataHora >= ? AND ");
                    filterParams.Add(dtChave);
                }
            }
            if(!string.IsNullOrEmpty(UltimaTentativaDataHoraAte))
            {
                DateTime dtChave = new DateTime();
                // A date-only text parses to midnight, so with <= any row timestamped later on
                // that same day falls outside this upper bound.
                DateTime.TryParse(UltimaTentativaDataHoraAte,out dtChave);
                if (dtChave != DateTime.MinValue)
                {
                    filterBuilder.Append("UltimaTentativaDataHora <= ? AND ");
                    filterParams.Add(dtChave);
                }
            }
            if(!string.IsNullOrEmpty(IncluidoDataHoraDe))
            {
                DateTime dtChave = new DateTime();
                // Same parsing rule as the attempt range, applied to the inclusion timestamp as a
                // lower bound.
                DateTime.TryParse(IncluidoDataHoraDe,out dtChave);
                if (dtChave != DateTime.MinValue)
                {
                    filterBuilder.Append("IncluidoDataHora >= ? AND ");
                    filterParams.Add(dtChave);
                }
            }
            if(!string.IsNullOrEmpty(IncluidoDataHoraAte))
            {
                DateTime dtChave = new DateTime();
                DateTime.TryParse(IncluidoDataHoraAte,out dtChave);
                if (dtChave != DateTime.MinValue)
                {
                    filterBuilder.Append("IncluidoDataHora <= ? AND ");
                    filterParams.Add(dtChave);
                }
            }
            // The generic text goes through FilterParser.Parse and is wrapped in "%" on both
            // sides. It is then searched with one OR group across four text columns, which adds
            // four identical parameters. Because it is appended last and ends with ")", any
            // earlier clause's trailing " AND " correctly joins it to the group.
            if (!string.IsNullOrEmpty(GenericFilter))
            {
                String genericFilter = FilterParser.Parse(GenericFilter);
                String genericFilterLike = "%" + genericFilter + "%";
                filterBuilder.Append("(");
                filterBuilder.Append("FalhaMotivo LIKE ? OR ");
                filterParams.Add(genericFilterLike);
                filterBuilder.Append("Assunto LIKE ? OR ");
                filterParams.Add(genericFilterLike);
                filterBuilder.Append("CorpoEmail LIKE ? OR ");
                filterParams.Add(genericFilterLike);
                filterBuilder.Append("Destinatario LIKE ? OR ");
                filterParams.Add(genericFilterLike);
                filterBuilder.Append(")");
            }

            // At this point the text ends with either " AND " from the last specific criterion or
            // " OR )" from the generic group, and one of the two checks below trims it.
            filter = filterBuilder.ToString();

            // Remove o " AND " que sobra no final do filtro
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " AND ")
            {
                // Cuts the last five characters, for example "Id = ? AND " becomes "Id = ?". This
                // only runs when no generic group was added, because that group ends with ")".
                filter = filter.Remove(filter.Length - 5, 5);
            }
            // Remove o " OR " que sobra antes do fechamento da pesquisa genérica
            if (filter != string.Empty && filter.Substring(filter.Length - 5, 5) == " OR )")
            {
                // Starts five characters from the end but removes only four, so " OR " is dropped
                // and the closing ")" stays. For example, "Destinatario LIKE ? OR )" becomes
                // "Destinatario LIKE ?)".
                filter = filter.Remove(filter.Length - 5, 4);
            }
        }
        
        #endregion Criteria
    }
}
