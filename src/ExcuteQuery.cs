using System;
using MySql.Data.MySqlClient;
using System.Data;
using System.Data.OleDb;
using System.Collections;
namespace ZALVOVEX.SQLDatabases
{
	/// <summary>
	/// Each method opens its own connection and closes it before returning, except
	/// ExcOleReaderDataSource, which hands an open reader to the caller.
	/// </summary>
	public class ExcuteQuery
	{
		/// <summary>
		/// Truyền vào công văn SQL trả về giá trị datatable.
		/// </summary>
		/// <param name="mySqlcommand"></param>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		public static DataTable ExcDataTable(string mySqlcommand, string connectionString)
		{
			MySqlConnection mySqlConnection = null;
			MySqlCommand mySqlCommand = null;
			MySqlDataAdapter adapter = null;
			DataTable outputDataTable= null;
			try
			{
				mySqlConnection = new MySqlConnection();
				mySqlConnection.ConnectionString = connectionString;
				mySqlConnection.Open();
				mySqlCommand = new MySqlCommand(mySqlcommand, mySqlConnection);
				outputDataTable = new DataTable();
				adapter = new MySqlDataAdapter(mySqlCommand);
				adapter.Fill(outputDataTable);
				return outputDataTable;
			}
			catch (Exception ex)
			{
				// Rethrowing with "throw ex" resets the stack trace to this method; the finally
				// block still closes the connection.
				throw ex;
			}
			finally
			{
				if (mySqlConnection != null)
				{
					mySqlConnection.Close();
				}
			}
		}

		/// <summary>
		///  Truyền vào cữ Mã SQLSinhVien trả về Giá trị Scalar.
		/// </summary>
		/// <param name="mySqlcommand"></param>
		/// <returns></returns>
		public static Object ExcScalar(string mySqlcommand, string connectionString)
		{
			MySqlConnection mySqlConnection = null;
			MySqlCommand mySqlCommand = null;
			try
			{
				mySqlConnection = new MySqlConnection();
				mySqlConnection.ConnectionString = connectionString;
				mySqlConnection.Open();
				mySqlCommand = new MySqlCommand(mySqlcommand, mySqlConnection);
				// Returns the first column of the first row; an empty result gives null, and a SQL
				// NULL gives DBNull.
				return mySqlCommand.ExecuteScalar();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			finally
			{
				if (mySqlConnection != null)
				{
					mySqlConnection.Close();
				}
			}
		}

		/// <summary>
		/// Thực thi hàm lệnh SQL trả về false nêu ko thực hiện được.
		/// </summary>
		/// <param name="mySqlcommand"></param>
		/// <returns></returns>
		public static Boolean ExcNonQuery(string mySqlcommand, string connectionString)
		{
			MySqlConnection mySqlConnection = null;
			MySqlCommand mySqlCommand = null;
			try
			{
				mySqlConnection = new MySqlConnection();
				mySqlConnection.ConnectionString = connectionString;
				mySqlConnection.Open();
				mySqlCommand = new MySqlCommand(mySqlcommand, mySqlConnection);
				mySqlCommand.ExecuteNonQuery();
				return true;
			}
			catch
			{
				// Every failure, including a bad connection string or SQL error, collapses to
				// false with no detail; the affected row count is discarded.
				return false;
			}
			finally
			{
				if (mySqlConnection != null)
				{
					mySqlConnection.Close();
				}
			}
		}

		/// <summary>
		/// Kiểm tra config database có connect database được hay ko trả về false nếu lỗi, true nếu OK.
		/// </summary>
		/// <param name="hostName"></param>
		/// <param name="port"></param>
		/// <param name="dbName"></param>
		/// <param name="userNameDB"></param>
		/// <param name="passwordDB"></param>
		/// <returns></returns>
		public static bool TestConnectDatabaseConfig(string hostName, string port, string dbName, string userNameDB, string passwordDB)
		{
			string connectionString = "";
			MySqlConnection conn = null;

			try
			{
				// Values are inserted unescaped, so a ";" inside any value alters the connection
				// string. The 60-second timeout bounds how long the check can hang.
				string _connectionTemplate = "SERVER={0};Port={1};DATABASE={2};UID={3};PASSWORD={4};Connect Timeout=60;";
				connectionString = string.Format(_connectionTemplate, hostName, port, dbName, userNameDB, passwordDB);

				conn = new MySqlConnection();
				conn.ConnectionString = connectionString;
				//Connecting to MySql database
				conn.Open();

				// Checking if connection open or closed
				if (conn.State != System.Data.ConnectionState.Open)
					return false;
				else
					return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}


		/// <summary>
		/// Excuate column name column excell từ DataBase Excel trả về OleDbDataReader
		/// </summary>
		/// <param name="columnNames"></param>
		/// <returns></returns>
		public static OleDbDataReader ExcOleReaderDataSource(string connectionString, string tableName, string[] columnNames)
		{
			OleDbConnection OleConnect = null;
			OleDbCommand OleCommand = null;
			string keyOledbCommand = "Select ";
			try
			{
                    // Builds "Select [a],[b] FROM [Sheet$]"; the last name takes a trailing space
                    // instead of a comma. An empty array gives "Select FROM", which fails and
                    // yields null.
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        if (i == columnNames.Length - 1)
                            keyOledbCommand += "[" + columnNames[i] + "] ";
                        else
                            keyOledbCommand += "[" + columnNames[i] + "],";
                    }
                    // The "$" suffix addresses a whole worksheet by its sheet name.
                    keyOledbCommand = keyOledbCommand + "FROM [" + tableName + "$]";
                    OleConnect = new OleDbConnection(connectionString);
                    OleConnect.Open();
                    OleCommand = new OleDbCommand(keyOledbCommand, OleConnect);
                    // The connection is not closed here; the returned reader needs it open, so the
                    // caller must close the reader and with it the connection. On any failure null
                    // is returned and a connection already opened is closed.
                    return OleCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception)
			{
				if (OleConnect != null)
				{
					OleConnect.Close();
				}
				return null;
			}
		}

		/// <param name="SqlSinhVien"></param>
		/// <returns>Mảng string</returns>
		public static string[] getColumnName(string SqlSinhVien)
		{
			string[] arrStr, arrResult;
			ArrayList arrResultList = new ArrayList();
			try
			{
				// Input like "[a],[b],,[c]" gives {"a","b","c"}: empty pieces are skipped and
				// brackets removed. Spaces around names are kept, so "[a], [b]" gives "a" and "
				// b". A null input returns null.
				arrStr = SqlSinhVien.Split(',');

				for (int i = 0; i < arrStr.Length; i++)
				{
					string stringTest = arrStr[i];
					if (arrStr[i] != "")
					{

						stringTest = stringTest.Replace("[", "");
						stringTest = stringTest.Replace("]", "");
						arrResultList.Add(stringTest);
					}
				}

				arrResult = new string[arrResultList.Count];
				for (int i = 0; i < arrResultList.Count; i++)
				{
					arrResult[i] = arrResultList[i].ToString();
				}

				return arrResult;
			}
			catch (Exception)
			{
				return null;
			}
		}

        /// <summary>
        ///   Truyền vào thông tin DB file excel trả về giá trị table name
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns>DataTable</returns>
		public static DataTable ExcOleDbSchemaTable(string connectionString)
		{
			OleDbConnection myConnection = null;
			try
			{
				myConnection = new OleDbConnection();
				myConnection.ConnectionString = connectionString;
				myConnection.Open();
				// The restriction array is catalog, schema, table name, table type; "TABLE" limits
				// rows to sheets and named ranges. Null is returned when opening or reading fails.
				return myConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (myConnection != null)
				{
					myConnection.Close();
				}
			}
		}

        /// <summary>
        /// Truyền vào tên cột excel trả về giá trị data columns.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
		public static DataTable ExcOleDbSchemaColumn(string connectionString, string tableName)
		{
			OleDbConnection myConnection = null;
			try
			{
				myConnection = new OleDbConnection();
				myConnection.ConnectionString = connectionString;
				myConnection.Open();
				// The third restriction filters to one table, so tableName must match the schema
				// name exactly, usually including the "$" suffix; an unmatched name gives an empty
				// table, not null.
				return myConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
			}
			catch (Exception)
			{
				return null;

			}
			finally
			{
				if (myConnection != null)
				{
					myConnection.Close();
				}
			}
		}

        /// <summary>
        /// Tạo cấu trúc Tên Cột trả về 
        /// </summary>
        /// <returns></returns>
		public static DataTable CreateTable()
		{
			DataTable table = new DataTable();
			try
			{
				// Column order is Check, Excel column name, DataCol; the name column is read-only
				// so only the check box and mapping are edited.
				DataColumn cCheck = new DataColumn("Check");
				cCheck.DataType = typeof(bool);

				table.Columns.Add(cCheck);
			

				DataColumn cCol1 = new DataColumn("Tên cột Excel");
				cCol1.DataType = typeof(System.String);
				cCol1.ReadOnly = true;
				table.Columns.Add(cCol1);

				DataColumn cCol2 = new DataColumn("DataCol");
				cCol2.DataType = typeof(string);
				table.Columns.Add(cCol2);
			}
			catch (Exception)
			{
			}

			return table;
		}

        /// <param name="connectionString"></param>
        /// <param name="sqlcommand"></param>
        /// <returns></returns>
		public static Object ExcOleScalar(string connectionString,string sqlcommand)
		{
			OleDbConnection oleconection = null;
			OleDbCommand oleCommand = null;
			try
			{
				oleconection = new OleDbConnection(connectionString);
				oleconection.Open();
				oleCommand = new OleDbCommand(sqlcommand,oleconection);
				// A failure is thrown, as in ExcScalar, so that it is not taken for an empty result.
				return oleCommand.ExecuteScalar();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (oleconection != null)
				{
					oleconection.Close();
				}
			}
		}
	}
}
