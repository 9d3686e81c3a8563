// A stand-in for the EntitySpaces dynamic query: a SELECT of one table with AND-ed comparisons,
// their values sent as parameters; the rows go to the entity or collection that loads it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;

namespace EntitySpaces.DynamicQuery
{
	[Serializable]
	public abstract class esDynamicQuery
	{
		public delegate bool QueryLoadedDelegate(DataTable table);

		private List<esComparison> where = new List<esComparison>();

		[NonSerialized]
		private esDynamicQueryData data;

		[NonSerialized]
		private QueryLoadedDelegate onLoadDelegate;

		protected abstract IMetadata Meta { get; }

		public QueryLoadedDelegate OnLoadDelegate
		{
			get { return this.onLoadDelegate; }
			set { this.onLoadDelegate = value; }
		}

		public esDynamicQueryData es2
		{
			get
			{
				if (this.data == null)
					this.data = new esDynamicQueryData();
				return this.data;
			}
		}

		public esDynamicQuery Where(params esComparison[] items)
		{
			this.where.AddRange(items);
			return this;
		}

		/// <summary>
		/// Runs the query on the provider map's source table and hands the rows to OnLoadDelegate;
		/// returns what it returns (true when rows were found).
		/// </summary>
		public bool Load()
		{
			esConnection connection = this.es2.Connection;
			esProviderSpecificMetadata map = this.Meta.GetProviderMetadata(connection.ProviderMetadataKey);

			esParameters parameters = new esParameters();
			StringBuilder text = new StringBuilder("SELECT * FROM " + esSqliteProvider.Quote(map.Source));
			foreach (esComparison comparison in this.where)
			{
				string name = "@p" + parameters.Count;
				text.Append(parameters.Count == 0 ? " WHERE " : " AND ");
				text.Append(esSqliteProvider.Quote(comparison.ColumnName) + " " + comparison.Operator + " " + name);
				parameters.Add(name, comparison.Value);
			}

			DataTable table = esSqliteProvider.Execute(connection, CommandType.Text, text.ToString(), parameters);
			return this.OnLoadDelegate(table);
		}
	}

	public class esDynamicQueryData
	{
		private esConnection connection;

		public bool HasConnection
		{
			get { return this.connection != null; }
		}

		public esConnection Connection
		{
			get
			{
				if (this.connection == null)
					this.connection = new esConnection();
				return this.connection;
			}
			set { this.connection = value; }
		}
	}

	/// <summary>
	/// A column of a query; comparing it with a value gives a condition for Where.
	/// </summary>
	public class esQueryItem
	{
		private string columnName;

		public esQueryItem(string columnName)
		{
			this.columnName = columnName;
		}

		public static esComparison operator ==(esQueryItem item, object value)
		{
			return new esComparison(item.columnName, "=", value);
		}

		public static esComparison operator !=(esQueryItem item, object value)
		{
			return new esComparison(item.columnName, "<>", value);
		}
	}

	[Serializable]
	public class esComparison
	{
		internal esComparison(string columnName, string op, object value)
		{
			this.ColumnName = columnName;
			this.Operator = op;
			this.Value = value;
		}

		internal string ColumnName { get; private set; }
		internal string Operator { get; private set; }
		internal object Value { get; private set; }
	}
}
