using System;
using Csla.Validation;

namespace OtimizaCsla.Validation
{
    public static class Rules
    {
        /// <summary>
        /// CPF (11 dígitos) ou CNPJ (14 dígitos) com dígitos verificadores válidos; aceita máscara e valor vazio.
        /// </summary>
        public static bool CpfCnpjValidate(object target, RuleArgs e)
        {
            object value = target.GetType().GetProperty(e.PropertyName).GetValue(target, null);
            string text = value == null ? string.Empty : value.ToString();
            if (text.Trim().Length == 0 || CpfValido(text) || CnpjValido(text))
                return true;
            e.Description = "O CPF/CNPJ informado não é válido";
            return false;
        }

        internal static string Digitos(string text)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in text ?? string.Empty)
                if (char.IsDigit(c)) sb.Append(c);
            return sb.ToString();
        }

        internal static bool CpfValido(string text)
        {
            string d = Digitos(text);
            if (d.Length != 11 || new string(d[0], 11) == d) return false;
            return d[9] - '0' == Digito(d, 9, 11) && d[10] - '0' == Digito(d, 10, 11);
        }

        internal static bool CnpjValido(string text)
        {
            string d = Digitos(text);
            if (d.Length != 14 || new string(d[0], 14) == d) return false;
            return d[12] - '0' == Digito(d, 12, 9) && d[13] - '0' == Digito(d, 13, 9);
        }

        /// <summary>
        /// Dígito verificador (módulo 11) dos primeiros count dígitos, com pesos 2, 3... maxWeight da direita
        /// para a esquerda, recomeçando em 2 depois de maxWeight.
        /// </summary>
        static int Digito(string d, int count, int maxWeight)
        {
            int sum = 0;
            for (int i = 0; i < count; i++) sum += (d[i] - '0') * (2 + (count - 1 - i) % (maxWeight - 1));
            int r = sum % 11;
            return r < 2 ? 0 : 11 - r;
        }
    }
}
