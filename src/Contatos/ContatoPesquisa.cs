/*
 * Holds the criteria of a contact search and turns them into one SQL-style filter expression. Each
 * criterion is a property whose setter turns null into an empty string and reports a change only
 * when the value really differs. An empty string or Guid.Empty means the criterion is not used.
 * GetFilter checks the criteria in a fixed order and appends one clause ending in " AND " for each
 * criterion that is set. It then appends an optional bracketed group of OR clauses for the generic
 * text, trims the trailing connector and caches the result for the Filter property, which stays
 * empty until GetFilter runs and does not follow later criteria changes on its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Data;
using OtimizaCsla;
using System.Globalization;
using PrincipalLibrary;
using System.Text;

namespace PrincipalLibrary.Contatos
{
  /// <summary>
  /// Serializable is required of CSLA business objects, which copy themselves by serialization;
  /// here the CSLA base supplies change tracking and property notifications for the criteria that
  /// bound controls edit.
  /// </summary>
  [Serializable()]
  public class ContatoPesquisa : Csla.Core.BusinessBase, ISearchBase
  {
  
    /// <summary>
    /// Cache of the last expression GetFilter built; it starts empty and only the end of GetFilter
    /// writes it, never any of the setters below.
    /// </summary>
    private string _filter = string.Empty;

    /// <summary>
    /// Read-only and rebuilds nothing: a caller must call GetFilter after setting criteria, or it
    /// reads the empty string on a new object or the expression for earlier criteria.
    /// </summary>
    public string Filter
    {
      get { return _filter; }
    }
  
    /// <summary>
    /// Flags Id as the primary key and not an identity for data-bound controls. Guid.Empty, its
    /// start value, leaves Id out of the filter, and any other value adds an exact quoted Id
    /// comparison.
    /// </summary>
    [System.ComponentModel.DataObjectField(true, false)]
    public Guid Id
    {
      get { return _id; }
      set
      {
        // Guid is a value type, so no null check is needed. Comparing first means assigning the
        // same value again neither marks the object changed nor raises a notification.
        if (!_id.Equals(value))
        {
          _id = value;
          // PropertyHasChanged is the CSLA hook that marks the object dirty and raises the change
          // notification for the named property. The string must match the property name exactly
          // for bound controls to refresh.
          PropertyHasChanged("Id");
        }
      }
    }
  
    /// <summary>
    /// Matched as a substring: GetFilter wraps the parsed text in % wildcards, so a fragment of the
    /// document finds every row whose CPF_CNPJ contains it anywhere.
    /// </summary>
    public string CPF_CNPJ
    {
      get { return _cPF_CNPJ; }
      set
      {
        // Null is normalised to the empty string, and every string setter below repeats this
        // pattern. This keeps each backing field non-null, which the Equals call on the next line
        // and the emptiness tests in GetFilter both rely on.
        if (value == null) value = string.Empty;
        // String.Equals here is ordinal and case-sensitive, so changing only the letter case still
        // counts as a change and raises a notification.
        if (!_cPF_CNPJ.Equals(value))
        {
          _cPF_CNPJ = value;
          PropertyHasChanged("CPF_CNPJ");
        }
      }
    }
  
    /// <summary>
    /// Substring match on one column; to let a single text match either this column or CPF_CNPJ,
    /// CpfCnpjNomeRazaoSocial builds a bracketed OR instead.
    /// </summary>
    public string Nome_RazaoSocial
    {
      get { return _nome_RazaoSocial; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_nome_RazaoSocial.Equals(value))
        {
          _nome_RazaoSocial = value;
          PropertyHasChanged("Nome_RazaoSocial");
        }
      }
    }
  
    /// <summary>
    /// Substring match in GetFilter; the generic filter group also tests this column with the same
    /// leading and trailing wildcards.
    /// </summary>
    public string Situacao
    {
      get { return _situacao; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_situacao.Equals(value))
        {
          _situacao = value;
          PropertyHasChanged("Situacao");
        }
      }
    }
  
    public string ContatoTipo
    {
      get { return _contatoTipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_contatoTipo.Equals(value))
        {
          _contatoTipo = value;
          PropertyHasChanged("ContatoTipo");
        }
      }
    }
  
    /// <summary>
    /// Substring match, built the same way as the other plain text criteria in GetFilter.
    /// </summary>
    public string ContatoTipoDescricao
    {
      get { return _contatoTipoDescricao; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_contatoTipoDescricao.Equals(value))
        {
          _contatoTipoDescricao = value;
          PropertyHasChanged("ContatoTipoDescricao");
        }
      }
    }
  
    public string DocumentoTipo
    {
      get { return _documentoTipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_documentoTipo.Equals(value))
        {
          _documentoTipo = value;
          PropertyHasChanged("DocumentoTipo");
        }
      }
    }
  
    public string DocumentoNumero
    {
      get { return _documentoNumero; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_documentoNumero.Equals(value))
        {
          _documentoNumero = value;
          PropertyHasChanged("DocumentoNumero");
        }
      }
    }
  
    public string InscricaoEstadual
    {
      get { return _inscricaoEstadual; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_inscricaoEstadual.Equals(value))
        {
          _inscricaoEstadual = value;
          PropertyHasChanged("InscricaoEstadual");
        }
      }
    }
  
    public string InscricaoMunicipal
    {
      get { return _inscricaoMunicipal; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_inscricaoMunicipal.Equals(value))
        {
          _inscricaoMunicipal = value;
          PropertyHasChanged("InscricaoMunicipal");
        }
      }
    }
  
    /// <summary>
    /// Substring match, so a partial CEP such as its first digits finds every row whose CEP
    /// contains those digits anywhere, not only at the start.
    /// </summary>
    public string CEP
    {
      get { return _cEP; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_cEP.Equals(value))
        {
          _cEP = value;
          PropertyHasChanged("CEP");
        }
      }
    }
  
    public string Logradouro
    {
      get { return _logradouro; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_logradouro.Equals(value))
        {
          _logradouro = value;
          PropertyHasChanged("Logradouro");
        }
      }
    }
  
    public string Numero
    {
      get { return _numero; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_numero.Equals(value))
        {
          _numero = value;
          PropertyHasChanged("Numero");
        }
      }
    }
  
    public string Complemento
    {
      get { return _complemento; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_complemento.Equals(value))
        {
          _complemento = value;
          PropertyHasChanged("Complemento");
        }
      }
    }
  
    public string Bairro
    {
      get { return _bairro; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_bairro.Equals(value))
        {
          _bairro = value;
          PropertyHasChanged("Bairro");
        }
      }
    }
  
    public string Municipio
    {
      get { return _municipio; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_municipio.Equals(value))
        {
          _municipio = value;
          PropertyHasChanged("Municipio");
        }
      }
    }
  
    /// <summary>
    /// Also a contains-match rather than equality, so a single letter matches every UF value that
    /// holds that letter.
    /// </summary>
    public string UF
    {
      get { return _uF; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_uF.Equals(value))
        {
          _uF = value;
          PropertyHasChanged("UF");
        }
      }
    }
  
    public string ContatoNome
    {
      get { return _contatoNome; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_contatoNome.Equals(value))
        {
          _contatoNome = value;
          PropertyHasChanged("ContatoNome");
        }
      }
    }
  
    public string CargoContato
    {
      get { return _cargoContato; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_cargoContato.Equals(value))
        {
          _cargoContato = value;
          PropertyHasChanged("CargoContato");
        }
      }
    }
  
    /// <summary>
    /// The DDD and the number are separate criteria with separate clauses joined by AND; setting
    /// both requires each column to contain its own text.
    /// </summary>
    public string Telefone1DDD
    {
      get { return _telefone1DDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1DDD.Equals(value))
        {
          _telefone1DDD = value;
          PropertyHasChanged("Telefone1DDD");
        }
      }
    }
  
    public string Telefone1
    {
      get { return _telefone1; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1.Equals(value))
        {
          _telefone1 = value;
          PropertyHasChanged("Telefone1");
        }
      }
    }
  
    public string Telefone2DDD
    {
      get { return _telefone2DDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2DDD.Equals(value))
        {
          _telefone2DDD = value;
          PropertyHasChanged("Telefone2DDD");
        }
      }
    }
  
    public string Telefone2
    {
      get { return _telefone2; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2.Equals(value))
        {
          _telefone2 = value;
          PropertyHasChanged("Telefone2");
        }
      }
    }
  
    public string Telefone3DDD
    {
      get { return _telefone3DDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3DDD.Equals(value))
        {
          _telefone3DDD = value;
          PropertyHasChanged("Telefone3DDD");
        }
      }
    }
  
    public string Telefone3
    {
      get { return _telefone3; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3.Equals(value))
        {
          _telefone3 = value;
          PropertyHasChanged("Telefone3");
        }
      }
    }
  
    public string Radio
    {
      get { return _radio; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_radio.Equals(value))
        {
          _radio = value;
          PropertyHasChanged("Radio");
        }
      }
    }
  
    public string Email
    {
      get { return _email; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_email.Equals(value))
        {
          _email = value;
          PropertyHasChanged("Email");
        }
      }
    }
  
    public string Site
    {
      get { return _site; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_site.Equals(value))
        {
          _site = value;
          PropertyHasChanged("Site");
        }
      }
    }
  
    /// <summary>
    /// The properties ending in Cobranca repeat the address and contact criteria for a second set
    /// of columns, and each becomes its own substring clause in GetFilter.
    /// </summary>
    public string CEPCobranca
    {
      get { return _cEPCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_cEPCobranca.Equals(value))
        {
          _cEPCobranca = value;
          PropertyHasChanged("CEPCobranca");
        }
      }
    }
  
    public string LogradouroCobranca
    {
      get { return _logradouroCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_logradouroCobranca.Equals(value))
        {
          _logradouroCobranca = value;
          PropertyHasChanged("LogradouroCobranca");
        }
      }
    }
  
    public string NumeroCobranca
    {
      get { return _numeroCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_numeroCobranca.Equals(value))
        {
          _numeroCobranca = value;
          PropertyHasChanged("NumeroCobranca");
        }
      }
    }
  
    public string ComplementoCobranca
    {
      get { return _complementoCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_complementoCobranca.Equals(value))
        {
          _complementoCobranca = value;
          PropertyHasChanged("ComplementoCobranca");
        }
      }
    }
  
    public string BairroCobranca
    {
      get { return _bairroCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_bairroCobranca.Equals(value))
        {
          _bairroCobranca = value;
          PropertyHasChanged("BairroCobranca");
        }
      }
    }
  
    public string MunicipioCobranca
    {
      get { return _municipioCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_municipioCobranca.Equals(value))
        {
          _municipioCobranca = value;
          PropertyHasChanged("MunicipioCobranca");
        }
      }
    }
  
    public string UFCobranca
    {
      get { return _uFCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_uFCobranca.Equals(value))
        {
          _uFCobranca = value;
          PropertyHasChanged("UFCobranca");
        }
      }
    }
  
    public string ContatoCobranca
    {
      get { return _contatoCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_contatoCobranca.Equals(value))
        {
          _contatoCobranca = value;
          PropertyHasChanged("ContatoCobranca");
        }
      }
    }
  
    public string CargoContatoCobranca
    {
      get { return _cargoContatoCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_cargoContatoCobranca.Equals(value))
        {
          _cargoContatoCobranca = value;
          PropertyHasChanged("CargoContatoCobranca");
        }
      }
    }
  
    public string Telefone1CobrancaDDD
    {
      get { return _telefone1CobrancaDDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1CobrancaDDD.Equals(value))
        {
          _telefone1CobrancaDDD = value;
          PropertyHasChanged("Telefone1CobrancaDDD");
        }
      }
    }
  
    public string RadioCobranca
    {
      get { return _radioCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_radioCobranca.Equals(value))
        {
          _radioCobranca = value;
          PropertyHasChanged("RadioCobranca");
        }
      }
    }
  
    public string EmailCobranca
    {
      get { return _emailCobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_emailCobranca.Equals(value))
        {
          _emailCobranca = value;
          PropertyHasChanged("EmailCobranca");
        }
      }
    }
  
    /// <summary>
    /// Unlike most text criteria, GetFilter puts no % around this value, so it must match the whole
    /// column unless the parsed text carries LIKE wildcards of its own.
    /// </summary>
    public string Ativo
    {
      get { return _ativo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_ativo.Equals(value))
        {
          _ativo = value;
          PropertyHasChanged("Ativo");
        }
      }
    }
  
    /// <summary>
    /// Whole-value LIKE in GetFilter, the same treatment as Ativo above.
    /// </summary>
    public string MatrizFilial
    {
      get { return _matrizFilial; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_matrizFilial.Equals(value))
        {
          _matrizFilial = value;
          PropertyHasChanged("MatrizFilial");
        }
      }
    }
  
    /// <summary>
    /// Also a whole-value LIKE: a fragment of the notes finds nothing unless it carries its own
    /// wildcards, which differs from how the other free-text columns behave.
    /// </summary>
    public string Observacoes
    {
      get { return _observacoes; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_observacoes.Equals(value))
        {
          _observacoes = value;
          PropertyHasChanged("Observacoes");
        }
      }
    }
  
    public string NomeFantasia
    {
      get { return _nomeFantasia; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_nomeFantasia.Equals(value))
        {
          _nomeFantasia = value;
          PropertyHasChanged("NomeFantasia");
        }
      }
    }
  
    /// <summary>
    /// Exact Guid match. Guid.Empty leaves the criterion out, so this property cannot be used to
    /// ask for rows whose group id is itself empty.
    /// </summary>
    public Guid Principal_GrupoGerencialId
    {
      get { return _principal_GrupoGerencialId; }
      set
      {
        if (!_principal_GrupoGerencialId.Equals(value))
        {
          _principal_GrupoGerencialId = value;
          PropertyHasChanged("Principal_GrupoGerencialId");
        }
      }
    }
  
    /// <summary>
    /// Substring match on the group name, independent of Principal_GrupoGerencialId; setting both
    /// requires both to match.
    /// </summary>
    public string GrupoGerencialNome
    {
      get { return _grupoGerencialNome; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_grupoGerencialNome.Equals(value))
        {
          _grupoGerencialNome = value;
          PropertyHasChanged("GrupoGerencialNome");
        }
      }
    }
  
    /// <summary>
    /// Whole-value LIKE, as for Ativo and MatrizFilial.
    /// </summary>
    public string Leasing
    {
      get { return _leasing; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_leasing.Equals(value))
        {
          _leasing = value;
          PropertyHasChanged("Leasing");
        }
      }
    }
  
    public string NomeReferencia
    {
      get { return _nomeReferencia; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_nomeReferencia.Equals(value))
        {
          _nomeReferencia = value;
          PropertyHasChanged("NomeReferencia");
        }
      }
    }
  
    public string Telefone1CobrancaTipo
    {
      get { return _telefone1CobrancaTipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1CobrancaTipo.Equals(value))
        {
          _telefone1CobrancaTipo = value;
          PropertyHasChanged("Telefone1CobrancaTipo");
        }
      }
    }
  
    public string Telefone1Cobranca
    {
      get { return _telefone1Cobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1Cobranca.Equals(value))
        {
          _telefone1Cobranca = value;
          PropertyHasChanged("Telefone1Cobranca");
        }
      }
    }
  
    public string Telefone2CobrancaTipo
    {
      get { return _telefone2CobrancaTipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2CobrancaTipo.Equals(value))
        {
          _telefone2CobrancaTipo = value;
          PropertyHasChanged("Telefone2CobrancaTipo");
        }
      }
    }
  
    public string Telefone2CobrancaDDD
    {
      get { return _telefone2CobrancaDDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2CobrancaDDD.Equals(value))
        {
          _telefone2CobrancaDDD = value;
          PropertyHasChanged("Telefone2CobrancaDDD");
        }
      }
    }
  
    public string Telefone2Cobranca
    {
      get { return _telefone2Cobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2Cobranca.Equals(value))
        {
          _telefone2Cobranca = value;
          PropertyHasChanged("Telefone2Cobranca");
        }
      }
    }
  
    public string Telefone3CobrancaTipo
    {
      get { return _telefone3CobrancaTipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3CobrancaTipo.Equals(value))
        {
          _telefone3CobrancaTipo = value;
          PropertyHasChanged("Telefone3CobrancaTipo");
        }
      }
    }
  
    public string Telefone3CobrancaDDD
    {
      get { return _telefone3CobrancaDDD; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3CobrancaDDD.Equals(value))
        {
          _telefone3CobrancaDDD = value;
          PropertyHasChanged("Telefone3CobrancaDDD");
        }
      }
    }
  
    public string Telefone3Cobranca
    {
      get { return _telefone3Cobranca; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3Cobranca.Equals(value))
        {
          _telefone3Cobranca = value;
          PropertyHasChanged("Telefone3Cobranca");
        }
      }
    }
  
    /// <summary>
    /// Compared with = rather than LIKE. Single quotes are doubled directly instead of going
    /// through FilterParser.Parse, so the value must equal the column exactly.
    /// </summary>
    public string Telefone1Tipo
    {
      get { return _telefone1Tipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone1Tipo.Equals(value))
        {
          _telefone1Tipo = value;
          PropertyHasChanged("Telefone1Tipo");
        }
      }
    }
  
    public string Telefone2Tipo
    {
      get { return _telefone2Tipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone2Tipo.Equals(value))
        {
          _telefone2Tipo = value;
          PropertyHasChanged("Telefone2Tipo");
        }
      }
    }
  
    public string Telefone3Tipo
    {
      get { return _telefone3Tipo; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_telefone3Tipo.Equals(value))
        {
          _telefone3Tipo = value;
          PropertyHasChanged("Telefone3Tipo");
        }
      }
    }
  
    /// <summary>
    /// One text searched in two columns. GetFilter emits a bracketed OR of Nome_RazaoSocial and
    /// CPF_CNPJ substring matches, so either a name fragment or a document fragment finds the row.
    /// </summary>
    public string CpfCnpjNomeRazaoSocial
    {
      get { return _cpfCnpjNomeRazaoSocial; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_cpfCnpjNomeRazaoSocial.Equals(value))
        {
          _cpfCnpjNomeRazaoSocial = value;
          PropertyHasChanged("CpfCnpjNomeRazaoSocial");
        }
      }
    }
  
    /// <summary>
    /// Kept as text and parsed only inside GetFilter. Text that DateTime.TryParse rejects is
    /// dropped without any error, so a mistyped date simply widens the search.
    /// </summary>
    public string UltimaAlteracaoDataHoraDe
    {
      get { return _ultimaAlteracaoDataHoraDe; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_ultimaAlteracaoDataHoraDe.Equals(value))
        {
          _ultimaAlteracaoDataHoraDe = value;
          PropertyHasChanged("UltimaAlteracaoDataHoraDe");
        }
      }
    }
  
    /// <summary>
    /// Inclusive upper date: GetFilter adds one day and then uses a strict less-than bound, so rows
    /// on the day typed are still found.
    /// </summary>
    public string UltimaAlteracaoDataHoraAte
    {
      get { return _ultimaAlteracaoDataHoraAte; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_ultimaAlteracaoDataHoraAte.Equals(value))
        {
          _ultimaAlteracaoDataHoraAte = value;
          PropertyHasChanged("UltimaAlteracaoDataHoraAte");
        }
      }
    }
  
    /// <summary>
    /// Substring match on the user name stored with the last change.
    /// </summary>
    public string UltimaAlteracaoUsuario
    {
      get { return _ultimaAlteracaoUsuario; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_ultimaAlteracaoUsuario.Equals(value))
        {
          _ultimaAlteracaoUsuario = value;
          PropertyHasChanged("UltimaAlteracaoUsuario");
        }
      }
    }
  
    /// <summary>
    /// Text rather than DateTime, so a bound control can hold partial or invalid input without
    /// error; GetFilter decides whether it yields a clause.
    /// </summary>
    public string EntradaDataHora
    {
      get { return _entradaDataHora; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_entradaDataHora.Equals(value))
        {
          _entradaDataHora = value;
          PropertyHasChanged("EntradaDataHora");
        }
      }
    }
  
    public string EntradaUsuario
    {
      get { return _entradaUsuario; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_entradaUsuario.Equals(value))
        {
          _entradaUsuario = value;
          PropertyHasChanged("EntradaUsuario");
        }
      }
    }
  
    /// <summary>
    /// Substring match, built like the other plain text criteria.
    /// </summary>
    public string NomeIdentificacaoRapida
    {
      get { return _nomeIdentificacaoRapida; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_nomeIdentificacaoRapida.Equals(value))
        {
          _nomeIdentificacaoRapida = value;
          PropertyHasChanged("NomeIdentificacaoRapida");
        }
      }
    }
  
    /// <summary>
    /// Free text tried against nearly every column at once. One column matching is enough, and the
    /// whole group is combined by AND with any other criteria that are set.
    /// </summary>
    public string GenericFilter
    {
      get { return _genericFilter; }
      set
      {
        if (value == null) value = string.Empty;
        if (!_genericFilter.Equals(value))
        {
          _genericFilter = value;
          PropertyHasChanged("GenericFilter");
        }
      }
    }
  
  
  
  
    /// <summary>
    /// Every backing field starts at string.Empty or Guid.Empty, which is exactly the not-used
    /// value each test in GetFilter checks for, so a new object yields an empty filter.
    /// </summary>
    private Guid _id = Guid.Empty;
    private string _cPF_CNPJ = string.Empty;
    private string _nome_RazaoSocial = string.Empty;
    private string _situacao = string.Empty;
    private string _contatoTipo = string.Empty;
    private string _contatoTipoDescricao = string.Empty;
    private string _documentoTipo = string.Empty;
    private string _documentoNumero = string.Empty;
    private string _inscricaoEstadual = string.Empty;
    private string _inscricaoMunicipal = string.Empty;
    private string _cEP = string.Empty;
    private string _logradouro = string.Empty;
    private string _numero = string.Empty;
    private string _complemento = string.Empty;
    private string _bairro = string.Empty;
    private string _municipio = string.Empty;
    private string _uF = string.Empty;
    private string _contatoNome = string.Empty;
    private string _cargoContato = string.Empty;
    private string _telefone1DDD = string.Empty;
    private string _telefone1 = string.Empty;
    private string _telefone2DDD = string.Empty;
    private string _telefone2 = string.Empty;
    private string _telefone3DDD = string.Empty;
    private string _telefone3 = string.Empty;
    private string _radio = string.Empty;
    private string _email = string.Empty;
    private string _site = string.Empty;
    private string _cEPCobranca = string.Empty;
    private string _logradouroCobranca = string.Empty;
    private string _numeroCobranca = string.Empty;
    private string _complementoCobranca = string.Empty;
    private string _bairroCobranca = string.Empty;
    private string _municipioCobranca = string.Empty;
    private string _uFCobranca = string.Empty;
    private string _contatoCobranca = string.Empty;
    private string _cargoContatoCobranca = string.Empty;
    private string _telefone1CobrancaDDD = string.Empty;
    private string _radioCobranca = string.Empty;
    private string _emailCobranca = string.Empty;
    private string _ativo = string.Empty;
    private string _matrizFilial = string.Empty;
    private string _observacoes = string.Empty;
    private string _nomeFantasia = string.Empty;
    private Guid _principal_GrupoGerencialId = Guid.Empty;
    private string _grupoGerencialNome = string.Empty;
    private string _leasing = string.Empty;
    private string _nomeReferencia = string.Empty;
    private string _telefone1CobrancaTipo = string.Empty;
    private string _telefone1Cobranca = string.Empty;
    private string _telefone2CobrancaTipo = string.Empty;
    private string _telefone2CobrancaDDD = string.Empty;
    private string _telefone2Cobranca = string.Empty;
    private string _telefone3CobrancaTipo = string.Empty;
    private string _telefone3CobrancaDDD = string.Empty;
    private string _telefone3Cobranca = string.Empty;
    private string _telefone1Tipo = string.Empty;
    private string _telefone2Tipo = string.Empty;
    private string _telefone3Tipo = string.Empty;
    private string _cpfCnpjNomeRazaoSocial = string.Empty;
    private string _ultimaAlteracaoDataHoraDe = string.Empty;
    private string _ultimaAlteracaoDataHoraAte = string.Empty;
    private string _ultimaAlteracaoUsuario = string.Empty;
    private string _entradaDataHora = string.Empty;
    private string _entradaUsuario = string.Empty;
    private string _nomeIdentificacaoRapida = string.Empty;
    private string _genericFilter = string.Empty;
      /// <summary>
      /// Private, so code outside the class obtains instances only through New.
      /// </summary>
      private ContatoPesquisa()
      {
      }
      
      /// <summary>
      /// Creates a new object.
      /// </summary>
      public static ContatoPesquisa New()
      {
        // No data access happens here: the object exists only in memory to collect criteria, and
        // every criterion starts unset.
        return new ContatoPesquisa();
      }
      
      /// <summary>
      /// Appends one clause per set criterion in the order of the checks below, then trims the
      /// trailing connector. Example: CPF_CNPJ set and Ativo set give CPF_CNPJ LIKE '%p%' AND Ativo
      /// LIKE 'q', where p and q are the FilterParser.Parse results of the two values. With nothing
      /// set the result is the empty string.
      /// </summary>
      public string GetFilter()
      {

        // A StringBuilder gathers the clauses so the many appends below do not each allocate a new
        // string.
        StringBuilder filter = new StringBuilder();
        // Guid criteria skip FilterParser. They are written in Guid's default hyphenated text
        // inside quotes, which cannot contain a quote character.
        if (_id != Guid.Empty)
        {
          filter.Append(string.Format("Id = '{0}' AND ", _id));
        }

        // Pattern shared by most text criteria: skip when empty, otherwise pass the text through
        // FilterParser.Parse and place the result between % wildcards so that the column only has
        // to contain it.
        if (!string.IsNullOrEmpty(_cPF_CNPJ))
        {
          // Example: a CPF_CNPJ value whose parsed form is p appends CPF_CNPJ LIKE '%p%' AND,
          // matching any row whose CPF_CNPJ holds p at any position.
          filter.Append(string.Format("CPF_CNPJ LIKE '%{0}%' AND ", FilterParser.Parse(_cPF_CNPJ)));
        }

        if (!string.IsNullOrEmpty(_nome_RazaoSocial))
        {
          filter.Append(string.Format("Nome_RazaoSocial LIKE '%{0}%' AND ", FilterParser.Parse(_nome_RazaoSocial)));
        }

        if (!string.IsNullOrEmpty(_situacao))
        {
          filter.Append(string.Format("Situacao LIKE '%{0}%' AND ", FilterParser.Parse(_situacao)));
        }

        if (!string.IsNullOrEmpty(_contatoTipoDescricao))
        {
          filter.Append(string.Format("ContatoTipoDescricao LIKE '%{0}%' AND ", FilterParser.Parse(_contatoTipoDescricao)));
        }

        if (!string.IsNullOrEmpty(_documentoTipo))
        {
          filter.Append(string.Format("DocumentoTipo LIKE '%{0}%' AND ", FilterParser.Parse(_documentoTipo)));
        }

        if (!string.IsNullOrEmpty(_documentoNumero))
        {
          filter.Append(string.Format("DocumentoNumero LIKE '%{0}%' AND ", FilterParser.Parse(_documentoNumero)));
        }

        if (!string.IsNullOrEmpty(_inscricaoEstadual))
        {
          filter.Append(string.Format("InscricaoEstadual LIKE '%{0}%' AND ", FilterParser.Parse(_inscricaoEstadual)));
        }

        if (!string.IsNullOrEmpty(_inscricaoMunicipal))
        {
          filter.Append(string.Format("InscricaoMunicipal LIKE '%{0}%' AND ", FilterParser.Parse(_inscricaoMunicipal)));
        }

        if (!string.IsNullOrEmpty(_cEP))
        {
          filter.Append(string.Format("CEP LIKE '%{0}%' AND ", FilterParser.Parse(_cEP)));
        }

        if (!string.IsNullOrEmpty(_logradouro))
        {
          filter.Append(string.Format("Logradouro LIKE '%{0}%' AND ", FilterParser.Parse(_logradouro)));
        }

        if (!string.IsNullOrEmpty(_numero))
        {
          filter.Append(string.Format("Numero LIKE '%{0}%' AND ", FilterParser.Parse(_numero)));
        }

        if (!string.IsNullOrEmpty(_complemento))
        {
          filter.Append(string.Format("Complemento LIKE '%{0}%' AND ", FilterParser.Parse(_complemento)));
        }

        if (!string.IsNullOrEmpty(_bairro))
        {
          filter.Append(string.Format("Bairro LIKE '%{0}%' AND ", FilterParser.Parse(_bairro)));
        }

        if (!string.IsNullOrEmpty(_municipio))
        {
          filter.Append(string.Format("Municipio LIKE '%{0}%' AND ", FilterParser.Parse(_municipio)));
        }

        if (!string.IsNullOrEmpty(_uF))
        {
          filter.Append(string.Format("UF LIKE '%{0}%' AND ", FilterParser.Parse(_uF)));
        }

        if (!string.IsNullOrEmpty(_contatoNome))
        {
          filter.Append(string.Format("ContatoNome LIKE '%{0}%' AND ", FilterParser.Parse(_contatoNome)));
        }

        if (!string.IsNullOrEmpty(_cargoContato))
        {
          filter.Append(string.Format("CargoContato LIKE '%{0}%' AND ", FilterParser.Parse(_cargoContato)));
        }

        // The DDD and number clauses are independent: each is ANDed, so a row must contain both
        // fragments, each in its own column.
        if (!string.IsNullOrEmpty(_telefone1DDD))
        {
          filter.Append(string.Format("Telefone1DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1DDD)));
        }

        if (!string.IsNullOrEmpty(_telefone1))
        {
          filter.Append(string.Format("Telefone1 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1)));
        }

        if (!string.IsNullOrEmpty(_telefone2DDD))
        {
          filter.Append(string.Format("Telefone2DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2DDD)));
        }

        if (!string.IsNullOrEmpty(_telefone2))
        {
          filter.Append(string.Format("Telefone2 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2)));
        }

        if (!string.IsNullOrEmpty(_telefone3DDD))
        {
          filter.Append(string.Format("Telefone3DDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3DDD)));
        }

        if (!string.IsNullOrEmpty(_telefone3))
        {
          filter.Append(string.Format("Telefone3 LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3)));
        }

        if (!string.IsNullOrEmpty(_radio))
        {
          filter.Append(string.Format("Radio LIKE '%{0}%' AND ", FilterParser.Parse(_radio)));
        }

        if (!string.IsNullOrEmpty(_email))
        {
          filter.Append(string.Format("Email LIKE '%{0}%' AND ", FilterParser.Parse(_email)));
        }

        if (!string.IsNullOrEmpty(_site))
        {
          filter.Append(string.Format("Site LIKE '%{0}%' AND ", FilterParser.Parse(_site)));
        }

        // The Cobranca block mirrors the address and contact block above, column for column, with
        // the same substring clauses.
        if (!string.IsNullOrEmpty(_cEPCobranca))
        {
          filter.Append(string.Format("CEPCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_cEPCobranca)));
        }

        if (!string.IsNullOrEmpty(_logradouroCobranca))
        {
          filter.Append(string.Format("LogradouroCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_logradouroCobranca)));
        }

        if (!string.IsNullOrEmpty(_numeroCobranca))
        {
          filter.Append(string.Format("NumeroCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_numeroCobranca)));
        }

        if (!string.IsNullOrEmpty(_complementoCobranca))
        {
          filter.Append(string.Format("ComplementoCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_complementoCobranca)));
        }

        if (!string.IsNullOrEmpty(_bairroCobranca))
        {
          filter.Append(string.Format("BairroCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_bairroCobranca)));
        }

        if (!string.IsNullOrEmpty(_municipioCobranca))
        {
          filter.Append(string.Format("MunicipioCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_municipioCobranca)));
        }

        if (!string.IsNullOrEmpty(_uFCobranca))
        {
          filter.Append(string.Format("UFCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_uFCobranca)));
        }

        if (!string.IsNullOrEmpty(_contatoCobranca))
        {
          filter.Append(string.Format("ContatoCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_contatoCobranca)));
        }

        if (!string.IsNullOrEmpty(_cargoContatoCobranca))
        {
          filter.Append(string.Format("CargoContatoCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_cargoContatoCobranca)));
        }

        if (!string.IsNullOrEmpty(_telefone1CobrancaDDD))
        {
          filter.Append(string.Format("Telefone1CobrancaDDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1CobrancaDDD)));
        }

        if (!string.IsNullOrEmpty(_radioCobranca))
        {
          filter.Append(string.Format("RadioCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_radioCobranca)));
        }

        if (!string.IsNullOrEmpty(_emailCobranca))
        {
          filter.Append(string.Format("EmailCobranca LIKE '%{0}%' AND ", FilterParser.Parse(_emailCobranca)));
        }

        // No % in this format and the next three (Ativo, MatrizFilial, Observacoes, then Leasing
        // further down), so these columns must match the whole parsed value.
        if (!string.IsNullOrEmpty(_ativo))
        {
          filter.Append(string.Format("Ativo LIKE '{0}' AND ", FilterParser.Parse(_ativo)));
        }

        if (!string.IsNullOrEmpty(_matrizFilial))
        {
          filter.Append(string.Format("MatrizFilial LIKE '{0}' AND ", FilterParser.Parse(_matrizFilial)));
        }

        if (!string.IsNullOrEmpty(_observacoes))
        {
          filter.Append(string.Format("Observacoes LIKE '{0}' AND ", FilterParser.Parse(_observacoes)));
        }

        if (!string.IsNullOrEmpty(_nomeFantasia))
        {
          filter.Append(string.Format("NomeFantasia LIKE '%{0}%' AND ", FilterParser.Parse(_nomeFantasia)));
        }

        // Exact Guid comparison, handled the same way as Id at the top.
        if (_principal_GrupoGerencialId != Guid.Empty)
        {
          filter.Append(string.Format("Principal_GrupoGerencialId = '{0}' AND ", _principal_GrupoGerencialId));
        }

        if (!string.IsNullOrEmpty(_grupoGerencialNome))
        {
          filter.Append(string.Format("GrupoGerencialNome LIKE '%{0}%' AND ", FilterParser.Parse(_grupoGerencialNome)));
        }

        if (!string.IsNullOrEmpty(_leasing))
        {
          filter.Append(string.Format("Leasing LIKE '{0}' AND ", FilterParser.Parse(_leasing)));
        }

        if (!string.IsNullOrEmpty(_nomeReferencia))
        {
          filter.Append(string.Format("NomeReferencia LIKE '%{0}%' AND ", FilterParser.Parse(_nomeReferencia)));
        }

        if (!string.IsNullOrEmpty(_telefone1Cobranca))
        {
          filter.Append(string.Format("Telefone1Cobranca LIKE '%{0}%' AND ", FilterParser.Parse(_telefone1Cobranca)));
        }

        if (!string.IsNullOrEmpty(_telefone2CobrancaDDD))
        {
          filter.Append(string.Format("Telefone2CobrancaDDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2CobrancaDDD)));
        }

        if (!string.IsNullOrEmpty(_telefone2Cobranca))
        {
          filter.Append(string.Format("Telefone2Cobranca LIKE '%{0}%' AND ", FilterParser.Parse(_telefone2Cobranca)));
        }

        if (!string.IsNullOrEmpty(_telefone3CobrancaDDD))
        {
          filter.Append(string.Format("Telefone3CobrancaDDD LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3CobrancaDDD)));
        }

        if (!string.IsNullOrEmpty(_telefone3Cobranca))
        {
          filter.Append(string.Format("Telefone3Cobranca LIKE '%{0}%' AND ", FilterParser.Parse(_telefone3Cobranca)));
        }

        // The parentheses keep the OR local. Without them AND, which binds tighter than OR, would
        // split the neighbouring criteria across the two alternatives. The same parsed text fills
        // both {0} slots, and the leading space does not affect the trimming step.
        if (!string.IsNullOrEmpty(_cpfCnpjNomeRazaoSocial))
        {
          filter.Append(string.Format(" ( Nome_RazaoSocial LIKE '%{0}%' OR CPF_CNPJ LIKE '%{0}%' ) AND ", FilterParser.Parse(_cpfCnpjNomeRazaoSocial)));
        }

        // Exact equality with quotes escaped by hand: the text a'b becomes a''b inside the
        // literal. The same is done for the other two Tipo criteria below.
        if (!string.IsNullOrEmpty(_telefone1Tipo))
        {
          filter.Append(string.Format("Telefone1Tipo = '{0}' AND ", _telefone1Tipo.Replace("'", "''")));
        }

        if (!string.IsNullOrEmpty(_telefone2Tipo))
        {
          filter.Append(string.Format("Telefone2Tipo = '{0}' AND ", _telefone2Tipo.Replace("'", "''")));
        }

        if (!string.IsNullOrEmpty(_telefone3Tipo))
        {
          filter.Append(string.Format("Telefone3Tipo = '{0}' AND ", _telefone3Tipo.Replace("'", "''")));
        }

        // Lower bound, inclusive with >=. It keeps any time of day that was typed, so a date alone
        // starts at midnight.
        if (!string.IsNullOrEmpty(_ultimaAlteracaoDataHoraDe))
        {
          DateTime dataDe = DateTime.MinValue;
          // TryParse follows the current culture's day and month order and stores
          // DateTime.MinValue in the out variable when it fails. The MinValue test below therefore
          // doubles as the parse check, and the return value can be ignored.
          DateTime.TryParse(_ultimaAlteracaoDataHoraDe, out dataDe);
          if (dataDe != DateTime.MinValue)
          {
            // The "s" format gives sortable yyyy-MM-ddTHH:mm:ss text with no culture-specific
            // separators, so the literal reads the same on any locale.
            filter.Append(string.Format("UltimaAlteracaoDataHora >= '{0}' AND ", dataDe.ToString("s")));
          }
        }

        if (!string.IsNullOrEmpty(_ultimaAlteracaoDataHoraAte))
        {
          DateTime dataAte = DateTime.MinValue;
          // One day is added only after a successful parse; a failed parse leaves MinValue and no
          // clause. Example: day D with no time parses to midnight of D, becomes midnight of D+1,
          // and the strict less-than keeps every moment of D. A typed time shifts the bound 24
          // hours past that time, since .Date is not applied here.
          if (DateTime.TryParse(_ultimaAlteracaoDataHoraAte, out dataAte))
            dataAte = dataAte.AddDays(1);

          if (dataAte != DateTime.MinValue)
          {
            filter.Append(string.Format("UltimaAlteracaoDataHora < '{0}' AND ", dataAte.ToString("s")));
          }
        }


        // Substring match on the last-change user name.
        if (!string.IsNullOrEmpty(_ultimaAlteracaoUsuario))
        {
          filter.Append(string.Format("UltimaAlteracaoUsuario LIKE '%{0}%' AND ", FilterParser.Parse(_ultimaAlteracaoUsuario)));
        }
        // The entry date matches the whole day it names, whatever its time of day. Text that fails
        // to parse leaves DateTime.MinValue, and no clause is added for it.
        if (!string.IsNullOrEmpty(_entradaDataHora))
        {
          // Unlike the two last-change bounds, .Date drops any typed time before both bounds are
          // built, so D 15:30 still gives the range from D 00:00 up to but not including D+1
          // 00:00. AddDays throws if the parsed day is the last one DateTime can hold.
          DateTime entradaDataHora = DateTime.MinValue;
          DateTime.TryParse(_entradaDataHora, out entradaDataHora);
          if (entradaDataHora != DateTime.MinValue)
          {
            // Both bounds go into one appended string that ends in a single " AND ", so the
            // trimming step treats them as one clause.
            filter.Append(string.Format("EntradaDataHora >= '{0}' AND EntradaDataHora < '{1}' AND ", entradaDataHora.Date.ToString("s"), entradaDataHora.Date.AddDays(1).ToString("s")));
          }
        }


        if (!string.IsNullOrEmpty(_entradaUsuario))
        {
          filter.Append(string.Format("EntradaUsuario LIKE '%{0}%' AND ", FilterParser.Parse(_entradaUsuario)));
        }

        if (!string.IsNullOrEmpty(_nomeIdentificacaoRapida))
        {
          filter.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' AND ", FilterParser.Parse(_nomeIdentificacaoRapida)));
        }
        // Comparing with string.Empty rather than calling IsNullOrEmpty gives the same result
        // here, because the setter never stores null.
        if (_genericFilter != string.Empty)
        {
          // Every % is stripped from the parsed text, so the only wildcards in this group are the
          // ones the formats below write. The cleaned text is shared by all of the OR clauses.
          string genericFilterLocal = FilterParser.Parse(_genericFilter).Replace("%", string.Empty);
          // The group is bracketed so its ORs stay together. Any clauses appended before it end in
          // " AND ", which ANDs the group as a whole with them.
          filter.Append("(");
          filter.Append(string.Format("CPF_CNPJ LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Nome_RazaoSocial LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Situacao LIKE '%{0}%' OR ", genericFilterLocal));
          // Like this one, the Ativo, MatrizFilial, Observacoes and Leasing clauses and the Tipo
          // phone clauses below have no %, so for those columns the generic text must equal the
          // whole value.
          filter.Append(string.Format("ContatoTipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("ContatoTipoDescricao LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("DocumentoTipo LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("DocumentoNumero LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("InscricaoEstadual LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("InscricaoMunicipal LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("CEP LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Logradouro LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Numero LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Complemento LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Bairro LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Municipio LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("UF LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("ContatoNome LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("CargoContato LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1DDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1 LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2DDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2 LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3DDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3 LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Radio LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Email LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Site LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("CEPCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("LogradouroCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("NumeroCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("ComplementoCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("BairroCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("MunicipioCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("UFCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("ContatoCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("CargoContatoCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1CobrancaDDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("RadioCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("EmailCobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Ativo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("MatrizFilial LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Observacoes LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("NomeFantasia LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("GrupoGerencialNome LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Leasing LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("NomeReferencia LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1CobrancaTipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1Cobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2CobrancaTipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2CobrancaDDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2Cobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3CobrancaTipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3CobrancaDDD LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3Cobranca LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone1Tipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone2Tipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("Telefone3Tipo LIKE '{0}' OR ", genericFilterLocal));
          filter.Append(string.Format("UltimaAlteracaoUsuario LIKE '%{0}%' OR ", genericFilterLocal));
          // Here the entry date column is matched as text with LIKE, unlike the dedicated entry
          // date criterion above, which builds a parsed day range.
          filter.Append(string.Format("EntradaDataHora LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(string.Format("EntradaUsuario LIKE '%{0}%' OR ", genericFilterLocal));
          // Every clause in the group, this last one included, ends in " OR ", which the trimming
          // step relies on to close the group.
          filter.Append(string.Format("NomeIdentificacaoRapida LIKE '%{0}%' OR ", genericFilterLocal));
          filter.Append(")");
        }
        // At this point the text is empty, ends in " AND " when no generic group was added, or
        // ends in " OR )" when it was.
        string strFilter = filter.ToString();

        // Removes only the one trailing " AND ". Any non-empty text is longer than five
        // characters, since every clause ends in a five-character connector, so Substring cannot
        // start before the first character. Example: "A AND B AND " becomes "A AND B".
        if (strFilter != string.Empty && strFilter.Substring(strFilter.Length - 5, 5) == " AND ")
        {
          strFilter = strFilter.Remove(strFilter.Length - 5, 5);
        }
        // Remove(Length - 5, 4) deletes " OR " and keeps the closing bracket after it, so "(A OR B
        // OR )" becomes "(A OR B)". The " AND " check above cannot fire in this case, because the
        // text ends in ")".
        if (strFilter != string.Empty && strFilter.Substring(strFilter.Length - 5, 5) == " OR )")
        {
          strFilter = strFilter.Remove(strFilter.Length - 5, 4);
        }
        // The result is cached so Filter returns the same text until the next call; returning the
        // field keeps the return value and the cache identical.
        _filter = strFilter;
        return _filter;
      }
  }
}
