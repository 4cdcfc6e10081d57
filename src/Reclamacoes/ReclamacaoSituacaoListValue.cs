using System;

namespace PrincipalLibrary.Reclamacoes
{
	/// <summary>
	/// Situações da reclamação: código gravado no banco e texto de exibição. ND não tem código.
	/// </summary>
	public static class ReclamacaoSituacaoListValue
	{
		/// <summary>
		/// Values other than ND are stored as their integer written as text; ND is stored as the
		/// empty string.
		/// </summary>
		public static string GetCodigo(ReclamacaoSituacaoEnum valor)
		{
			return valor == ReclamacaoSituacaoEnum.ND ? string.Empty : ((int)valor).ToString();
		}

		public static string GetValor(ReclamacaoSituacaoEnum valor)
		{
			switch (valor)
			{
				case ReclamacaoSituacaoEnum.Aberto: return "Aberto";
				case ReclamacaoSituacaoEnum.Concluido: return "Concluído";
				case ReclamacaoSituacaoEnum.Cancelado: return "Cancelado";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// The code is trimmed and null counts as empty, so a null, blank or unknown code gives ND.
		/// </summary>
		public static ReclamacaoSituacaoEnum GetEnum(string codigo)
		{
			foreach (ReclamacaoSituacaoEnum valor in Enum.GetValues(typeof(ReclamacaoSituacaoEnum)))
				if (GetCodigo(valor) == (codigo ?? string.Empty).Trim()) return valor;
			return ReclamacaoSituacaoEnum.ND;
		}
	}
}
