using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Base for a record of a deleted IORelations row: its own Id, the deleted key and when it was
	/// deleted.
	/// </summary>
	[Serializable]
	[DataContract]
	abstract public class esIORelationsTombstones : EntityBase
	{		
	
		#region LoadByPrimaryKey

		///<summary>
		/// Loads an <see cref="IORelationsTombstones"/>.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>Returns <see langword="true"/> if successful; <see langword="false"/> if it failed to load, due to an exception or missing data.</returns>
		public virtual bool LoadByPrimaryKey(System.Guid id)
		{
			// Connection's access type picks a dynamic query or the stored procedure.
			if (this.es.Connection.SqlAccessType == esSqlAccessType.DynamicSQL)
				return this.LoadByPrimaryKeyDynamic(id); 
			else 
				return this.LoadByPrimaryKeyStoredProcedure(id);
		}

		///<summary>
		/// Loads an <see cref="IORelationsTombstones"/>.
		/// </summary>
		/// <param name="sqlAccessType">An <see cref="esSqlAccessType"/> enum value.</param>
		/// <param name="id"></param>
		/// <returns>Returns <see langword="true"/> if successful; <see langword="false"/> if it failed to load, due to an exception or missing data.</returns>		
		public virtual bool LoadByPrimaryKey(esSqlAccessType sqlAccessType, System.Guid id)
		{
			if (sqlAccessType == esSqlAccessType.DynamicSQL)
				return this.LoadByPrimaryKeyDynamic(id); 
			else 
				return this.LoadByPrimaryKeyStoredProcedure(id);
		}

		private bool LoadByPrimaryKeyDynamic(System.Guid id)
		{
			IORelationsTombstonesQuery query = new IORelationsTombstonesQuery();
			query.Where(query.Id == id);

			return this.Load(query);
		}

		private bool LoadByPrimaryKeyStoredProcedure(System.Guid id)
		{
			esParameters parms = new esParameters();
			parms.Add("Id", id);
			return this.Load(esQueryType.StoredProcedure, this.es.spLoadByPrimaryKey, parms);
		}
		
		#endregion
		
		#region Properties

			
		/// <summary>
		/// Maps to IORelationsTombstones.Id
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Guid? Id
		{
			get
			{
				// Column is named ID while the property is Id.
				return base.GetSystemGuid("ID");
				
			}
			
			set
			{
				// PropertyChanged is raised only when the set reports a change.
				if(base.SetSystemGuid("ID", value))
					this.OnPropertyChanged("Id");
			}
		}
		
		/// <summary>
		/// Maps to IORelationsTombstones.DeletedPK
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Guid? DeletedPK
		{
			get
			{
				return base.GetSystemGuid("DeletedPK");
				
			}
			
			set
			{
				if(base.SetSystemGuid("DeletedPK", value))
					this.OnPropertyChanged("DeletedPK");
			}
		}
		
		/// <summary>
		/// Maps to IORelationsTombstones.DeletedDate
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.DateTime? DeletedDate
		{
			get
			{
				return base.GetSystemDateTime("DeletedDate");
				
			}
			
			set
			{
				if(base.SetSystemDateTime("DeletedDate", value))
					this.OnPropertyChanged("DeletedDate");
			}
		}

		#endregion

		#region String Properties

		///<summary>
		/// Override SetProperties so values like "&amp;nbsp;" get converted after LoadFromReader() pulls from the database.
		///</summary>
		public override void SetProperties(IDictionary values)
		{
			// Each value goes through SetProperty so strings are converted to typed values.
			foreach (string propertyName in values.Keys)
			{
				this.SetProperty(propertyName, values[propertyName]);
			}					
		}

		///<summary>
		/// Override SetProperty so values like "&amp;nbsp;" get converted when the SetProperty method is called, when you manually load an entity from another entity.
		///</summary>
		public override void SetProperty(string name, object value)
		{
			esColumnMetadata col = this.Meta.Columns.FindByPropertyName(name);
			
			if (col != null)
			{
				// Null and strings are parsed through str(); other values must already be the
				// column's type.
				if (value == null || value is System.String)
				{
					// Use the strongly typed property
					switch (name)
					{
							
						case "Id": this.str().Id = (string)value; break;							
						case "DeletedPK": this.str().DeletedPK = (string)value; break;							
						case "DeletedDate": this.str().DeletedDate = (string)value; break;
						default:
							break;
					}
				}
				else
				{
					switch (name)
					{
						
						// A value of the wrong type is skipped, yet PropertyChanged is still
						// raised.
						case "Id": if (value == null || value is System.Guid) this.Id = (System.Guid?)value; this.OnPropertyChanged("Id"); break;
						
						case "DeletedPK": if (value == null || value is System.Guid) this.DeletedPK = (System.Guid?)value; this.OnPropertyChanged("DeletedPK"); break;
						
						case "DeletedDate": if (value == null || value is System.DateTime) this.DeletedDate = (System.DateTime?)value; this.OnPropertyChanged("DeletedDate"); break;
						default:
							break;
					}
				}
			}		
			else if (this.ContainsColumn(name))
			{
				// Extra columns not in the metadata are stored as raw values.
				base.SetColumn(name, value);
			}
			else
			{
				// A name neither in metadata nor in the row throws.
				throw new Exception("SetProperty Error: '" + name + "' not found");
			}
		}
		
		/// <summary>
		/// Use esIORelationsTombstones.str().Id to set property as a string.
		/// <code>
		/// subclass.str().Id = your_input.ToString();
		/// subclass.Update();
		/// </code>
		///
		/// If you want to set back a null values use code like this: 
		/// <code>
		/// subclass.Id = null;
		/// subclass.str().Id = string.Empty;
		/// </code>
		///</summary>
		public esStrings str()
		{
			if (esstrings == null)
			{
				esstrings = new esStrings(this);
			}
			
			return esstrings;
		}

		public sealed class esStrings
		{
			public esStrings(esIORelationsTombstones entity) 
			{
				this.entity = entity;
			}
			
			#region Id

			public System.String Id
			{
				get
				{
					System.Guid? data = entity.Id;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					// Null or empty clears the value; any other text must parse or Guid throws
					// FormatException.
					if(value == null || value.Length == 0)
						entity.Id = null;
					else
						entity.Id = new System.Guid(value);
				}
			}
			#endregion

			#region DeletedPK

			public System.String DeletedPK
			{
				get
				{
					System.Guid? data = entity.DeletedPK;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.DeletedPK = null;
					else
						entity.DeletedPK = new System.Guid(value);
				}
			}
			#endregion

			#region DeletedDate

			public System.String DeletedDate
			{
				get
				{
					System.DateTime? data = entity.DeletedDate;
					// Uses the current culture, and ToDateTime in the setter parses with it too,
					// so the round trip depends on the same culture.
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.DeletedDate = null;
					else
						entity.DeletedDate = System.Convert.ToDateTime(value);
				}
			}
			#endregion


			private esIORelationsTombstones entity;
		}

		[NonSerialized]
		private esStrings esstrings;
		#endregion

		protected override IMetadata Meta
		{
			get { return IORelationsTombstonesMetadata.Meta(); }
		}

		#region Query Logic
		protected void InitQuery(IORelationsTombstonesQuery query)
		{
			query.OnLoadDelegate = this.OnQueryLoaded;

			if(!query.es2.HasConnection)
				query.es2.Connection = this.Connection;
		}
		
		[IgnoreDataMember]
		private IORelationsTombstonesQuery query;
		
		public IORelationsTombstonesQuery Query
		{
			get	
			{ 
				if(query == null)
				{
					query = new IORelationsTombstonesQuery();
					InitQuery(query);
				}

				return query; 
			}
		}
		
		public bool Load(IORelationsTombstonesQuery query)
		{
			this.query = query;
			
			InitQuery(this.query);
			
			return this.Query.Load();
		}
		#endregion
	}
	
	
	[Serializable()]
	[XmlType("IORelationsTombstones")]
	[DataContract()]
	[DebuggerDisplay("Data = {Debug}")]
	[KnownType(typeof(IORelationsTombstones))]
	public class IORelationsTombstones : esIORelationsTombstones
	{

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		override protected esEntityDebuggerView[] Debug 
		{ 
			get { return base.Debug; }
		}

		public override esEntity CreateInstance()
		{
			return new IORelationsTombstones();
		}

		#region Save & FlushAll
		
		/// <summary>
		/// Deletes by key without loading: after AcceptChanges the key is the original value the
		/// delete statement uses.
		/// </summary>
		static public void Delete(System.Guid id)
		{
			IORelationsTombstones obj = new IORelationsTombstones();
			obj.Id = id;
			// Force the row to look deleted
			obj.AcceptChanges();
			obj.MarkAsDeleted();
			obj.Save();
		}
		
		static public void Delete(System.Guid id, esSqlAccessType sqlAccessType)
		{
			IORelationsTombstones obj = new IORelationsTombstones();
			obj.Id = id;
			// Force the row to look deleted
			obj.AcceptChanges();
			obj.MarkAsDeleted();
			obj.Save(sqlAccessType);
		}
		#endregion

		public static implicit operator IORelationsTombstonesProxyStub(IORelationsTombstones entity)
		{
			return new IORelationsTombstonesProxyStub(entity);
		}
	}	
}
