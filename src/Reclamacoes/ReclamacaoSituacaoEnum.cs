/*
 * Serializable status codes for a Reclamacao, with ND as zero.
 */
using System;
using Csla;

namespace PrincipalLibrary.Reclamacoes
{
    [Serializable()]
    public enum ReclamacaoSituacaoEnum
    {
        ND = 0,
        Aberto = 1,
        Concluido = 2,
        Cancelado = 3
    }
}
