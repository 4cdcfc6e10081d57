/*
 * Format strings for missing records, invalid objects and null arguments, each taking its detail
 * as {0}.
 */
namespace OtimizaCoreSF
{
    public static class MensagemErroSF
    {
        public static string RegistroNaoEncontrado => "Registro não encontrado: {0}.";
        public static string ObjetoNaoValido => "O objeto não é válido: {0}";
    }

    public static class MensagemDefeitoSF
    {
        public static string ArgumentoNulo => "Argumento nulo. {0}";
    }
}
