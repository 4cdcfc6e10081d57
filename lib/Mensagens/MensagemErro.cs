/*
 * Error texts returned as literals each time they are read. Every one except
 * FalhaAoCarregarPrestadorLote has a {0} slot for string.Format.
 */
namespace Mensagens
{
    public static class MensagemErro
    {
        public static string FalhaAoSalvar => "Falha ao salvar: {0}";
        public static string FalhaAoExcluir => "Falha ao excluir: {0}";
        public static string FalhaAoSalvarEmpresaCnae => "Falha ao salvar o CNAE da empresa: {0}";
        public static string FalhaAoExcluirEmpresaCnae => "Falha ao excluir o CNAE da empresa: {0}";
        public static string FalhaAoSalvarServicoCnae => "Falha ao salvar o serviço do CNAE: {0}";
        public static string FalhaAoExcluirServicoCnae => "Falha ao excluir o serviço do CNAE: {0}";
        /// <summary>
        /// ExceptionHandlerBlock fills the slot with the message of the connection exception's
        /// inner exception, or with the exception's own message when there is no inner one.
        /// </summary>
        public static string ExceptionHandlerBlock_FalhaConexaoComBanco => "Falha de conexão com o banco de dados. {0}";
        public static string FalhaAoCarregarPrestadorLote => "Falha ao carregar o prestador do lote.";
    }
}
