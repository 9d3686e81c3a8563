/*
 * Describes the IORelations table to EntitySpaces: its six columns, plus per-provider type names,
 * table names and stored procedure names under the map names "esDefault", "SQLITE" and "VISTADB".
 * One shared instance is created by whichever static registration runs first. Each registration
 * adds a delegate under its map name to the shared mapDelegates dictionary and calls it once, so
 * every provider map is built and cached during type initialization. GetProviderMetadata later
 * looks up the delegate by name and returns that cached map.
 */
using System;
using System.Collections.Generic;
using EntitySpaces.Interfaces;
using EntitySpaces.Core;
using EntitySpaces.DynamicQuery;

namespace AldaVio.GlobalDataAccess
{
	[Serializable]
	public class IORelationsMetadata : esMetadata, IMetadata
	{
		#region Protected Constructors
		/// <summary>
		/// Builds the column list in ordinal order 0 to 5, and the ordinal passed to each
		/// esColumnMetadata matches its position in m_columns. Because the constructor is
		/// protected, instances come from the static registration methods below or from subclasses.
		/// </summary>
		protected IORelationsMetadata()
		{
			m_columns = new esColumnMetadataCollection();
			esColumnMetadata _current;

			// Column: IorelationsGUID
			_current = new esColumnMetadata("IorelationsGUID", 0, typeof(System.Guid), esSystemType.Guid);
			_current.PropertyName = "IorelationsGUID";
			// IorelationsGUID is the only primary key column, and it is marked as having a
			// database default expression, "(newid())".
			_current.IsInPrimaryKey = true;
			_current.HasDefault = true;
			_current.Default = @"(newid())";
			this.m_columns.Add(_current);

			// Column: FkInputs
			_current = new esColumnMetadata("FkInputs", 1, typeof(System.Guid), esSystemType.Guid);
			_current.PropertyName = "FkInputs";
			// The two foreign key columns and the audit columns are all nullable and outside the
			// key.
			_current.IsInPrimaryKey = false;
			_current.IsNullable = true;
			this.m_columns.Add(_current);

			// Column: FkOuputs
			_current = new esColumnMetadata("FkOuputs", 2, typeof(System.Guid), esSystemType.Guid);
			_current.PropertyName = "FkOuputs";
			_current.IsInPrimaryKey = false;
			_current.IsNullable = true;
			this.m_columns.Add(_current);

			// Column: ModifiedBy
			_current = new esColumnMetadata("ModifiedBy", 3, typeof(System.Int32), esSystemType.Int32);
			_current.PropertyName = "ModifiedBy";
			_current.IsInPrimaryKey = false;
			_current.IsNullable = true;
			// A precision of 10 matches the ten decimal digits of Int32.MaxValue (2147483647).
			_current.NumericPrecision = 10;
			this.m_columns.Add(_current);

			// Column: ModifiedOn
			_current = new esColumnMetadata("ModifiedOn", 4, typeof(System.DateTime), esSystemType.DateTime);
			_current.PropertyName = "ModifiedOn";
			_current.IsInPrimaryKey = false;
			_current.IsNullable = true;
			this.m_columns.Add(_current);

			// Column: CreatedOn
			_current = new esColumnMetadata("CreatedOn", 5, typeof(System.DateTime), esSystemType.DateTime);
			_current.PropertyName = "CreatedOn";
			_current.IsInPrimaryKey = false;
			_current.IsNullable = true;
			this.m_columns.Add(_current);

		}
		#endregion

		/// <summary>
		/// Reading meta requires type initialization, which runs the three registrations below, so
		/// the shared instance is already set when this returns.
		/// </summary>
		static public IORelationsMetadata Meta()
		{
			return meta;
		}	

		public Guid DataID
		{
			get { return base.m_dataID; }
		}

		/// <summary>
		/// Always true, since several provider maps are registered and callers pick one by map
		/// name.
		/// </summary>
		public bool MultiProviderMode
		{
			get { return true; }
		}

		public esColumnMetadataCollection Columns
		{
			get	{ return base.m_columns; }
		}

		public esProviderSpecificMetadata GetProviderMetadata(string mapName)
		{
			// The Dictionary indexer throws KeyNotFoundException for a map name that was never
			// registered, so the null branch is reached only for a key stored with a null
			// delegate.
			MapToMeta mapMethod = mapDelegates[mapName];

			if (mapMethod != null)
				return mapMethod(mapName);
			else
				return null;
		}

		#region ColumnNames
		/// <summary>
		/// Database column names, matching the names given to esColumnMetadata in the constructor
		/// and the keys in each provider type map.
		/// </summary>
		public class ColumnNames
		{ 
			public const string IorelationsGUID = "IorelationsGUID";
			public const string FkInputs = "FkInputs";
			public const string FkOuputs = "FkOuputs";
			public const string ModifiedBy = "ModifiedBy";
			public const string ModifiedOn = "ModifiedOn";
			public const string CreatedOn = "CreatedOn";
		}
		#endregion	
		
		#region PropertyNames
		/// <summary>
		/// Entity property names, each spelled the same as its column name here.
		/// </summary>
		public class PropertyNames
		{ 
			public const string IorelationsGUID = "IorelationsGUID";
			public const string FkInputs = "FkInputs";
			public const string FkOuputs = "FkOuputs";
			public const string ModifiedBy = "ModifiedBy";
			public const string ModifiedOn = "ModifiedOn";
			public const string CreatedOn = "CreatedOn";
		}
		#endregion
		
		#region Private Static Methods

		/// <summary>
		/// Runs once as a static field initializer. Under the type lock it creates the dictionary
		/// and the shared instance if this is the first registration, then adds a delegate bound to
		/// meta.esDefault. Dictionary.Add throws ArgumentException if the key is already present.
		/// Invoking the delegate at once builds and caches the map, and the returned 0 only
		/// initializes _esDefault.
		/// </summary>
		static private int RegisterDelegateesDefault()
		{
			lock (typeof(IORelationsMetadata))
			{
				if(IORelationsMetadata.mapDelegates == null)
				{
					IORelationsMetadata.mapDelegates = new Dictionary<string, MapToMeta>();
				}

				if(IORelationsMetadata.meta == null)
				{
					IORelationsMetadata.meta = new IORelationsMetadata();
				}

				MapToMeta mapMethod = new MapToMeta(meta.esDefault);	
				mapDelegates.Add("esDefault", mapMethod);
				mapMethod("esDefault");
			}
			return 0;
		}

		/// <summary>
		/// Builds the map on the first call and returns the cached object afterwards. The stored
		/// key is the literal "esDefault", which matches mapName because this delegate is
		/// registered under that name.
		/// </summary>
		private esProviderSpecificMetadata esDefault(string mapName)
		{			
			if(!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata _providerMetadata = new esProviderSpecificMetadata();			
				// Each entry pairs a column with the provider's column type name and the CLR
				// type's full name, such as "uniqueidentifier" with "System.Guid".
				_providerMetadata.AddTypeMap("IorelationsGUID", new esTypeMap("uniqueidentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkInputs", new esTypeMap("uniqueidentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkOuputs", new esTypeMap("uniqueidentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("ModifiedBy", new esTypeMap("int", typeof(System.Int32).FullName));			
				_providerMetadata.AddTypeMap("ModifiedOn", new esTypeMap("datetime", typeof(System.DateTime).FullName));			
				_providerMetadata.AddTypeMap("CreatedOn", new esTypeMap("datetime", typeof(System.DateTime).FullName));			
				
				
				_providerMetadata.Source = "IORelations";
				_providerMetadata.Destination = "IORelations";
				
				// Stored procedure names for insert, update, delete, load all and load by key; the
				// SQLITE and VISTADB maps repeat the same names.
				_providerMetadata.spInsert = "proc_IORelationsInsert";				
				_providerMetadata.spUpdate = "proc_IORelationsUpdate";		
				_providerMetadata.spDelete = "proc_IORelationsDelete";
				_providerMetadata.spLoadAll = "proc_IORelationsLoadAll";
				_providerMetadata.spLoadByPrimaryKey = "proc_IORelationsLoadByPrimaryKey";
				
								
				this.m_providerMetadataMaps["esDefault"] = _providerMetadata;
			}			
			return this.m_providerMetadataMaps["esDefault"];
		}

		/// <summary>
		/// Same pattern as RegisterDelegateesDefault, for the "SQLITE" map; it runs second because
		/// its field initializer follows _esDefault.
		/// </summary>
		static private int RegisterDelegateSQLITE()
		{
			lock (typeof(IORelationsMetadata))
			{
				if(IORelationsMetadata.mapDelegates == null)
				{
					IORelationsMetadata.mapDelegates = new Dictionary<string, MapToMeta>();
				}

				if(IORelationsMetadata.meta == null)
				{
					IORelationsMetadata.meta = new IORelationsMetadata();
				}

				MapToMeta mapMethod = new MapToMeta(meta.SQLITE);	
				mapDelegates.Add("SQLITE", mapMethod);
				mapMethod("SQLITE");
			}
			return 0;
		}

		private esProviderSpecificMetadata SQLITE(string mapName)
		{			
			if(!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata _providerMetadata = new esProviderSpecificMetadata();			
				// Differs from the esDefault map only in type names: "guid" for the Guid columns
				// and "integer" for ModifiedBy.
				_providerMetadata.AddTypeMap("IorelationsGUID", new esTypeMap("guid", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkInputs", new esTypeMap("guid", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkOuputs", new esTypeMap("guid", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("ModifiedBy", new esTypeMap("integer", typeof(System.Int32).FullName));			
				_providerMetadata.AddTypeMap("ModifiedOn", new esTypeMap("datetime", typeof(System.DateTime).FullName));			
				_providerMetadata.AddTypeMap("CreatedOn", new esTypeMap("datetime", typeof(System.DateTime).FullName));			
				
				
				_providerMetadata.Source = "IORelations";
				_providerMetadata.Destination = "IORelations";
				
				_providerMetadata.spInsert = "proc_IORelationsInsert";				
				_providerMetadata.spUpdate = "proc_IORelationsUpdate";		
				_providerMetadata.spDelete = "proc_IORelationsDelete";
				_providerMetadata.spLoadAll = "proc_IORelationsLoadAll";
				_providerMetadata.spLoadByPrimaryKey = "proc_IORelationsLoadByPrimaryKey";
				
								
				this.m_providerMetadataMaps["SQLITE"] = _providerMetadata;
			}			
			return this.m_providerMetadataMaps["SQLITE"];
		}

		/// <summary>
		/// Registers the "VISTADB" map in the same way, third in initialization order.
		/// </summary>
		static private int RegisterDelegateVISTADB()
		{
			lock (typeof(IORelationsMetadata))
			{
				if(IORelationsMetadata.mapDelegates == null)
				{
					IORelationsMetadata.mapDelegates = new Dictionary<string, MapToMeta>();
				}

				if(IORelationsMetadata.meta == null)
				{
					IORelationsMetadata.meta = new IORelationsMetadata();
				}

				MapToMeta mapMethod = new MapToMeta(meta.VISTADB);	
				mapDelegates.Add("VISTADB", mapMethod);
				mapMethod("VISTADB");
			}
			return 0;
		}

		private esProviderSpecificMetadata VISTADB(string mapName)
		{			
			if(!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata _providerMetadata = new esProviderSpecificMetadata();			
				// VistaDB type names use mixed case ("UniqueIdentifier", "Int", "DateTime");
				// everything else matches the other two maps.
				_providerMetadata.AddTypeMap("IorelationsGUID", new esTypeMap("UniqueIdentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkInputs", new esTypeMap("UniqueIdentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("FkOuputs", new esTypeMap("UniqueIdentifier", typeof(System.Guid).FullName));			
				_providerMetadata.AddTypeMap("ModifiedBy", new esTypeMap("Int", typeof(System.Int32).FullName));			
				_providerMetadata.AddTypeMap("ModifiedOn", new esTypeMap("DateTime", typeof(System.DateTime).FullName));			
				_providerMetadata.AddTypeMap("CreatedOn", new esTypeMap("DateTime", typeof(System.DateTime).FullName));			
				
				
				_providerMetadata.Source = "IORelations";
				_providerMetadata.Destination = "IORelations";
				
				_providerMetadata.spInsert = "proc_IORelationsInsert";				
				_providerMetadata.spUpdate = "proc_IORelationsUpdate";		
				_providerMetadata.spDelete = "proc_IORelationsDelete";
				_providerMetadata.spLoadAll = "proc_IORelationsLoadAll";
				_providerMetadata.spLoadByPrimaryKey = "proc_IORelationsLoadByPrimaryKey";
				
								
				this.m_providerMetadataMaps["VISTADB"] = _providerMetadata;
			}			
			return this.m_providerMetadataMaps["VISTADB"];
		}

	
		#endregion
		
		/// <summary>
		/// Static field initializers run in textual order, so the maps are registered as esDefault,
		/// then SQLITE, then VISTADB. The int values themselves are never read.
		/// </summary>
		static private int _esDefault = IORelationsMetadata.RegisterDelegateesDefault();
		static private int _SQLITE = IORelationsMetadata.RegisterDelegateSQLITE();
		static private int _VISTADB = IORelationsMetadata.RegisterDelegateVISTADB();
		
		/// <summary>
		/// meta and mapDelegates have no initializers, so type initialization does not overwrite
		/// the values the registration calls above have already assigned.
		/// </summary>
		static private IORelationsMetadata meta;
		/// <summary>
		/// Maps a provider map name to the method that builds its metadata, and is shared by all
		/// instances.
		/// </summary>
		protected static Dictionary<string, MapToMeta> mapDelegates;
	}
}
