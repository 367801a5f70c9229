// Stand-in for the Windows-only OLE DB provider for Excel (System.Data.OleDb). It reads the
// workbook named by the connection string's Data Source, .xlsx or .xls, with ExcelDataReader;
// each sheet is a table named after it with "$" added, its first row holding the column names.
// It answers the Tables and Columns schemas and one form of SQL, "SELECT * FROM [Sheet$]" or
// "SELECT [a],[b] FROM [Sheet$]", and writes nothing. As the provider does, an open connection
// holds the workbook so that others may only read it.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("5a1e0001-0000-4000-8000-000000000001");
		public static readonly Guid Columns = new Guid("5a1e0001-0000-4000-8000-000000000002");
	}

	public class OleDbConnection
	{
		// Sheet name with "$" to its rows, in workbook order; the first row is the header.
		internal List<KeyValuePair<string, List<object[]>>> Sheets;
		private FileStream workbook;

		// Code pages for .xls workbooks, registered once.
		static OleDbConnection()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		public void Open()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConnectionString;
			Sheets = new List<KeyValuePair<string, List<object[]>>>();
			workbook = new FileStream((string)builder["Data Source"], FileMode.Open, FileAccess.Read, FileShare.Read);
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(workbook, new ExcelReaderConfiguration { LeaveOpen = true }))
			{
				do
				{
					List<object[]> rows = new List<object[]>();
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
						{
							row[i] = reader.GetValue(i);
						}
						rows.Add(row);
					}
					Sheets.Add(new KeyValuePair<string, List<object[]>>(reader.Name + "$", rows));
				}
				while (reader.NextResult());
			}
		}

		public void Close()
		{
			if (workbook != null)
			{
				workbook.Dispose();
			}
			workbook = null;
			Sheets = null;
		}

		internal static string[] Header(List<object[]> rows)
		{
			return rows.Count == 0 ? new string[0] : rows[0].Select(Convert.ToString).ToArray();
		}

		// Restriction i, where not null, keeps the rows whose column i equals it.
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			bool columns = schema == OleDbSchemaGuid.Columns;
			DataTable table = new DataTable();
			foreach (string name in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", columns ? "COLUMN_NAME" : "TABLE_TYPE" })
			{
				table.Columns.Add(name);
			}
			foreach (KeyValuePair<string, List<object[]>> sheet in Sheets)
			{
				foreach (string last in columns ? Header(sheet.Value) : new[] { "TABLE" })
				{
					table.Rows.Add(null, null, sheet.Key, last);
				}
			}
			for (int i = 0; i < restrictions.Length; i++)
			{
				if (restrictions[i] == null)
					continue;
				foreach (DataRow row in table.Select())
				{
					if (!row[i].Equals(restrictions[i]))
						table.Rows.Remove(row);
				}
			}
			return table;
		}
	}

	public class OleDbCommand
	{
		private readonly string commandText;
		private readonly OleDbConnection connection;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		// An unknown sheet or column throws.
		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			Match match = Regex.Match(commandText, @"^\s*SELECT\s+(.+?)\s+FROM\s+\[(.+)\]\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (!match.Success)
				throw new NotSupportedException("Only SELECT ... FROM [Sheet$] is supported: " + commandText);
			List<object[]> rows = connection.Sheets.First(sheet => sheet.Key == match.Groups[2].Value).Value;
			string[] header = OleDbConnection.Header(rows);
			string[] names = match.Groups[1].Value.Trim() == "*" ? header : match.Groups[1].Value.Split(',').Select(name => name.Trim().TrimStart('[').TrimEnd(']')).ToArray();
			int[] indexes = names.Select(name => Array.IndexOf(header, name)).ToArray();
			if (indexes.Contains(-1))
				throw new ArgumentException("Unknown column in: " + commandText);
			return new OleDbDataReader(names, rows.Skip(1).Select(row => indexes.Select(i => row[i] ?? DBNull.Value).ToArray()).ToList(), behavior == CommandBehavior.CloseConnection ? connection : null);
		}

		// The first column of the first row, or null when there is no row.
		public object ExecuteScalar()
		{
			OleDbDataReader reader = ExecuteReader(CommandBehavior.Default);
			return reader.Read() ? reader.GetValue(0) : null;
		}
	}

	public class OleDbDataReader
	{
		private readonly string[] names;
		private readonly List<object[]> rows;
		private readonly OleDbConnection connection;
		private int current = -1;

		internal OleDbDataReader(string[] names, List<object[]> rows, OleDbConnection connection)
		{
			this.names = names;
			this.rows = rows;
			this.connection = connection;
		}

		public int FieldCount
		{
			get { return names.Length; }
		}

		public bool Read()
		{
			return ++current < rows.Count;
		}

		public string GetName(int i)
		{
			return names[i];
		}

		public object GetValue(int i)
		{
			return rows[current][i];
		}

		// Closes the connection too when the command ran with CommandBehavior.CloseConnection.
		public void Close()
		{
			if (connection != null)
			{
				connection.Close();
			}
		}
	}
}
