using System;

namespace CoreLibrary
{
    /// <summary>
    /// Tipo de consulta que uma conexão executará.
    /// </summary>
    public enum LogQueryType
    {
        Insert
    }

    /// <summary>
    /// A propriedade não entra no histórico de alterações.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class NotNotifyPropertyChangeAttribute : Attribute { }

    /// <summary>
    /// Dados do usuário autenticado.
    /// </summary>
    public interface IAutenticacaoInfo
    {
        string Login { get; }
        Guid GrupoId { get; }
        Guid EmpresaId { get; }
        Guid OrgaoId { get; }
    }

    /// <summary>
    /// Principal que carrega um identificador de contexto.
    /// </summary>
    public interface IPrincipalContextId { }
}
