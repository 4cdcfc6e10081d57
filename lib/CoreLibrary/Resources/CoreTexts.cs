/*
 * Fixed Portuguese texts for the core library. ProcedureNaoInformada is a format string that takes
 * two arguments and ViewNaoInformada takes one, so both need string.Format.
 */
namespace CoreLibrary.Resources
{
    internal static class CoreTexts
    {
        internal const string NenhumServidorDisponivel = "Não foi possível encontrar nenhum servidor de banco de dados disponível";
        internal const string ProcedureNaoInformada = "Procedure '{0}' não informada no atributo Procedures de {1}";
        internal const string ViewNaoInformada = "Atributo View não informado em {0}";
    }
}
