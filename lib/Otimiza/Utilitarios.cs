using System;
using System.Security.Cryptography;
using System.Text;
using Otimiza.Ciphering;

namespace Otimiza
{
    public static class Cryptography
    {
        /// <summary>Hash de mão única da senha: SHA-256 do texto em UTF-8, em Base64.</summary>
        public static string EncodePassword(string password)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }
    }

    /// <summary>Cifra reversível por chave de texto (AES), em Base64.</summary>
    public static class CryptUtil
    {
        public static string Criptografar(string key, string plainText)
        {
            return AES.Encrypt(plainText, key, AES.AESCryptographyLevel.AES128Bits);
        }

        public static string Descriptografar(string key, string cipherText)
        {
            return AES.Decrypt(cipherText, key, AES.AESCryptographyLevel.AES128Bits);
        }
    }

    /// <summary>Forma curta (22 caracteres, Base64 própria para URL) de um Guid.</summary>
    [Serializable]
    public struct ShortGuid
    {
        private readonly string _value;

        private ShortGuid(Guid guid)
        {
            _value = Convert.ToBase64String(guid.ToByteArray()).Replace('/', '_').Replace('+', '-').Substring(0, 22);
        }

        public static ShortGuid New(Guid guid)
        {
            return new ShortGuid(guid);
        }

        public override string ToString()
        {
            return _value;
        }
    }

    public static class MaskedString
    {
        /// <summary>Mantém só letras e dígitos: "(11)" vira "11", "123.456.789-01" vira "12345678901".</summary>
        public static string RemoveMask(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
                if (char.IsLetterOrDigit(c)) sb.Append(c);
            return sb.ToString();
        }

        /// <summary>Aplica a máscara cujo número de '#' é igual ao tamanho do valor; sem máscara que sirva, devolve o valor.</summary>
        public static string RenderMask(string value, params string[] masks)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            foreach (string mask in masks)
            {
                if (mask.Split('#').Length - 1 != value.Length)
                    continue;
                var sb = new StringBuilder();
                int i = 0;
                foreach (char c in mask)
                    sb.Append(c == '#' ? value[i++] : c);
                return sb.ToString();
            }
            return value;
        }
    }

    public static class Validations
    {
        public static bool CnpjValid(string cnpj)
        {
            return OtimizaCsla.Validation.Rules.CnpjValido(cnpj);
        }
    }
}

namespace Otimiza.Csla
{
    internal static class NamespaceCsla { }
}

namespace Otimiza.Csla.DAL
{
    internal static class NamespaceDal { }
}

namespace Otimiza.Common.Data
{
    internal static class NamespaceData { }
}
