using System;

namespace OtimizaCsla
{
    public interface ISearchBase
    {
        string GetFilter();
    }

    /// <summary>
    /// Prepara textos do usuário para filtros e ordenações montados em SQL: aspas simples são duplicadas.
    /// </summary>
    public static class FilterParser
    {
        public static string Parse(string text)
        {
            return text == null ? string.Empty : text.Replace("'", "''");
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(format, Array.ConvertAll(args, a => (object)Parse(Convert.ToString(a))));
        }
    }
}
