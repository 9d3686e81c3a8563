// A stand-in for the EntitySpaces interfaces: the metadata types that the generated classes fill,
// the enums they use, parameters and the connection settings. Only what the data-access library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace EntitySpaces.Interfaces
{
	public enum esDataRowState
	{
		Detached = 1,
		Unchanged = 2,
		Added = 4,
		Deleted = 8,
		Modified = 16
	}

	public enum esSqlAccessType
	{
		DynamicSQL,
		StoredProcedure
	}

	public enum esQueryType
	{
		Text,
		StoredProcedure
	}

	public enum esSystemType
	{
		Guid,
		Int32,
		DateTime
	}

	public interface IMetadata
	{
		esColumnMetadataCollection Columns { get; }
		Guid DataID { get; }
		bool MultiProviderMode { get; }
		esProviderSpecificMetadata GetProviderMetadata(string mapName);
	}

	/// <summary>
	/// Base of the generated metadata classes: their columns and their provider maps by name.
	/// </summary>
	[Serializable]
	public class esMetadata
	{
		public delegate esProviderSpecificMetadata MapToMeta(string mapName);

		protected esColumnMetadataCollection m_columns;
		protected Guid m_dataID = Guid.NewGuid();
		protected Dictionary<string, esProviderSpecificMetadata> m_providerMetadataMaps = new Dictionary<string, esProviderSpecificMetadata>();
	}

	[Serializable]
	public class esColumnMetadata
	{
		public esColumnMetadata(string name, int ordinal, Type type, esSystemType esType)
		{
			this.Name = name;
			this.Ordinal = ordinal;
			this.Type = type;
			this.esType = esType;
		}

		public string Name { get; private set; }
		public int Ordinal { get; private set; }
		public Type Type { get; private set; }
		public esSystemType esType { get; private set; }
		public string PropertyName { get; set; }
		public bool IsInPrimaryKey { get; set; }
		public bool HasDefault { get; set; }
		public string Default { get; set; }
		public bool IsNullable { get; set; }
		public int NumericPrecision { get; set; }
	}

	[Serializable]
	public class esColumnMetadataCollection : IEnumerable<esColumnMetadata>
	{
		private List<esColumnMetadata> columns = new List<esColumnMetadata>();

		public void Add(esColumnMetadata column)
		{
			this.columns.Add(column);
		}

		public esColumnMetadata FindByPropertyName(string propertyName)
		{
			return this.columns.Find(c => c.PropertyName == propertyName);
		}

		/// <summary>
		/// SQLite names are not case sensitive, so neither is this lookup.
		/// </summary>
		public esColumnMetadata FindByColumnName(string columnName)
		{
			return this.columns.Find(c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator<esColumnMetadata> GetEnumerator()
		{
			return this.columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>
	/// A native type name and the .NET type its values are read back as.
	/// </summary>
	[Serializable]
	public class esTypeMap
	{
		public esTypeMap(string nativeType, string systemType)
		{
			this.NativeType = nativeType;
			this.SystemType = systemType;
		}

		public string NativeType { get; private set; }
		public string SystemType { get; private set; }
	}

	/// <summary>
	/// One provider's view of a table: its type maps by property name, the tables read from and
	/// written to, and its stored procedures.
	/// </summary>
	[Serializable]
	public class esProviderSpecificMetadata
	{
		private Dictionary<string, esTypeMap> typeMaps = new Dictionary<string, esTypeMap>();

		public void AddTypeMap(string propertyName, esTypeMap map)
		{
			this.typeMaps[propertyName] = map;
		}

		public esTypeMap GetTypeMap(string propertyName)
		{
			return this.typeMaps[propertyName];
		}

		public string Source { get; set; }
		public string Destination { get; set; }
		public string spInsert { get; set; }
		public string spUpdate { get; set; }
		public string spDelete { get; set; }
		public string spLoadAll { get; set; }
		public string spLoadByPrimaryKey { get; set; }
	}

	/// <summary>
	/// Named values for a command; dynamic SQL names them @p0, @p1, ...
	/// </summary>
	public class esParameters : IEnumerable<KeyValuePair<string, object>>
	{
		private List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

		public void Add(string name, object value)
		{
			this.parameters.Add(new KeyValuePair<string, object>(name, value));
		}

		public int Count
		{
			get { return this.parameters.Count; }
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return this.parameters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>
	/// Where the data lives: the SQLite database file named by the environment variable
	/// ENTITYSPACES_SQLITE_FILE when the connection is made. The file must exist and hold the
	/// tables (Schema.sql beside the data-access library).
	/// </summary>
	public class esConnection
	{
		private const string DatabaseFileVariable = "ENTITYSPACES_SQLITE_FILE";

		private string databaseFile;

		public esConnection()
		{
			this.databaseFile = Environment.GetEnvironmentVariable(DatabaseFileVariable);
			// SQLite has no stored procedures: statements are built as dynamic SQL.
			this.SqlAccessType = esSqlAccessType.DynamicSQL;
			// The generated metadata classes hold a provider map under this name.
			this.ProviderMetadataKey = "SQLITE";
		}

		public esSqlAccessType SqlAccessType { get; private set; }

		public string ProviderMetadataKey { get; private set; }

		internal SqliteConnection Open()
		{
			if (string.IsNullOrEmpty(this.databaseFile))
				throw new InvalidOperationException(DatabaseFileVariable + " must name the SQLite database file.");

			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = this.databaseFile;
			builder.FailIfMissing = true;

			SqliteConnection connection = new SqliteConnection(builder.ToString());
			connection.Open();
			return connection;
		}
	}
}
