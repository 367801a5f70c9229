/*
 * Runs the database helpers against a live server whose settings come from environment variables,
 * each with a fallback. The first test drops and recreates its own table, so it can run again on
 * the same database. The helpers report a rejected statement in different ways: ExcNonQuery
 * returns false and ExcDataTable lets the driver's exception through. ExcScalar returns null when
 * no row comes back.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

namespace ZALVOVEX.SQLDatabases.Tests
{
	// Runs against a MariaDB or MySQL server: MYSQL_HOST, MYSQL_PORT, MYSQL_DATABASE, MYSQL_USER and
	// MYSQL_PASSWORD, by default the ones that .ci/run creates.
	public class MySqlJobsTests
	{
		private static readonly string Host = Setting("MYSQL_HOST", "localhost");
		private static readonly string Port = Setting("MYSQL_PORT", "3306");
		private static readonly string Database = Setting("MYSQL_DATABASE", "zalvovex_test");
		private static readonly string User = Setting("MYSQL_USER", "zalvovex");
		private static readonly string Password = Setting("MYSQL_PASSWORD", "zalvovex");
		/// <summary>
		/// Uses the same key layout that the example program builds from its arguments.
		/// </summary>
		private static readonly string ConnectionString = string.Format("SERVER={0};Port={1};DATABASE={2};UID={3};PASSWORD={4};", Host, Port, Database, User, Password);

		private static string Setting(string name, string fallback)
		{
			// Only an unset variable falls back; one set to an empty string is kept as empty.
			return Environment.GetEnvironmentVariable(name) ?? fallback;
		}

		[Fact]
		public void ExcNonQueryRunsStatementsAndGivesFalseWhenRejected()
		{
			// DROP IF EXISTS clears any table left by an earlier run, so the CREATE after it does
			// not fail.
			Assert.True(ExcuteQuery.ExcNonQuery("DROP TABLE IF EXISTS students", ConnectionString));
			Assert.True(ExcuteQuery.ExcNonQuery("CREATE TABLE students (id INT, name VARCHAR(20))", ConnectionString));
			Assert.True(ExcuteQuery.ExcNonQuery("INSERT INTO students VALUES (1, 'An'), (2, 'Binh')", ConnectionString));
			// The server returns COUNT(*) as a 64-bit integer, hence 2L rather than 2.
			Assert.Equal(2L, ExcuteQuery.ExcScalar("SELECT COUNT(*) FROM students", ConnectionString));
			Assert.False(ExcuteQuery.ExcNonQuery("INSERT INTO no_such_table VALUES (1)", ConnectionString));
		}

		[Fact]
		public void ExcScalarGivesFirstValueOrNullForNoRow()
		{
			Assert.Equal(3L, ExcuteQuery.ExcScalar("SELECT COUNT(*) FROM (SELECT 1 UNION SELECT 2 UNION SELECT 3) t", ConnectionString));
			Assert.Null(ExcuteQuery.ExcScalar("SELECT 1 FROM DUAL WHERE 1 = 0", ConnectionString));
		}

		[Fact]
		public void ExcDataTableGivesRowsAndThrowsWhenRejected()
		{
			DataTable table = ExcuteQuery.ExcDataTable("SELECT 1 AS id, 'An' AS name UNION ALL SELECT 2, 'Binh'", ConnectionString);
			Assert.Equal(new[] { "id", "name" }, table.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
			// Literal numbers such as 1 and 2 come back as int here, unlike COUNT(*), so the
			// expected value is a plain 2.
			Assert.Equal(new object[] { 2, "Binh" }, table.Rows[1].ItemArray);
			Assert.Equal(2, table.Rows.Count);
			Assert.Throws<MySqlException>(() => ExcuteQuery.ExcDataTable("SELECT * FROM no_such_table", ConnectionString));
		}

		[Fact]
		public void TestConnectDatabaseConfigChecksTheSettings()
		{
			Assert.True(ExcuteQuery.TestConnectDatabaseConfig(Host, Port, Database, User, Password));
			// Adding a character to the password gives a login the server rejects, and the helper
			// is expected to report that as false.
			Assert.False(ExcuteQuery.TestConnectDatabaseConfig(Host, Port, Database, User, Password + "x"));
		}
	}
}
