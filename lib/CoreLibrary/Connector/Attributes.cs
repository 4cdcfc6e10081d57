using System;

namespace CoreLibrary.Connector
{
    /// <summary>
    /// View de onde os objetos são lidos.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ViewAttribute : Attribute
    {
        public ViewAttribute(string viewName)
        {
            ViewName = viewName;
        }

        public string ViewName { get; private set; }
    }

    /// <summary>
    /// Procedures de inclusão, leitura, alteração e exclusão.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ProceduresAttribute : Attribute
    {
        public string Add { get; set; }
        public string Get { get; set; }
        public string Update { get; set; }
        public string Delete { get; set; }
    }

    /// <summary>
    /// A propriedade não é lida da view nem enviada às procedures.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class IgnoreAttribute : Attribute { }

    /// <summary>
    /// Chave primária, parâmetro da procedure de exclusão.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class PrimaryKeyAttribute : Attribute { }

    /// <summary>
    /// A propriedade é lida da view mas não é enviada à inclusão nem à alteração.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class GetOnlyAttribute : Attribute { }

    /// <summary>
    /// Tamanho máximo do texto, validado como regra de negócio.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class StringMaxLengthAttribute : Attribute
    {
        public StringMaxLengthAttribute(int maxLength)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; private set; }

        public string ErrorMessage { get; set; }
    }
}
