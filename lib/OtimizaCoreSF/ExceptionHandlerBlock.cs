/*
 * Turns an exception into a failed Mensagem, and all four entry points behave the same way. Catch
 * strips nested TargetInvocationException layers to reach the real error. A
 * Csla.DatabaseConnectionException gets the connection-failure text with its inner message, and
 * any other exception keeps its own message.
 */
using System;
using System.Reflection;
using Mensagens;

namespace OtimizaCoreSF
{
    public static class ExceptionHandlerBlock
    {
        public static void CatchGetBlock(Exception ex, ref Mensagem m) { m = Catch(ex); }
        public static void CatchNewBlock(Exception ex, ref Mensagem m) { m = Catch(ex); }
        public static void CatchSaveBlock(Exception ex, ref Mensagem m) { m = Catch(ex); }
        public static void CatchDeleteBlock(Exception ex, ref Mensagem m) { m = Catch(ex); }

        static Mensagem Catch(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            if (ex is Csla.DatabaseConnectionException)
            {
                string texto = string.Format(MensagemErro.ExceptionHandlerBlock_FalhaConexaoComBanco, (ex.InnerException ?? ex).Message);
                return new Mensagem(texto, new Exception(texto, ex));
            }
            return new Mensagem(ex.Message, ex);
        }
    }
}
