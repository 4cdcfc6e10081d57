using System;
using Csla;

namespace PrincipalLibrary.Reclamacoes
{
	/// <summary>
	/// Lista de tipos de reclamação: código gravado no banco (chave) e texto de exibição (valor). ND não tem código.
	/// </summary>
	[Serializable]
	public class ReclamacaoTipoListValue : NameValueListBase<string, string>
	{
		private ReclamacaoTipoListValue() { }

		public static ReclamacaoTipoListValue Get()
		{
			return DataPortal.Fetch<ReclamacaoTipoListValue>(new FilterCriteria());
		}

		public static ReclamacaoTipoListValue Get(string initialValue)
		{
			return DataPortal.Fetch<ReclamacaoTipoListValue>(new FilterCriteria(initialValue));
		}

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

		private void DataPortal_Fetch(FilterCriteria criteria)
		{
			RaiseListChangedEvents = false;
			IsReadOnly = false;
			if (criteria.InitialValueEnabled) Add(new NameValuePair(string.Empty, criteria.InitialValue));
			foreach (ReclamacaoTipoEnum valor in Enum.GetValues(typeof(ReclamacaoTipoEnum)))
				if (valor != ReclamacaoTipoEnum.ND) Add(new NameValuePair(GetCodigo(valor), GetValor(valor)));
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
