// A stand-in for the EntitySpaces data provider: runs one command on SQLite (Mono.Data.Sqlite)
// with its values as parameters and returns the rows it gives.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using EntitySpaces.Interfaces;

namespace EntitySpaces.Core
{
	internal static class esSqliteProvider
	{
		public static DataTable Execute(esConnection connection, CommandType commandType, string text, esParameters parameters)
		{
			using (SqliteConnection cn = connection.Open())
			using (SqliteCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = commandType;
				cmd.CommandText = text;
				foreach (KeyValuePair<string, object> parameter in parameters)
					cmd.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value ?? DBNull.Value));

				DataTable table = new DataTable();
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i), typeof(object));

					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						table.Rows.Add(values);
					}
				}
				return table;
			}
		}

		public static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		public static CommandType ToCommandType(esQueryType queryType)
		{
			return queryType == esQueryType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
		}
	}
}
