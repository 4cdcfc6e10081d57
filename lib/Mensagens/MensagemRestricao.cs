/*
 * Portuguese restriction messages for rejected authentication input, duplicate records and
 * deletions blocked by a dependent record. The Autenticacao and IX_ properties return fixed
 * literals, and every FK_ property builds its text through EmUso, so only the place name differs
 * between them. All members are get-only expression-bodied properties, so each read builds the
 * string again and nothing is cached.
 */
namespace Mensagens
{
    public static class MensagemRestricao
    {
        /// <summary>
        /// Wraps the place name in the shared deletion-blocked sentence. For example,
        /// EmUso("Contratos") gives "O registro não pode ser excluído, pois está sendo utilizado em
        /// Contratos.". A null name would be concatenated as empty text, but every caller here
        /// passes a literal.
        /// </summary>
        static string EmUso(string onde) { return "O registro não pode ser excluído, pois está sendo utilizado em " + onde + "."; }

        /// <summary>
        /// These four texts have no placeholders and are returned unchanged.
        /// </summary>
        public static string AutenticacaoUsuarioJaCadastrada => "Já existe uma autenticação cadastrada para este usuário.";
        public static string AutenticacaoLoginJaCadastrado => "Já existe uma autenticação cadastrada com este login.";
        public static string AutenticacaoLoginNaoInformado => "O login não foi informado.";
        public static string AutenticacaoSenhaNaoInformada => "A senha não foi informada.";
        /// <summary>
        /// This text and the next have a {0} slot, so a caller must pass them through string.Format
        /// with the conflicting name or CPF/CNPJ. Shown raw, they would display the braces.
        /// </summary>
        public static string IX_Principal_TiposTelefone_Nome => "Já existe um tipo de telefone cadastrado com o nome '{0}'.";
        public static string IX_Principal_UnidadesOrganizacionais_CpfCnpj => "Já existe uma unidade organizacional cadastrada com o CPF/CNPJ '{0}'.";
        /// <summary>
        /// These two have no slot and do not name the conflicting values, so they need no
        /// formatting.
        /// </summary>
        public static string IX_Financeiro_EmpresaCnae_CodigoCnae_CodigoCnaeDescricao_UnidadeOrganizacionalId => "Já existe um CNAE cadastrado com este código e descrição para esta empresa.";
        public static string IX_Financeiro_EmpresaCnaeServicos_CnaeId_Codigo_Descricao => "Já existe um serviço cadastrado com este código e descrição para este CNAE.";

        /// <summary>
        /// From here on, each property only chooses the label handed to EmUso. The property name
        /// itself never appears in the text.
        /// </summary>
        public static string FK_Financeiro_Boletos_Principal_Contatos => EmUso("Boletos");
        public static string FK_Financeiro_Contas_Principal_UnidadesOrganizacionais => EmUso("Contas");
        /// <summary>
        /// Four different properties produce the same "Contratos" text, so the message alone does
        /// not tell which relation blocked the deletion.
        /// </summary>
        public static string FK_Financeiro_Contratos_Financeiro_EmpresaCnae => EmUso("Contratos");
        public static string FK_Financeiro_Contratos_Financeiro_EmpresaCnaeServicos => EmUso("Contratos");
        public static string FK_Financeiro_Contratos_Principal_Contatos => EmUso("Contratos");
        public static string FK_Financeiro_Contratos_Principal_UnidadesOrganizacionais => EmUso("Contratos");
        /// <summary>
        /// The label is a readable name with spaces and accents, such as "Documentos Tipos", rather
        /// than a copy of the property name.
        /// </summary>
        public static string FK_Financeiro_DocumentosTipos_Principal_GruposGerenciais => EmUso("Documentos Tipos");
        public static string FK_Financeiro_EmpresaCnae_Principal_UnidadesOrganizacionais => EmUso("Empresa CNAE");
        public static string FK_Financeiro_Mensagens_Principal_GruposGerenciais => EmUso("Mensagens");
        public static string FK_Financeiro_PagamentosPeriodicos_Principal_Contatos => EmUso("Pagamentos Periódicos");
        public static string FK_Financeiro_ParametrosData_Principal_GruposGerenciais => EmUso("Parâmetros Data");
        public static string FK_Financeiro_Parametros_Principal_GruposGerenciais => EmUso("Parâmetros");
        /// <summary>
        /// These four share a prefix, but each gives its own conciliation label, so their texts
        /// stay distinct.
        /// </summary>
        public static string FK_Financeiro_Principal_GruposGerenciais_ConciliacaoAutomaticaRegras => EmUso("Regras de Conciliação Automática");
        public static string FK_Financeiro_Principal_GruposGerenciais_ConciliacaoCondicoesAgrupamento => EmUso("Condições de Agrupamento da Conciliação");
        public static string FK_Financeiro_Principal_GruposGerenciais_ConciliacaoCriacaoLancamentos => EmUso("Criação de Lançamentos da Conciliação");
        public static string FK_Financeiro_Principal_GruposGerenciais_ParametrosConciliacao => EmUso("Parâmetros de Conciliação");
        public static string FK_Financeiro_RecebimentosPeriodicos_Principal_Contatos => EmUso("Recebimentos Periódicos");
        public static string FK_Financeiro_Transferencias_Principal_GruposGerenciais => EmUso("Transferências");
        /// <summary>
        /// This returns the same "Transferências" text as the property above.
        /// </summary>
        public static string FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais_UnidadeOrganizacional => EmUso("Transferências");
        public static string FK_Nfse_NfseConfig_Principal_UnidadesOrganizacionais => EmUso("Nfse Config");
        public static string FK_Principal_Cargos_Principal_GruposGerenciais => EmUso("Cargos");
        public static string FK_Principal_Contatos_Principal_GruposGerenciais => EmUso("Contatos");
        public static string FK_Principal_DocumentosPadroes_Principal_GruposGerenciais => EmUso("Documentos Padrões");
        /// <summary>
        /// This property, the next two and
        /// FK_Principal_Principal_GruposGerenciais_UnidadesOrganizacionais all produce the "Grupos
        /// Gerenciais" sentence.
        /// </summary>
        public static string FK_Principal_GruposGerenciai_Principal_Contatos => EmUso("Grupos Gerenciais");
        public static string FK_Principal_GruposGerenciais_Principal_Contatos => EmUso("Grupos Gerenciais");
        public static string FK_Principal_GruposGerenciais_Principal_TiposTelefone => EmUso("Grupos Gerenciais");
        /// <summary>
        /// "Indicações" and "Tipos Indicação" each appear here and again in the SIVPP block, with
        /// identical texts.
        /// </summary>
        public static string FK_Principal_Indicacoes_Principal_UnidadesOrganizacionais => EmUso("Indicações");
        public static string FK_Principal_OrdensServicos_Principal_UnidadesOrganizacionais => EmUso("Ordens Serviços");
        public static string FK_Principal_ParametrosGlobais_Principal_UnidadesOrganizacionais => EmUso("Parâmetros Globais");
        public static string FK_Principal_Principal_GruposGerenciais_UnidadesOrganizacionais => EmUso("Grupos Gerenciais");
        public static string FK_Principal_ResponsaveisInspecao_Principal_UnidadesOrganizacionais => EmUso("Responsáveis Inspeção");
        public static string FK_Principal_TiposIndicacao_Principal_UnidadesOrganizacionais => EmUso("Tipos Indicação");
        public static string FK_Principal_TiposTelefone_Principal_GruposGerenciais => EmUso("Tipos Telefone");
        /// <summary>
        /// Both of these properties report "Unidades Organizacionais".
        /// </summary>
        public static string FK_Principal_UnidadesOrganizacionais_Financeiro_EmpresaCnae => EmUso("Unidades Organizacionais");
        public static string FK_Principal_UnidadesOrganizacionais_Principal_GruposGerenciais => EmUso("Unidades Organizacionais");
        /// <summary>
        /// In the SIVPP block below, every name ends in UnidadesOrganizacionais except Funcoes and
        /// OrdensServicoContato, and each label in the block is distinct.
        /// </summary>
        public static string FK_SIVPP_Areas_Principal_UnidadesOrganizacionais => EmUso("Áreas");
        public static string FK_SIVPP_CIPPSegundasVias_Principal_UnidadesOrganizacionais => EmUso("CIPP Segundas Vias");
        public static string FK_SIVPP_CIVSegundasVias_Principal_UnidadesOrganizacionais => EmUso("CIV Segundas Vias");
        public static string FK_SIVPP_CheckList_Principal_UnidadesOrganizacionais => EmUso("Check List");
        public static string FK_SIVPP_ControlesCIPP_Principal_UnidadesOrganizacionais => EmUso("Controles CIPP");
        public static string FK_SIVPP_ControlesCIV_Principal_UnidadesOrganizacionais => EmUso("Controles CIV");
        public static string FK_SIVPP_ControlesFilme_Principal_UnidadesOrganizacionais => EmUso("Controles Filme");
        public static string FK_SIVPP_ControlesLacre_Principal_UnidadesOrganizacionais => EmUso("Controles Lacre");
        public static string FK_SIVPP_ControlesNumerosEquipamento_Principal_UnidadesOrganizacionais => EmUso("Controles Números Equipamento");
        public static string FK_SIVPP_DadosRNCCIPP_Principal_UnidadesOrganizacionais => EmUso("Dados RNCCIPP");
        public static string FK_SIVPP_DadosRNCCIV_Principal_UnidadesOrganizacionais => EmUso("Dados RNCCIV");
        public static string FK_SIVPP_DocumentosAnexos_Principal_UnidadesOrganizacionais => EmUso("Documentos Anexos");
        public static string FK_SIVPP_DocumentosPendenteEnvio_Principal_UnidadesOrganizacionais => EmUso("Documentos Pendente Envio");
        public static string FK_SIVPP_EmpresasDadosInmetro_Principal_UnidadesOrganizacionais => EmUso("Empresas Dados Inmetro");
        public static string FK_SIVPP_Equipamentos_Principal_UnidadesOrganizacionais => EmUso("Equipamentos");
        public static string FK_SIVPP_FotosManual_Principal_UnidadesOrganizacionais => EmUso("Fotos Manual");
        public static string FK_SIVPP_Funcoes_Principal_GruposGerenciais => EmUso("Funções");
        public static string FK_SIVPP_Indicacoes_Principal_UnidadesOrganizacionais => EmUso("Indicações");
        public static string FK_SIVPP_ModelosNotasFiscais_Principal_UnidadesOrganizacionais => EmUso("Modelos Notas Fiscais");
        public static string FK_SIVPP_OrdensServicoContato_Principal_Contatos => EmUso("Ordens Serviço Contato");
        /// <summary>
        /// Here the label rewords the name, so ParamNotaFiscal becomes "Parâmetros de Nota Fiscal".
        /// </summary>
        public static string FK_SIVPP_ParamNotaFiscal_Principal_UnidadesOrganizacionais => EmUso("Parâmetros de Nota Fiscal");
        public static string FK_SIVPP_ParametrosFotos_Principal_UnidadesOrganizacionais => EmUso("Parâmetros Fotos");
        public static string FK_SIVPP_Parametros_AlterData_Principal_UnidadesOrganizacionais => EmUso("Parâmetros AlterData");
        public static string FK_SIVPP_Relatorios_Principal_UnidadesOrganizacionais => EmUso("Relatórios");
        public static string FK_SIVPP_TiposIndicacao_Principal_UnidadesOrganizacionais => EmUso("Tipos Indicação");
        /// <summary>
        /// This gives the same string as the SivWin property at the end of the class.
        /// </summary>
        public static string FK_SIVPP_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais => EmUso("Dados Adicionais das Unidades Organizacionais");
        public static string FK_SIVPP_Usuarios_Principal_UnidadesOrganizacionais => EmUso("Usuários");
        public static string FK_SIVPP_Veiculos_Principal_UnidadesOrganizacionais => EmUso("Veículos");
        public static string FK_Servicos_Contatos => EmUso("Serviços");
        /// <summary>
        /// This matches the SIVPP DadosAdicionais text exactly, so the two cannot be told apart by
        /// their message.
        /// </summary>
        public static string FK_SivWin_UnidadesOrganizacionais_DadosAdicionais_Principal_UnidadesOrganizacionais => EmUso("Dados Adicionais das Unidades Organizacionais");
    }
}
