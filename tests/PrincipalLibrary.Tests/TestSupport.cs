using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using PrincipalLibrary.Autenticacoes;
using PrincipalLibrary.Security;
using PrincipalLibrary.Usuarios;

namespace PrincipalLibrary.Tests
{
    /// <summary>Plain SQL for the rows that only other systems write, and reads the library offers no way to make.</summary>
    internal static class Banco
    {
        public static object Executar(string database, string sql, params object[] valores)
        {
            using (var cn = new SqlConnection(ConfigurationManager.ConnectionStrings[database].ConnectionString))
            using (var cm = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < valores.Length; i++)
                    cm.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                cn.Open();
                return cm.ExecuteScalar();
            }
        }

        /// <summary>Runs a block with a second server of the database in the .config (the same one again), as "all servers" mode reads it.</summary>
        public static void ComSegundoServidor(string database, Action acao)
        {
            var conexoes = ConfigurationManager.ConnectionStrings;
            conexoes.Add(new ConnectionStringSettings(database + "2", conexoes[database].ConnectionString));
            try { acao(); }
            finally { conexoes.Remove(database + "2"); }
        }
    }

    /// <summary>Valid Brazilian documents and a logged-in user, made through the library itself.</summary>
    internal static class Dados
    {
        private static readonly Random Aleatorio = new Random();

        public static string NovoCpf() { return ComDigitos(Numeros(9), new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 }, new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 }); }

        public static string NovoCnpj() { return ComDigitos(Numeros(8) + "0001", new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }); }

        private static string Numeros(int n)
        {
            lock (Aleatorio)
            {
                var s = "";
                for (int i = 0; i < n; i++) s += Aleatorio.Next(10);
                return s;
            }
        }

        private static string ComDigitos(string baseNumero, int[] pesos1, int[] pesos2)
        {
            baseNumero += Digito(baseNumero, pesos1);
            return baseNumero + Digito(baseNumero, pesos2);
        }

        private static int Digito(string numero, int[] pesos)
        {
            int soma = 0;
            for (int i = 0; i < pesos.Length; i++) soma += (numero[i] - '0') * pesos[i];
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        /// <summary>Saves a user, gives it a password and a login record (with a profile whose rows in
        /// Principal_PerfisPermissoes are its roles), and logs in with them.</summary>
        public static Usuario Entrar(string senha = "segredo1", bool administrador = false, Guid perfilId = default(Guid))
        {
            var usuario = Usuario.New();
            usuario.Nome = "Usuário " + Numeros(6);
            usuario.Funcao = "Analista";
            usuario.Cpf = NovoCpf();
            usuario.DataCriacao = DateTime.Today;
            usuario.Ativo = true;
            usuario = usuario.Save();

            var alterarSenha = UsuarioAlterarSenha.New(usuario.Id);
            alterarSenha.SenhaAtual = senha;
            alterarSenha.NovaSenha = senha;
            alterarSenha.NovaSenhaConfirmacao = senha;
            alterarSenha.Save();

            var autenticacao = Autenticacao.New();
            autenticacao.UsuarioId = usuario.Id;
            autenticacao.Login = "login" + Numeros(8);
            autenticacao.PerfilId = perfilId;
            autenticacao.AlterarSenha(senha);
            autenticacao.AlterarConfirmarSenha(senha);
            autenticacao.Save();

            if (administrador)
                Banco.Executar("Principal", "UPDATE dbo.Principal_Usuarios SET Administrador = 1 WHERE Id = @p0", usuario.Id);
            if (!Principal.RealizarLogin(autenticacao.Login, senha))
                throw new InvalidOperationException("login failed for " + autenticacao.Login);
            return usuario;
        }
    }

    /// <summary>Runs a block under pt-BR, the culture the library's date texts (dd/MM/yyyy) are written and parsed in.</summary>
    internal sealed class CulturaBrasileira : IDisposable
    {
        private readonly CultureInfo _anterior = Thread.CurrentThread.CurrentCulture;

        public CulturaBrasileira() { Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR"); }

        public void Dispose() { Thread.CurrentThread.CurrentCulture = _anterior; }
    }
}
