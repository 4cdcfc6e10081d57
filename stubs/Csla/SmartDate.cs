// Stand-in for CSLA .NET (Csla.SmartDate), written from its callers in this repository.
using System;
using System.Globalization;

namespace Csla
{
    /// <summary>A date that may be empty; empty reads as DateTime.MinValue (or MaxValue), "" as text and DBNull for the database. Text is Brazilian (dd/MM/yyyy).</summary>
    [Serializable]
    public struct SmartDate
    {
        private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("pt-BR");
        private DateTime _date;
        private bool _emptyIsMax;

        public SmartDate(bool emptyIsMin) : this(emptyIsMin ? DateTime.MinValue : DateTime.MaxValue, emptyIsMin) { }

        public SmartDate(DateTime value) : this(value, true) { }

        internal SmartDate(DateTime value, bool emptyIsMin)
        {
            _emptyIsMax = !emptyIsMin;
            _date = value;
        }

        public static DateTime Now => DateTime.Now;

        public bool EmptyIsMin => !_emptyIsMax;

        private DateTime Empty => _emptyIsMax ? DateTime.MaxValue : DateTime.MinValue;

        private bool IsEmpty => _date == Empty;

        public DateTime Date
        {
            get => _date;
            set => _date = value;
        }

        public string Text
        {
            get => IsEmpty ? string.Empty : _date.ToString("d", Culture);
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    _date = Empty;
                else if (DateTime.TryParse(value.Trim(), Culture, DateTimeStyles.None, out DateTime d))
                    _date = d;
                else
                    throw new ArgumentException("O valor '" + value + "' não é uma data válida.", nameof(value));
            }
        }

        public object DBValue => IsEmpty ? (object)DBNull.Value : _date;

        public string ToString(string format) => IsEmpty ? string.Empty : _date.ToString(format, Culture);

        public override string ToString() => Text;

        /// <summary>A string is compared with Text, a date with Date.</summary>
        public override bool Equals(object obj)
        {
            if (obj is string s) return Text == s;
            if (obj is SmartDate sd) return sd._date == _date;
            if (obj is DateTime dt) return dt == _date;
            return false;
        }

        public override int GetHashCode() => _date.GetHashCode();
    }
}
