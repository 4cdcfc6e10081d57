/*
 * Result of an operation. The parameterless constructor gives a success with empty text, and the
 * text constructors give a failure whose Exception is never null. CatchGetBlock copies the fields
 * of the Mensagem built by ExceptionHandlerBlock into this instance, because the ref assignment
 * alone only replaces the local variable.
 */
using System;

namespace OtimizaCoreSF
{
    [Serializable]
    public class Mensagem
    {
        public Mensagem()
        {
            Sucesso = true;
            Texto = string.Empty;
        }

        public Mensagem(string texto) : this(texto, null) { }

        internal Mensagem(string texto, Exception exception)
        {
            Sucesso = false;
            Texto = texto ?? string.Empty;
            Exception = exception ?? new Exception(Texto);
        }

        public bool Sucesso { get; private set; }
        public string Texto { get; private set; }
        public Exception Exception { get; private set; }

        public void CatchGetBlock(Exception ex)
        {
            Mensagem m = this;
            ExceptionHandlerBlock.CatchGetBlock(ex, ref m);
            Sucesso = m.Sucesso;
            Texto = m.Texto;
            Exception = m.Exception;
        }

        public override string ToString()
        {
            return Texto;
        }
    }
}
