using System;
using OtimizaCoreSF;

namespace CoreLibrary.Message
{
    internal static class MessageFactory
    {
        /// <summary>
        /// Mensagem de falha de leitura, com a exceção tratada pelo ExceptionHandlerBlock.
        /// </summary>
        internal static Mensagem Failure(Exception ex)
        {
            Mensagem mensagem = new Mensagem();
            ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            return mensagem;
        }
    }
}
