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
            object[] parsed = new object[args == null ? 0 : args.Length];
            for (int i = 0; i < parsed.Length; i++)
                parsed[i] = Parse(args[i] == null ? null : Convert.ToString(args[i]));
            return string.Format(format, parsed);
        }
    }
}
