namespace CoreLibrary.Connector
{
    /// <summary>
    /// Opções de uma consulta: ordenação e número máximo de registros (0 = todos).
    /// </summary>
    public class QueryOptions
    {
        public string OrderBy { get; set; }

        public int Top { get; set; }
    }
}
