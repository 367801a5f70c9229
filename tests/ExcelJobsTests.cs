/*
 * Tests the workbook helpers of ExcuteQuery against a fixed workbook in the data folder under the
 * test base directory, plus the two helpers that build and parse the column mapping. Each workbook
 * test checks a normal result and how missing input is answered. A missing file or an empty column
 * list gives null, an unknown sheet gives no rows, and an unknown column throws.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Xunit;

namespace ZALVOVEX.SQLDatabases.Tests
{
	// tests/data/book.xlsx: sheet Students (Id, Name, Score; 1, An, 8.5; 2, Binh, 7) and sheet
	// Classes (Code, Title; C1, Math).
	public class ExcelJobsTests
	{
		private static readonly string BookPath = Path.Combine(AppContext.BaseDirectory, "data", "book.xlsx");
		/// <summary>
		/// Only the Data Source path varies in this string, so replacing the file name is enough to
		/// make a connection string for a workbook that does not exist.
		/// </summary>
		private static readonly string Book = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + BookPath + ";Extended Properties=\"Excel 12.0 Xml;HDR=YES\"";

		[Fact]
		public void ExcOleDbSchemaTableListsSheetsOrNullForMissingFile()
		{
			DataTable sheets = ExcuteQuery.ExcOleDbSchemaTable(Book);
			Assert.Equal(new[] { "Students$", "Classes$" }, sheets.Rows.Cast<DataRow>().Select(row => row["TABLE_NAME"]));
			Assert.Null(ExcuteQuery.ExcOleDbSchemaTable(Book.Replace("book.xlsx", "missing.xlsx")));
		}

		[Fact]
		public void ExcOleDbSchemaColumnListsColumnsInOrderOrNoneForUnknownSheet()
		{
			DataTable columns = ExcuteQuery.ExcOleDbSchemaColumn(Book, "Students$");
			Assert.Equal(new[] { "Id", "Name", "Score" }, columns.Rows.Cast<DataRow>().Select(row => row["COLUMN_NAME"]));
			Assert.Empty(ExcuteQuery.ExcOleDbSchemaColumn(Book, "Teachers$").Rows);
		}

		[Fact]
		public void ExcOleReaderDataSourceReadsChosenColumnsOrNullForNoNames()
		{
			// The sheet name is given without "$", and the columns are in a different order from
			// the header, so the reader returns Score at index 0 and Name at index 1.
			OleDbDataReader reader = ExcuteQuery.ExcOleReaderDataSource(Book, "Students", new[] { "Score", "Name" });
			Assert.Equal("Name", reader.GetName(1));
			Assert.True(reader.Read());
			// Numeric cells come back as doubles, which is why 7 is expected as 7.0.
			Assert.Equal(new object[] { 8.5, "An" }, new[] { reader.GetValue(0), reader.GetValue(1) });
			Assert.True(reader.Read());
			Assert.Equal(new object[] { 7.0, "Binh" }, new[] { reader.GetValue(0), reader.GetValue(1) });
			Assert.False(reader.Read());
			reader.Close();
			// Closing the reader releases the workbook, and so does a failed read; a held one throws here.
			File.Open(BookPath, FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
			// An empty column list gives null instead of a reader, and the exclusive open that
			// follows shows this path leaves the workbook free too.
			Assert.Null(ExcuteQuery.ExcOleReaderDataSource(Book, "Students", new string[0]));
			File.Open(BookPath, FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
		}

		[Fact]
		public void ExcOleScalarGivesFirstValueOrThrowsForUnknownColumn()
		{
			// Lower-case SQL is accepted; with * the first header column, Code, gives C1, while
			// naming Title gives Math from the same row.
			Assert.Equal("C1", ExcuteQuery.ExcOleScalar(Book, "select * from [Classes$]"));
			Assert.Equal("Math", ExcuteQuery.ExcOleScalar(Book, "SELECT [Title] FROM [Classes$]"));
			Assert.ThrowsAny<Exception>(() => ExcuteQuery.ExcOleScalar(Book, "SELECT [Teacher] FROM [Classes$]"));
		}
	}

	public class HelperTests
	{
		[Fact]
		public void GetColumnNameDropsBracketsAndEmptyPieces()
		{
			Assert.Equal(new[] { "a", "b", "c" }, ExcuteQuery.getColumnName("[a],[b],,[c]"));
		}

		[Fact]
		public void CreateTableMakesTheMappingColumns()
		{
			DataTable table = ExcuteQuery.CreateTable();
			// The example program adds mapping rows by position as (checked, Excel name, target
			// name), so this column order matters.
			Assert.Equal(new[] { "Check", "Tên cột Excel", "DataCol" }, table.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
			Assert.Equal(typeof(bool), table.Columns[0].DataType);
			Assert.True(table.Columns[1].ReadOnly);
		}
	}
}
