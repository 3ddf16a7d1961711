// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which no registry serves for this
// machine: only the classes and members the program calls, handing on to SQLite through
// Mono.Data.Sqlite. The SQL text of the program stays in SQL Server Compact's dialect; SqlCeCommand
// gives SQLite what it means (CONVERT, "+" joining strings, "?" placeholders, numeric columns that
// keep decimals) and SqlCeDataReader answers SQL Server Compact's type names and value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeConnection : DbConnection
	{
		private SqliteConnection fSpojeni;

		public SqlCeConnection(string aConnectionString)
		{
			ConnectionString = aConnectionString;
		}

		public override string ConnectionString { get; set; }

		/// <summary>
		/// The file named by "Data Source = file"; the program joins it with "\", which names the
		/// same file that File.Exists finds under MONO_IOMAP=all.
		/// </summary>
		internal static string Soubor(string aConnectionString)
		{
			// Everything after the first '=' is taken as the file name, so other keywords in the
			// string are not parsed as they would be by SQL Server Compact.
			string s = aConnectionString.Substring(aConnectionString.IndexOf('=') + 1).Trim();
			return s.Replace('\\', Path.DirectorySeparatorChar);
		}

		public override void Open()
		{
			// A second Open on an open connection returns quietly here.
			if (fSpojeni != null) return;
			fSpojeni = new SqliteConnection("Data Source=" + Soubor(ConnectionString));
			fSpojeni.Open();
			using (SqliteCommand c = fSpojeni.CreateCommand())
			{
				c.CommandText = "PRAGMA foreign_keys=ON";
				c.ExecuteNonQuery();
			}
		}

		public override void Close()
		{
			if (fSpojeni == null) return;
			fSpojeni.Close();
			fSpojeni = null;
		}

		internal SqliteConnection Sqlite
		{
			get
			{
				if (fSpojeni == null) throw new InvalidOperationException("The connection is not open.");
				return fSpojeni;
			}
		}

		public override ConnectionState State { get { return fSpojeni == null ? ConnectionState.Closed : ConnectionState.Open; } }
		public override string Database { get { return ""; } }
		public override string DataSource { get { return Soubor(ConnectionString); } }
		public override string ServerVersion { get { return "SQLite"; } }
		public override void ChangeDatabase(string aDatabase) { throw new NotSupportedException(); }
		/// <summary>
		/// Transactions are not available in this stub, unlike SQL Server Compact, which supports
		/// them.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel aLevel) { throw new NotSupportedException(); }
		protected override DbCommand CreateDbCommand() { return new SqlCeCommand("", this); }
	}

	public class SqlCeEngine
	{
		private readonly string fConnectionString;

		public SqlCeEngine(string aConnectionString)
		{
			fConnectionString = aConnectionString;
		}

		public void CreateDatabase()
		{
			// Opening SQLite creates the file or just opens an existing one, so no error arises
			// when the file already exists, unlike SQL Server Compact's CreateDatabase, which
			// throws then.
			using (SqliteConnection c = new SqliteConnection("Data Source=" + SqlCeConnection.Soubor(fConnectionString)))
			{
				c.Open();
			}
		}
	}

	public class SqlCeParameter : DbParameter
	{
		public SqlDbType SqlDbType;

		public SqlCeParameter() { }

		public SqlCeParameter(string aName, SqlDbType aTyp, int aSize, string aSourceColumn)
		{
			ParameterName = aName;
			SqlDbType = aTyp;
			Size = aSize;
			SourceColumn = aSourceColumn ?? "";
		}

		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; } = "";
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		public override void ResetDbType() { }
	}

	public class SqlCeParameterCollection : DbParameterCollection
	{
		private readonly List<SqlCeParameter> fSeznam = new List<SqlCeParameter>();

		public SqlCeParameter Add(string aName, SqlDbType aTyp)
		{
			return Add(aName, aTyp, 0, null);
		}

		public SqlCeParameter Add(string aName, SqlDbType aTyp, int aSize)
		{
			return Add(aName, aTyp, aSize, null);
		}

		public SqlCeParameter Add(string aName, SqlDbType aTyp, int aSize, string aSourceColumn)
		{
			SqlCeParameter p = new SqlCeParameter(aName, aTyp, aSize, aSourceColumn);
			fSeznam.Add(p);
			return p;
		}

		public new SqlCeParameter this[int aIndex] { get { return fSeznam[aIndex]; } }
		public new SqlCeParameter this[string aName] { get { return fSeznam[IndexOf(aName)]; } }

		public override int Add(object aValue) { fSeznam.Add((SqlCeParameter)aValue); return fSeznam.Count - 1; }
		public override void AddRange(Array aValues) { foreach (object o in aValues) Add(o); }
		public override void Clear() { fSeznam.Clear(); }
		public override bool Contains(object aValue) { return fSeznam.Contains(aValue as SqlCeParameter); }
		public override bool Contains(string aName) { return IndexOf(aName) >= 0; }
		public override void CopyTo(Array aArray, int aIndex) { ((ICollection)fSeznam).CopyTo(aArray, aIndex); }
		public override int Count { get { return fSeznam.Count; } }
		public override IEnumerator GetEnumerator() { return fSeznam.GetEnumerator(); }
		protected override DbParameter GetParameter(int aIndex) { return fSeznam[aIndex]; }
		protected override DbParameter GetParameter(string aName) { return this[aName]; }
		public override int IndexOf(object aValue) { return fSeznam.IndexOf(aValue as SqlCeParameter); }
		public override int IndexOf(string aName) { return fSeznam.FindIndex(p => string.Equals(p.ParameterName, aName, StringComparison.OrdinalIgnoreCase)); }
		public override void Insert(int aIndex, object aValue) { fSeznam.Insert(aIndex, (SqlCeParameter)aValue); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object aValue) { fSeznam.Remove(aValue as SqlCeParameter); }
		public override void RemoveAt(int aIndex) { fSeznam.RemoveAt(aIndex); }
		public override void RemoveAt(string aName) { fSeznam.RemoveAt(IndexOf(aName)); }
		protected override void SetParameter(int aIndex, DbParameter aValue) { fSeznam[aIndex] = (SqlCeParameter)aValue; }
		protected override void SetParameter(string aName, DbParameter aValue) { fSeznam[IndexOf(aName)] = (SqlCeParameter)aValue; }
		public override object SyncRoot { get { return fSeznam; } }
	}

	public class SqlCeCommand : DbCommand
	{
		private readonly SqlCeParameterCollection fParametry = new SqlCeParameterCollection();

		public SqlCeCommand() : this("", null) { }

		public SqlCeCommand(string aCommandText, SqlCeConnection aConnection)
		{
			CommandText = aCommandText;
			Connection = aConnection;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;
		public new SqlCeConnection Connection { get; set; }
		public new SqlCeParameterCollection Parameters { get { return fParametry; } }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (SqlCeConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return fParametry; } }
		protected override DbTransaction DbTransaction { get; set; }
		public override void Cancel() { }
		/// <summary>
		/// Empty body: the text is translated and bound anew on each execution.
		/// </summary>
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() { return new SqlCeParameter(); }

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand c = PripravSqlite())
			{
				return c.ExecuteNonQuery();
			}
		}

		public override object ExecuteScalar()
		{
			using (SqlCeDataReader r = ExecuteReader())
			{
				return r.Read() ? r.GetValue(0) : null;
			}
		}

		public new SqlCeDataReader ExecuteReader()
		{
			SqliteCommand c = PripravSqlite();
			return new SqlCeDataReader(c, c.ExecuteReader());
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior aBehavior)
		{
			return ExecuteReader();
		}

		private SqliteCommand PripravSqlite()
		{
			int pocet;
			SqliteCommand c = Connection.Sqlite.CreateCommand();
			c.CommandText = Preloz(CommandText, out pocet);
			if (pocet != fParametry.Count)
				throw new InvalidOperationException(string.Format("The command has {0} placeholders and {1} parameters.", pocet, fParametry.Count));
			for (int i = 0; i < pocet; i++)
				c.Parameters.AddWithValue("@p" + i, HodnotaProSqlite(fParametry[i].Value));
			return c;
		}

		/// <summary>
		/// Culture-independent values: decimals as REAL, dates as ISO text.
		/// </summary>
		private static object HodnotaProSqlite(object aHodnota)
		{
			if (aHodnota == null || aHodnota is DBNull) return DBNull.Value;
			// Decimals reach SQLite as double, so they are stored as binary floating point rather
			// than as SQL Server Compact's exact numeric.
			if (aHodnota is decimal || aHodnota is double || aHodnota is float) return Convert.ToDouble(aHodnota, CultureInfo.InvariantCulture);
			if (aHodnota is DateTime) return ((DateTime)aHodnota).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
			if (aHodnota is bool) return (bool)aHodnota ? 1L : 0L;
			if (aHodnota is string) return aHodnota;
			return Convert.ToInt64(aHodnota, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// SQL Server Compact's text in SQLite's dialect. "?" becomes @p0, @p1, ... in order.
		/// </summary>
		internal static string Preloz(string aSql, out int aPocetParametru)
		{
			string sql = PrelozConvert(aSql);
			if (Regex.IsMatch(sql, @"^\s*CREATE\s+TABLE", RegexOptions.IgnoreCase))
				// NUMERIC affinity would store 5.0 as the integer 5, and 5*3/2 would give 7.
				sql = Regex.Replace(sql, @"\bnumeric\b", "numeric real", RegexOptions.IgnoreCase);
			StringBuilder sb = new StringBuilder(sql.Length + 16);
			aPocetParametru = 0;
			bool vRetezci = false;
			for (int i = 0; i < sql.Length; i++)
			{
				char z = sql[i];
				if (z == '\'')
					vRetezci = !vRetezci;
				else if (!vRetezci && z == '?')
				{
					sb.Append("@p").Append(aPocetParametru++);
					continue;
				}
				else if (!vRetezci && z == '+' && (PredchoziZnak(sql, i) == '\'' || DalsiZnak(sql, i) == '\''))
				{
					sb.Append("||");
					continue;
				}
				sb.Append(z);
			}
			return sb.ToString();
		}

		private static char PredchoziZnak(string s, int i)
		{
			while (--i >= 0) if (!char.IsWhiteSpace(s[i])) return s[i];
			return ' ';
		}

		private static char DalsiZnak(string s, int i)
		{
			while (++i < s.Length) if (!char.IsWhiteSpace(s[i])) return s[i];
			return ' ';
		}

		/// <summary>
		/// CONVERT(type, expr) becomes CAST(expr AS affinity), nested ones too.
		/// </summary>
		private static string PrelozConvert(string aSql)
		{
			Match m = Regex.Match(aSql, @"\bCONVERT\s*\(", RegexOptions.IgnoreCase);
			if (!m.Success) return aSql;
			int start = m.Index + m.Length;
			int hloubka = 0, carka = -1, konec = -1;
			for (int i = start; i < aSql.Length && konec < 0; i++)
			{
				char z = aSql[i];
				if (z == '(') hloubka++;
				else if (z == ',' && hloubka == 0 && carka < 0) carka = i;
				else if (z == ')')
				{
					if (hloubka == 0) konec = i;
					else hloubka--;
				}
			}
			if (carka < 0 || konec < 0) throw new ArgumentException("CONVERT without its parts: " + aSql);
			string typ = aSql.Substring(start, carka - start).Trim().ToLowerInvariant();
			string vyraz = PrelozConvert(aSql.Substring(carka + 1, konec - carka - 1));
			// Example: CONVERT(nvarchar(10), x) gives CAST(x AS TEXT), CONVERT(int, x) gives
			// INTEGER, CONVERT(datetime, x) gives TEXT and CONVERT(numeric(9,2), x) gives REAL.
			string afinita = typ.StartsWith("n") && !typ.StartsWith("numeric") ? "TEXT" : typ.Contains("int") ? "INTEGER" : typ.StartsWith("datetime") ? "TEXT" : "REAL";
			return aSql.Substring(0, m.Index) + "CAST(" + vyraz + " AS " + afinita + ")" + PrelozConvert(aSql.Substring(konec + 1));
		}
	}

	public class SqlCeDataReader : DbDataReader
	{
		private readonly SqliteCommand fPrikaz;
		private readonly SqliteDataReader fCtenar;
		private readonly string[] fTypy;

		internal SqlCeDataReader(SqliteCommand aPrikaz, SqliteDataReader aCtenar)
		{
			fPrikaz = aPrikaz;
			fCtenar = aCtenar;
			fTypy = new string[aCtenar.FieldCount];
			for (int i = 0; i < fTypy.Length; i++)
				fTypy[i] = NazevTypu(aCtenar.GetDataTypeName(i), aCtenar.GetFieldType(i));
		}

		/// <summary>
		/// SQL Server Compact's name of a column's type, from its declared type; a computed
		/// column is named by the type of its value.
		/// </summary>
		private static string NazevTypu(string aDeklarovany, Type aTyp)
		{
			string d = (aDeklarovany ?? "").ToLowerInvariant();
			if (d.StartsWith("smallint")) return "SmallInt";
			if (d.StartsWith("int")) return "Int";
			if (d.StartsWith("numeric")) return "Numeric";
			if (d.StartsWith("nvarchar")) return "NVarChar";
			if (d.StartsWith("nchar")) return "NChar";
			if (d.StartsWith("ntext")) return "NText";
			if (d.StartsWith("datetime")) return "DateTime";
			if (aTyp == typeof(long) || aTyp == typeof(int) || aTyp == typeof(short)) return "Int";
			if (aTyp == typeof(double) || aTyp == typeof(decimal)) return "Numeric";
			if (aTyp == typeof(DateTime)) return "DateTime";
			return "NVarChar";
		}

		private static Type TypHodnoty(string aNazevTypu)
		{
			switch (aNazevTypu)
			{
				case "SmallInt": return typeof(short);
				case "Int": return typeof(int);
				case "Numeric": return typeof(decimal);
				case "DateTime": return typeof(DateTime);
				default: return typeof(string);
			}
		}

		public override object GetValue(int i)
		{
			object v = fCtenar.GetValue(i);
			if (v == null || v is DBNull) return DBNull.Value;
			Type t = TypHodnoty(fTypy[i]);
			// Dates stored as ISO text are parsed back into DateTime; every other value is
			// converted to the type named for its column.
			if (t == typeof(DateTime) && v is string) return DateTime.Parse((string)v, CultureInfo.InvariantCulture);
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		public override int GetValues(object[] aHodnoty)
		{
			int n = Math.Min(aHodnoty.Length, FieldCount);
			for (int i = 0; i < n; i++) aHodnoty[i] = GetValue(i);
			return n;
		}

		public override string GetDataTypeName(int i) { return fTypy[i]; }
		public override Type GetFieldType(int i) { return TypHodnoty(fTypy[i]); }
		public override string GetName(int i) { return fCtenar.GetName(i); }
		public override int GetOrdinal(string aName) { return fCtenar.GetOrdinal(aName); }
		public override int FieldCount { get { return fCtenar.FieldCount; } }
		public override object this[int i] { get { return GetValue(i); } }
		public override object this[string aName] { get { return GetValue(GetOrdinal(aName)); } }
		public override bool IsDBNull(int i) { return fCtenar.IsDBNull(i); }
		public override bool Read() { return fCtenar.Read(); }
		public override bool NextResult() { return fCtenar.NextResult(); }
		public override bool HasRows { get { return fCtenar.HasRows; } }
		public override bool IsClosed { get { return fCtenar.IsClosed; } }
		public override int RecordsAffected { get { return fCtenar.RecordsAffected; } }
		public override int Depth { get { return 0; } }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override DataTable GetSchemaTable() { return fCtenar.GetSchemaTable(); }

		public override void Close()
		{
			fCtenar.Close();
			fPrikaz.Dispose();
		}

		public override string GetString(int i) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
		public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture); }
		public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture); }
		public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture); }
		public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
		public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
		public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
		public override DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
		public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i), CultureInfo.InvariantCulture); }
		public override byte GetByte(int i) { return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture); }
		public override char GetChar(int i) { return GetString(i)[0]; }
		public override Guid GetGuid(int i) { return new Guid(GetString(i)); }
		/// <summary>
		/// Reading byte and character ranges throws in this stub, unlike SQL Server Compact, which
		/// supports it.
		/// </summary>
		public override long GetBytes(int i, long aOffset, byte[] aBuffer, int aBufferOffset, int aLength) { throw new NotSupportedException(); }
		public override long GetChars(int i, long aOffset, char[] aBuffer, int aBufferOffset, int aLength) { throw new NotSupportedException(); }
	}

	public class SqlCeDataAdapter : DbDataAdapter
	{
		public SqlCeDataAdapter() { }

		public SqlCeDataAdapter(string aSelectCommandText, SqlCeConnection aConnection)
		{
			SelectCommand = new SqlCeCommand(aSelectCommandText, aConnection);
		}

		public new SqlCeCommand SelectCommand
		{
			get { return (SqlCeCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new SqlCeCommand InsertCommand
		{
			get { return (SqlCeCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}

		public new SqlCeCommand UpdateCommand
		{
			get { return (SqlCeCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}

		public new SqlCeCommand DeleteCommand
		{
			get { return (SqlCeCommand)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}
	}
}
