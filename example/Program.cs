/*
 * Lists the sheets of the workbook named by the first argument and builds a column mapping for the
 * first sheet with every column checked. It then prints each data row of the checked columns.
 * Last, it tests the database settings from the other five arguments and, only if they connect,
 * prints the server version and the table names.
 */
using System;
using System.Data;
using System.Data.OleDb;
using ZALVOVEX.SQLDatabases;

// Usage: dotnet run --project example -- <workbook> <host> <port> <database> <user> <password>
class Program
{
	static void Main(string[] args)
	{
		string excel = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + args[0] + ";Extended Properties=\"Excel 12.0 Xml;HDR=YES\"";
		DataTable sheets = ExcuteQuery.ExcOleDbSchemaTable(excel);
		foreach (DataRow sheet in sheets.Rows)
		{
			Console.WriteLine("Sheet: " + sheet["TABLE_NAME"]);
		}
		// Rows[0] needs at least one sheet, and the name keeps its trailing "$", which is trimmed
		// before the read below.
		string sheetName = (string)sheets.Rows[0]["TABLE_NAME"];
		DataTable mapping = ExcuteQuery.CreateTable();
		foreach (DataRow column in ExcuteQuery.ExcOleDbSchemaColumn(excel, sheetName).Rows)
		{
			mapping.Rows.Add(true, column["COLUMN_NAME"], column["COLUMN_NAME"]);
		}
		// Builds text such as "[Id],[Name],[Score]," with a trailing comma, which getColumnName
		// splits back into bare names while dropping the empty pieces.
		string checkedColumns = "";
		foreach (DataRow row in mapping.Rows)
		{
			if ((bool)row["Check"])
				checkedColumns += "[" + row["Tên cột Excel"] + "],";
		}
		OleDbDataReader reader = ExcuteQuery.ExcOleReaderDataSource(excel, sheetName.TrimEnd('$'), ExcuteQuery.getColumnName(checkedColumns));
		while (reader.Read())
		{
			string line = "";
			for (int i = 0; i < reader.FieldCount; i++)
			{
				line += reader.GetName(i) + "=" + reader.GetValue(i) + " ";
			}
			Console.WriteLine(line);
		}
		reader.Close();
		// The settings are checked first so that unusable settings end the run with a message
		// before any query is sent.
		if (!ExcuteQuery.TestConnectDatabaseConfig(args[1], args[2], args[3], args[4], args[5]))
		{
			Console.WriteLine("The database settings did not connect.");
			return;
		}
		string mysql = string.Format("SERVER={0};Port={1};DATABASE={2};UID={3};PASSWORD={4};", args[1], args[2], args[3], args[4], args[5]);
		Console.WriteLine("Server version: " + ExcuteQuery.ExcScalar("SELECT VERSION()", mysql));
		foreach (DataRow row in ExcuteQuery.ExcDataTable("SHOW TABLES", mysql).Rows)
		{
			Console.WriteLine("Table: " + row[0]);
		}
	}
}
