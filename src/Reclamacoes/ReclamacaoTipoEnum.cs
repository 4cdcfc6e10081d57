/*
 * Reclamacao type codes; ND implicitly takes 0, the others 1 and 2.
 */
namespace PrincipalLibrary.Reclamacoes
{
    public enum ReclamacaoTipoEnum
    {
        ND,
        Reclamacao = 1,
        Apelacao = 2
    }
}
