/*
 * Reads the e-mail settings from an empty table and again after one row is inserted. It checks the
 * difference between an optional read and a required read, and that each column is mapped.
 */
using System;
using Xunit;

namespace PrincipalLibrary.Tests.ParametrosEmail
{
    using PrincipalLibrary.ParametrosEmail;

    [Collection("Database")]
    public class ParametroEmailTests
    {
        [Fact]
        public void LerParametrosSemRegistroEComRegistro()
        {
            // Emptying the table first makes the outcome not depend on rows left by earlier runs.
            Banco.Executar("Principal", "DELETE FROM dbo.Principal_ParametrosEmail");
            // With no row, the plain read still succeeds, returning an object without data.
            // Passing true makes a missing row a failure instead.
            Assert.True(ParametroEmail.TryGet(out ParametroEmail parametros).Sucesso);
            Assert.False(parametros.HasData);
            Assert.False(ParametroEmail.TryGet(out parametros, true).Sucesso);

            var id = Guid.NewGuid();
            Banco.Executar("Principal", "INSERT INTO dbo.Principal_ParametrosEmail (Id, EmailDestinatarioPadrao, EmailRemetente, Senha, ServidorSmtp, Porta, EnableSsl, CriadoDataHora) " +
                "VALUES (@p0, 'sac@empresa.com.br', 'nao-responda@empresa.com.br', 'smtp-pass', 'smtp.empresa.com.br', 465, 1, @p1)", id, DateTime.Today);

            Assert.True(ParametroEmail.TryGet(out parametros, true).Sucesso);
            Assert.Equal(id, parametros.Id);
            Assert.Equal("sac@empresa.com.br", parametros.EmailDestinatarioPadrao);
            Assert.Equal("nao-responda@empresa.com.br", parametros.EmailRemetente);
            Assert.Equal("smtp-pass", parametros.Senha);
            Assert.Equal("smtp.empresa.com.br", parametros.ServidorSmtp);
            Assert.Equal(465, parametros.Porta);
            Assert.True(parametros.EnableSsl);
            // NomeUsuario is not inserted, and the unset column comes back as an empty string.
            Assert.Equal("", parametros.NomeUsuario);
            Assert.Equal(DateTime.Today, parametros.CriadoDataHora);
        }
    }
}
