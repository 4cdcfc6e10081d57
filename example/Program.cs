/*
 * Runs one pass through PrincipalLibrary as a host program would: it saves a group, then a
 * company, a user, a password change and a login record that all hang off the saved group and
 * user, tries to log in, saves one contact and lists the group's contacts, and finally prints the
 * message of a contact save expected to fail. Each step after the group uses an Id from an earlier
 * saved object, so the order of the steps matters.
 */
using System;
using OtimizaCoreSF;
using PrincipalLibrary.Autenticacoes;
using PrincipalLibrary.Contatos;
using PrincipalLibrary.GruposGerenciais;
using PrincipalLibrary.Security;
using PrincipalLibrary.UnidadesOrganizacionais;
using PrincipalLibrary.Usuarios;

// What a host program does with PrincipalLibrary: a group, a company, a user who logs in,
// a contact saved and listed, and a save that the library refuses.
internal static class Program
{
    /// <summary>
    /// Returns 0 only when every step before it succeeded, because a failed TrySave passed to
    /// Verificar throws out of Main.
    /// </summary>
    private static int Main()
    {
        var grupo = GrupoGerencial.New();
        grupo.Nome = "Grupo Exemplo";
        grupo.NomeIdentificacaoRapida = "Exemplo";
        // The object Save returns replaces grupo, and its Id is what the company and the contacts
        // are tied to.
        grupo = grupo.Save();

        var empresa = UnidadeOrganizacional.New(grupo.Id);
        empresa.NomeRazaoSocial = "Empresa Exemplo Ltda";
        empresa.CpfCnpj = "11.222.333/0001-81";
        empresa.Cep = "01001000";
        empresa.Logradouro = "Praça da Sé";
        empresa.Numero = "1";
        empresa.Bairro = "Sé";
        empresa.Municipio = "São Paulo";
        empresa.Uf = "SP";
        empresa.NomeIdentificacaoRapida = "Exemplo";
        empresa.DataCadastro = DateTime.Today;
        Verificar(UnidadeOrganizacional.TrySave(ref empresa));

        var usuario = Usuario.New();
        usuario.Nome = "Maria Exemplo";
        usuario.Funcao = "Gerente";
        usuario.Cpf = "52998224725";
        usuario.DataCriacao = DateTime.Today;
        usuario.Ativo = true;
        usuario = usuario.Save();

        // Built from usuario.Id, so the user must be saved first.
        var senha = UsuarioAlterarSenha.New(usuario.Id);
        senha.SenhaAtual = "inicial";
        senha.NovaSenha = "segredo1";
        senha.NovaSenhaConfirmacao = "segredo1";
        Verificar(UsuarioAlterarSenha.TrySave(ref senha));

        var autenticacao = Autenticacao.New();
        autenticacao.UsuarioId = usuario.Id;
        autenticacao.Login = "maria";
        // The password is set through methods, not properties, and the confirmation must be set as
        // well before TrySave.
        autenticacao.AlterarSenha("segredo1");
        autenticacao.AlterarConfirmarSenha("segredo1");
        Verificar(Autenticacao.TrySave(ref autenticacao));

        // Uses the login and password saved just above.
        Console.WriteLine("Login de maria: " + (Principal.RealizarLogin("maria", "segredo1") ? "aceito" : "recusado"));

        var contato = Contato.New(grupo.Id);
        contato.CpfCnpj = "11.444.777/0001-61";
        contato.NomeRazaoSocial = "Cliente Exemplo S/A";
        Verificar(Contato.TrySave(ref contato));

        Console.WriteLine("Contatos do grupo " + grupo.Nome + ":");
        foreach (var c in ContatoViewListInfo.Get(grupo.Id))
            Console.WriteLine("  " + c.CpfCnpj + " - " + c.NomeRazaoSocial);

        var invalido = Contato.New(grupo.Id);
        invalido.CpfCnpj = "123.456.789-00";
        invalido.NomeRazaoSocial = "Documento Inválido";
        // Reads Exception straight from the returned Mensagem, which assumes this save fails and
        // carries an exception.
        Console.WriteLine("Contato com CPF inválido: " + Contato.TrySave(ref invalido).Exception.Message);
        return 0;
    }

    /// <summary>
    /// Turns a failed Mensagem into its exception, so the program stops at the first failing step.
    /// </summary>
    private static void Verificar(Mensagem mensagem)
    {
        if (!mensagem.Sucesso)
            throw mensagem.Exception;
    }
}
