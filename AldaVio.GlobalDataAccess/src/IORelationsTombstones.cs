/*
 * Wraps IORelationsTombstones entities and their collections in XML-serializable proxy stubs, and
 * describes the IORelations_tombstones table to EntitySpaces. One entity stub holds a single
 * entity and exposes its three columns, its extra columns and its row state as serializable
 * properties, hiding column values according to the dirty-columns flag and the deleted state. The
 * collection stub builds stubs from a live collection, filtering by row state and appending
 * deleted entities, and later rebuilds a collection once by attaching each stub's entity. The
 * metadata singleton is created during static field initialization, which registers one delegate
 * per provider map name; each delegate builds that provider's map on first use and caches it.
 */
#region Using directives

using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using EntitySpaces.Core;
using EntitySpaces.Interfaces;
using EntitySpaces.DynamicQuery;

#endregion

namespace AldaVio.GlobalDataAccess
{	
	/// <summary>
	/// Serializable proxy for IORelationsTombstones
	/// </summary>
	[Serializable]
	[XmlType("IORelationsTombstonesProxyStub")]
	public class IORelationsTombstonesProxyStub
	{
		[NonSerialized]
		[XmlIgnore]
		[CLSCompliant(false)]
		public IORelationsTombstones entity;

		/// <summary>
		/// Holds the entity typed as esEntity; the constructors and the lazy Entity getter assign
		/// it together with the entity field, and TheRowState and IncludeColumn read only this one.
		/// </summary>
		[NonSerialized]
		[CLSCompliant(false)]
		[XmlIgnore]
		protected esEntity theEntity;

		/// <summary>
		/// When true, IncludeColumn shows a column only if its name is in the entity's
		/// ModifiedColumns list, so unmodified columns serialize as null.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		protected bool dirtyColumnsOnly = false;
		
		/// <summary>
		/// XmlSerializer needs a parameterless constructor; this one starts from a new, empty
		/// entity.
		/// </summary>
		public IORelationsTombstonesProxyStub()
		{
			this.theEntity = this.entity = new IORelationsTombstones();
		}
		
		public IORelationsTombstonesProxyStub(IORelationsTombstones obj)
		{
			this.theEntity = this.entity = obj;		
		}

		public IORelationsTombstonesProxyStub(IORelationsTombstones obj, bool dirtyColumnsOnly)
		{
			this.theEntity = this.entity = obj;		
			this.dirtyColumnsOnly = dirtyColumnsOnly;
		}		
		

		/// <summary>
		/// Goes through Entity rather than the field, so a stub whose entity is null converts to a
		/// new entity instead of null.
		/// </summary>
		public static implicit operator IORelationsTombstones(IORelationsTombstonesProxyStub entity)
		{
			return entity.Entity;
		}

		/// <summary>
		/// Returns the type of the wrapped entity
		/// </summary>
		public Type GetEntityType()
		{
			return typeof(IORelationsTombstones);
		}
		
		//--------------/
		// Properties
		//--------------/
		
		
		public System.Guid? Id
		{
			get
			{
				// For a deleted entity the key is read from its original value under the column
				// name "ID" (ColumnNames.Id, not the property name "Id"), so a tombstone still
				// carries its key when serialized.
				if(this.Entity.es.IsDeleted)
					return (System.Guid?)this.Entity.GetOriginalColumnValue("ID");
				return this.Entity.Id;				
			}
			
			set
			{
				this.Entity.Id = value;
			}
		}
		public System.Guid? DeletedPK
		{
			get	
			{
				// Example: with dirtyColumnsOnly false and the entity deleted, IncludeColumn
				// returns false and this getter yields null; with dirtyColumnsOnly true it yields
				// the value only if "DeletedPK" was modified.
				return IncludeColumn("DeletedPK") ? this.Entity.DeletedPK : ((System.Guid?)(null));
			}	
			set
			{
				this.Entity.DeletedPK = value;
			}
		}
		public System.DateTime? DeletedDate
		{
			get	
			{
				return IncludeColumn("DeletedDate") ? this.Entity.DeletedDate : ((System.DateTime?)(null));
			}	
			set
			{
				this.Entity.DeletedDate = value;
			}
		}
		
		//------------------------/
		// Custom Properties
		//------------------------/
		
		public string esRowState
		{
			// Carries the row state as its enum name so the receiving side can restore Added,
			// Modified or Deleted through TheRowState. Being declared after the column properties,
			// XmlSerializer reads it after they are set.
			get
			{
				return TheRowState; 
			}
			
			set
			{	
				TheRowState = value; 
			}
		}

		/// <summary>
		/// Private, so XmlSerializer skips it; the setter appends to the entity's existing list
		/// rather than replacing it, so names already present stay and repeats are kept.
		/// </summary>
		private System.Collections.Generic.List<string> ModifiedColumns
		{
			get 
			{
				return this.Entity.es.ModifiedColumns; 
			}
			
			set
			{
				this.Entity.es.ModifiedColumns.AddRange(value); 
			}
		}
		
		/// <summary>
		/// XmlSerializer cannot handle a Dictionary, so this is excluded and _x_ExtraColumns
		/// carries the same data as an array.
		/// </summary>
		[XmlIgnore]
		public System.Collections.Generic.Dictionary<string, object> esExtraColumns
		{
			get	
			{
				return this.Entity.GetExtraColumns();
			}
			
			set
			{
				this.Entity.SetExtraColumns(value);
			}
		}
		
		[XmlArray("_x_ExtraColumns"), XmlArrayItem("_x_ExtraColumns", Type=typeof(System.Collections.DictionaryEntry))]
		public System.Collections.DictionaryEntry[] _x_ExtraColumns
		{
			get
			{
				// Example: two extra columns produce an array of length 2 filled at indexes 0 and
				// 1 in the dictionary's enumeration order.
				Dictionary<string, object> d = this.Entity.GetExtraColumns();
				System.Collections.DictionaryEntry[] a = 
					new System.Collections.DictionaryEntry[d.Count];
					
				int i = 0;
				System.Collections.DictionaryEntry de;
				foreach (KeyValuePair<string, object> kvp in d)
				{
					de = new System.Collections.DictionaryEntry();
					de.Key = kvp.Key;
					de.Value = kvp.Value;
					a[i++] = de;
				}
				
				return a;
			}
			
			set
			{											
				// A new dictionary replaces the entity's extra columns; a repeated key makes
				// Dictionary.Add throw, and a key that is not a string fails the cast.
				Dictionary<string, object> d = new Dictionary<string, object>();
				
				foreach (System.Collections.DictionaryEntry de in value)
				{
					d.Add((string)de.Key, de.Value);
				}
				this.Entity.SetExtraColumns(d);
			}
		}
		
		/// <summary>
		///  Used internally by EntitySpaces.
		/// </summary>
		[XmlIgnore]
		public IORelationsTombstones Entity
		{
			get
			{
				// Lazily creates an entity and assigns both fields, so Entity never returns null.
				if (this.entity == null)
				{					
					this.theEntity = this.entity = new IORelationsTombstones();
				}
				
				return this.entity;
			}
			
			set
			{
				// Only the typed field changes here; theEntity keeps its previous object, and
				// TheRowState and IncludeColumn keep reading that one.
				this.entity = value;		
			}
		}
		
		
		
		/// <summary>
		///  Used internally for retrieving AddNew/Modified/Deleted
		///  information during Xml Serialization.
		/// </summary>
		protected string TheRowState
		{
			get
			{
				return this.theEntity.es.RowState.ToString();
			}
			
			set
			{
				// Each case first calls AcceptChanges so the entity starts from an accepted state
				// before the named state is applied; Deleted goes through MarkAsDeleted. A string
				// outside the four names leaves the state untouched.
				switch (value)
				{
					case "Unchanged":
						this.theEntity.AcceptChanges();
						break;
						
					case "Added":
						this.theEntity.AcceptChanges();
						this.theEntity.es.RowState = esDataRowState.Added;		
						break;

					case "Modified":
						this.theEntity.AcceptChanges();
						this.theEntity.es.RowState = esDataRowState.Modified;		
						break;

					case "Deleted":
						this.theEntity.AcceptChanges();
						this.theEntity.MarkAsDeleted();
						break;
				}
			}
		}
		
		/// <summary>
		/// Rules: with dirtyColumnsOnly, include only columns listed in ModifiedColumns, deleted or
		/// not; otherwise include every column unless the entity is deleted. Example: a deleted
		/// entity with dirtyColumnsOnly false hides DeletedPK and DeletedDate, while Id is still
		/// read from its original value.
		/// </summary>
		protected bool IncludeColumn(string columnName)
		{
			bool includeIt = false;
			
			if (this.dirtyColumnsOnly)
			{
				if (theEntity.es.ModifiedColumns != null && theEntity.es.ModifiedColumns.Contains(columnName))
				{
					includeIt = true;
				}
			}
			else
			{
				if(!this.theEntity.es.IsDeleted)
				{
					includeIt = true;
				}
			}
			
			return includeIt;
		}
	}
	


	/// <summary>
	/// Serializable proxy for IORelationsTombstonesCollection
	/// </summary>
	[Serializable]
	[XmlType("IORelationsTombstonesCollectionProxyStub")]
	public class IORelationsTombstonesCollectionProxyStub
	{
		/// <summary>
		/// Cache filled by GetCollection on its first call and returned on every later call.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		private IORelationsTombstonesCollection _coll = null;
		
		/// <summary>
		/// Public field, so it is the part of this stub that gets serialized.
		/// </summary>
		public System.Collections.Generic.List<IORelationsTombstonesProxyStub> Collection = new System.Collections.Generic.List<IORelationsTombstonesProxyStub>();
		
		/// <summary>
		/// Leaves Collection empty; the other constructors fill it from a live collection.
		/// </summary>
		protected IORelationsTombstonesCollectionProxyStub() { }
		
		public IORelationsTombstonesCollectionProxyStub(esEntityCollection<IORelationsTombstones> coll)
			: this(coll, false, false)
		{
		}
		
		public IORelationsTombstonesCollectionProxyStub(esEntityCollection<IORelationsTombstones> coll, bool dirtyRowsOnly)
			: this(coll, dirtyRowsOnly, false)
		{
		}
		
		
		/// <summary>
		/// Calls GetCollection, so repeated conversions of one stub return the same cached
		/// collection.
		/// </summary>
		public static implicit operator IORelationsTombstonesCollection(IORelationsTombstonesCollectionProxyStub proxyStubCollection)
		{
			return proxyStubCollection.GetCollection();
		}
		
		/// <summary>
		/// Returns the type of the entities held in the collection
		/// </summary>
		public Type GetEntityType()
		{
			return typeof(IORelationsTombstones);
		}
		

		/// <summary>
		/// Added and Modified entities are always kept, Unchanged ones only when dirtyRowsOnly is
		/// false, and any other state is skipped in this loop. Example: one Added and two Unchanged
		/// entities plus one in DeletedEntities with dirtyRowsOnly true yield two stubs, the Added
		/// one followed by the deleted one.
		/// </summary>
		public IORelationsTombstonesCollectionProxyStub(esEntityCollection<IORelationsTombstones> coll, bool dirtyRowsOnly, bool dirtyColumnsOnly)
		{
			foreach (IORelationsTombstones entity in coll)
			{
				switch (entity.RowState)
				{
					case esDataRowState.Added:
					case esDataRowState.Modified:
					{
						this.Collection.Add(new IORelationsTombstonesProxyStub(entity, dirtyColumnsOnly));
						break;
					}
						
					case esDataRowState.Unchanged:
					{
						if (!dirtyRowsOnly)
						{
							this.Collection.Add(new IORelationsTombstonesProxyStub(entity, dirtyColumnsOnly));
						}
						break;
					}
				}
			}

			// On Server Side we need to serialize the deleted entities
			// to communicate these deleted entities with the client tier			
			if (coll.es.DeletedEntities != null)
			{
				foreach (IORelationsTombstones entity in coll.es.DeletedEntities)
				{
					this.Collection.Add(new IORelationsTombstonesProxyStub(entity, dirtyColumnsOnly));
				}										
			}
		}
		
		
		/// <summary>
		/// Utility function for converting a proxy stub to a real entity collection
		/// </summary>				
		public IORelationsTombstonesCollection GetCollection()
		{
			// Built only once; changes made to Collection afterwards are not reflected in the
			// returned collection.
			if (this._coll == null)
			{							
				this._coll = new IORelationsTombstonesCollection();
				
				foreach (IORelationsTombstonesProxyStub entityProxy in this.Collection)
				{
					// Attaches each stub's entity in list order, so a deleted stub's entity is
					// attached together with the rest.
					this._coll.AttachEntity(entityProxy.Entity);
				}
			}
			
			return this._coll;
		}
		
	}
	

	

	

	

	/// <summary>
	/// Encapsulates the 'IORelations_tombstones' table
	/// </summary>

	[Serializable]
	public class IORelationsTombstonesMetadata : esMetadata, IMetadata
	{
		#region Class Constructor - Singleton Pattern Implementation
		
		/// <summary>
		/// Initializers run in declaration order: the first call creates meta and mapDelegates, and
		/// the later two reuse them. Each returns 0; the fields exist only to trigger registration.
		/// </summary>
		private static int _esDefault = RegisterDelegateesDefault();
		private static int _SQLITE = RegisterDelegateSQLITE();
		private static int _VISTADB = RegisterDelegateVISTADB();
		
		/// <summary>
		///  Protected constructor for Singleton pattern implementation.  The <see cref="Meta"/> method
		/// is the global access point for the one instance of this class.
		/// </summary>
		
		protected IORelationsTombstonesMetadata()
		{
			// Columns get positions 0 to 2; Id is the primary key with a database default
			// expression, and the other two are nullable.
			m_columns = new esColumnMetadataCollection();
			esColumnMetadata c;
			c = new esColumnMetadata(IORelationsTombstonesMetadata.ColumnNames.Id, 0, typeof(System.Guid), esSystemType.Guid);
			c.PropertyName = IORelationsTombstonesMetadata.PropertyNames.Id;
			c.IsInPrimaryKey = true;
			c.HasDefault = true;
			c.Default = @"(newid())";
			m_columns.Add(c);

			c = new esColumnMetadata(IORelationsTombstonesMetadata.ColumnNames.DeletedPK, 1, typeof(System.Guid), esSystemType.Guid);
			c.PropertyName = IORelationsTombstonesMetadata.PropertyNames.DeletedPK;
			c.IsNullable = true;
			m_columns.Add(c);

			c = new esColumnMetadata(IORelationsTombstonesMetadata.ColumnNames.DeletedDate, 2, typeof(System.DateTime), esSystemType.DateTime);
			c.PropertyName = IORelationsTombstonesMetadata.PropertyNames.DeletedDate;
			c.IsNullable = true;
			m_columns.Add(c);


		}
		
		/// <summary>
		///  Shortcut to the one instance of this singleton.
		/// </summary>

		public static IORelationsTombstonesMetadata Meta()
		{
			// Returns the instance created by the first static registration call.
			return meta;
		}	
		
		static int RegisterDelegateesDefault()
		{
			// This is only executed once per the life of the application			
			lock (typeof(IORelationsTombstonesMetadata))
			{
                if(IORelationsTombstonesMetadata.mapDelegates == null)
                {
                    IORelationsTombstonesMetadata.mapDelegates = new Dictionary<string, esMetadata.MapToMeta>();
                }
                
                if (IORelationsTombstonesMetadata.meta == null)
                {
                    IORelationsTombstonesMetadata.meta = new IORelationsTombstonesMetadata();
                }

				// The delegate is bound to the singleton and invoked once here so the provider map
				// is built and cached during registration.
				MapToMeta mapDelegate = new MapToMeta(meta.esDefault);
				mapDelegates.Add("esDefault", mapDelegate);
				mapDelegate("esDefault");
			}
			return 0;
		}

		esProviderSpecificMetadata esDefault(string mapName)
		{					
			// Checks the cache by mapName but stores and reads under "esDefault";
			// GetProviderMetadata only calls this delegate with "esDefault", so both keys match.
			if (!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata meta = new esProviderSpecificMetadata();




				// Type maps are keyed by property name and give the provider's database type and
				// the matching CLR type.
				meta.AddTypeMap("Id", new esTypeMap("uniqueidentifier", "System.Guid"));			
				meta.AddTypeMap("DeletedPK", new esTypeMap("uniqueidentifier", "System.Guid"));			
				meta.AddTypeMap("DeletedDate", new esTypeMap("datetime", "System.DateTime"));		
				
				// Reads and writes target the same table, and each operation maps to a fixed
				// stored procedure name.
				meta.Source = "IORelations_tombstones";
				meta.Destination = "IORelations_tombstones";
				meta.spInsert = "proc_IORelations_tombstonesInsert";				
				meta.spUpdate = "proc_IORelations_tombstonesUpdate";		
				meta.spDelete = "proc_IORelations_tombstonesDelete";
				meta.spLoadAll = "proc_IORelations_tombstonesLoadAll";
				meta.spLoadByPrimaryKey = "proc_IORelations_tombstonesLoadByPrimaryKey";
				
				this.m_providerMetadataMaps["esDefault"] = meta;
			}

			return this.m_providerMetadataMaps["esDefault"];
		}

		static int RegisterDelegateSQLITE()
		{
			// This is only executed once per the life of the application			
			lock (typeof(IORelationsTombstonesMetadata))
			{
                if(IORelationsTombstonesMetadata.mapDelegates == null)
                {
                    IORelationsTombstonesMetadata.mapDelegates = new Dictionary<string, esMetadata.MapToMeta>();
                }
                
                if (IORelationsTombstonesMetadata.meta == null)
                {
                    IORelationsTombstonesMetadata.meta = new IORelationsTombstonesMetadata();
                }

				MapToMeta mapDelegate = new MapToMeta(meta.SQLITE);
				mapDelegates.Add("SQLITE", mapDelegate);
				mapDelegate("SQLITE");
			}
			return 0;
		}

		esProviderSpecificMetadata SQLITE(string mapName)
		{					
			if (!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata meta = new esProviderSpecificMetadata();


				// Same as esDefault except that the Guid columns use the type name "guid".
				meta.AddTypeMap("Id", new esTypeMap("guid", "System.Guid"));			
				meta.AddTypeMap("DeletedPK", new esTypeMap("guid", "System.Guid"));			
				meta.AddTypeMap("DeletedDate", new esTypeMap("datetime", "System.DateTime"));		
				
				
				
				meta.Source = "IORelations_tombstones";
				meta.Destination = "IORelations_tombstones";
				meta.spInsert = "proc_IORelations_tombstonesInsert";				
				meta.spUpdate = "proc_IORelations_tombstonesUpdate";		
				meta.spDelete = "proc_IORelations_tombstonesDelete";
				meta.spLoadAll = "proc_IORelations_tombstonesLoadAll";
				meta.spLoadByPrimaryKey = "proc_IORelations_tombstonesLoadByPrimaryKey";
				
				this.m_providerMetadataMaps["SQLITE"] = meta;
			}

			return this.m_providerMetadataMaps["SQLITE"];
		}

		static int RegisterDelegateVISTADB()
		{
			// This is only executed once per the life of the application			
			lock (typeof(IORelationsTombstonesMetadata))
			{
                if(IORelationsTombstonesMetadata.mapDelegates == null)
                {
                    IORelationsTombstonesMetadata.mapDelegates = new Dictionary<string, esMetadata.MapToMeta>();
                }
                
                if (IORelationsTombstonesMetadata.meta == null)
                {
                    IORelationsTombstonesMetadata.meta = new IORelationsTombstonesMetadata();
                }

				MapToMeta mapDelegate = new MapToMeta(meta.VISTADB);
				mapDelegates.Add("VISTADB", mapDelegate);
				mapDelegate("VISTADB");
			}
			return 0;
		}

		esProviderSpecificMetadata VISTADB(string mapName)
		{					
			if (!m_providerMetadataMaps.ContainsKey(mapName))
			{
				esProviderSpecificMetadata meta = new esProviderSpecificMetadata();


				// Same as esDefault except for the capitalization of the database type names.
				meta.AddTypeMap("Id", new esTypeMap("UniqueIdentifier", "System.Guid"));			
				meta.AddTypeMap("DeletedPK", new esTypeMap("UniqueIdentifier", "System.Guid"));			
				meta.AddTypeMap("DeletedDate", new esTypeMap("DateTime", "System.DateTime"));		
				
				
				meta.Source = "IORelations_tombstones";
				meta.Destination = "IORelations_tombstones";
				meta.spInsert = "proc_IORelations_tombstonesInsert";				
				meta.spUpdate = "proc_IORelations_tombstonesUpdate";		
				meta.spDelete = "proc_IORelations_tombstonesDelete";
				meta.spLoadAll = "proc_IORelations_tombstonesLoadAll";
				meta.spLoadByPrimaryKey = "proc_IORelations_tombstonesLoadByPrimaryKey";
				
				this.m_providerMetadataMaps["VISTADB"] = meta;
			}

			return this.m_providerMetadataMaps["VISTADB"];
		}

		#endregion
		
        static private IORelationsTombstonesMetadata meta;

		#region MultiProviderMode
		public Guid DataID
		{
			get { return this.m_dataID; }
		}
	
		/// <summary>
		/// Always true, so EntitySpaces selects the map by name through GetProviderMetadata.
		/// </summary>
		public bool MultiProviderMode
		{
			get { return true; }
		}

        protected static Dictionary<string, esMetadata.MapToMeta> mapDelegates;
		#endregion

		#region Property Names Class

        /// <summary>
        /// Same as ColumnNames except for Id, whose property name "Id" differs from its column name
        /// "ID".
        /// </summary>
        public class PropertyNames
        { 
            
			public const string Id = "Id";
			public const string DeletedPK = "DeletedPK";
			public const string DeletedDate = "DeletedDate";	
		}
		#endregion	
		
		#region Column Names Class

        public class ColumnNames
        { 
            
			public const string Id = "ID";
			public const string DeletedPK = "DeletedPK";
			public const string DeletedDate = "DeletedDate";	
		}
		#endregion	
		
		#region Columns Collection
		public esColumnMetadataCollection Columns
		{
			get	{ return this.m_columns; }
		}
		#endregion		
		
		public esProviderSpecificMetadata GetProviderMetadata(string mapName)
		{
            // The dictionary indexer throws KeyNotFoundException for a name not registered, and
            // registration never stores a null delegate, so a registered name always reaches the
            // delegate call.
            MapToMeta mapDelegate = (MapToMeta)mapDelegates[mapName];

			if (mapDelegate != null)
				return mapDelegate(mapName);
			else
				return null;
		}
	}
}
