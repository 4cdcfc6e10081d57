/*
 * Alert text, a format string that expects the claim number as {0}.
 */
namespace Mensagens
{
    public static class MensagemAlerta
    {
        public static string Reclamacao_NumeroExistente => "Já existe uma reclamação cadastrada com o número {0}.";
    }
}
