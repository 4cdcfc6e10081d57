using System;
using Csla;

namespace PrincipalLibrary.Reclamacoes
{
	/// <summary>
	/// Lista de situações da reclamação: código gravado no banco (chave) e texto de exibição (valor). ND não tem código.
	/// </summary>
	[Serializable]
	public class ReclamacaoSituacaoListValue : NameValueListBase<string, string>
	{
		private ReclamacaoSituacaoListValue() { }

		public static ReclamacaoSituacaoListValue Get()
		{
			return DataPortal.Fetch<ReclamacaoSituacaoListValue>(new FilterCriteria());
		}

		public static ReclamacaoSituacaoListValue Get(string initialValue)
		{
			return DataPortal.Fetch<ReclamacaoSituacaoListValue>(new FilterCriteria(initialValue));
		}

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

		public static ReclamacaoSituacaoEnum GetEnum(string codigo)
		{
			foreach (ReclamacaoSituacaoEnum valor in Enum.GetValues(typeof(ReclamacaoSituacaoEnum)))
				if (GetCodigo(valor) == (codigo ?? string.Empty).Trim()) return valor;
			return ReclamacaoSituacaoEnum.ND;
		}

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			RaiseListChangedEvents = false;
			IsReadOnly = false;
			if (criteria.InitialValueEnabled) Add(new NameValuePair(string.Empty, criteria.InitialValue));
			foreach (ReclamacaoSituacaoEnum valor in Enum.GetValues(typeof(ReclamacaoSituacaoEnum)))
				if (valor != ReclamacaoSituacaoEnum.ND) Add(new NameValuePair(GetCodigo(valor), GetValor(valor)));
			IsReadOnly = true;
			RaiseListChangedEvents = true;
		}

		[Serializable]
		private class FilterCriteria
		{
			public string InitialValue = string.Empty;
			public bool InitialValueEnabled = false;

			public FilterCriteria(string initialValue)
			{
				this.InitialValue = initialValue;
				this.InitialValueEnabled = true;
			}

			public FilterCriteria() { }
		}
	}
}
