using System;

namespace PrincipalLibrary.Reclamacoes
{
	/// <summary>
	/// Tipos de reclamação: código gravado no banco e texto de exibição. ND não tem código.
	/// </summary>
	public static class ReclamacaoTipoListValue
	{
		public static string GetCodigo(ReclamacaoTipoEnum valor)
		{
			return valor == ReclamacaoTipoEnum.ND ? string.Empty : ((int)valor).ToString();
		}

		public static string GetValor(ReclamacaoTipoEnum valor)
		{
			switch (valor)
			{
				case ReclamacaoTipoEnum.Reclamacao: return "Reclamação";
				case ReclamacaoTipoEnum.Apelacao: return "Apelação";
				default: return string.Empty;
			}
		}

		public static ReclamacaoTipoEnum GetEnum(string codigo)
		{
			foreach (ReclamacaoTipoEnum valor in Enum.GetValues(typeof(ReclamacaoTipoEnum)))
				if (GetCodigo(valor) == (codigo ?? string.Empty).Trim()) return valor;
			return ReclamacaoTipoEnum.ND;
		}
	}
}
