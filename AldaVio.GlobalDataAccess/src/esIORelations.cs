/*
 * Maps one row of the IORelations table onto an entity with nullable typed properties. Each
 * property is read and written by column name through the EntitySpaces base, which raises
 * OnPropertyChanged only when a setter reports a change. Loading by key picks either a dynamic
 * query or the stored procedure, based on the SQL access type, and both paths end in the base
 * Load. SetProperty sends strings through the esStrings view returned by str(), which converts
 * text to and from the typed properties. The concrete IORelations class adds a key-only delete and
 * a conversion to its proxy stub.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Base for an IORelations row: a relation between an input and an output, with who changed it
	/// and when.
	/// </summary>
	[Serializable]
	[DataContract]
	abstract public class esIORelations : EntityBase
	{		
	
		#region LoadByPrimaryKey

		///<summary>
		/// Loads an <see cref="IORelations"/>.
		/// </summary>
		/// <param name="iorelationsGUID"></param>
		/// <returns>Returns <see langword="true"/> if successful; <see langword="false"/> if it failed to load, due to an exception or missing data.</returns>
		public virtual bool LoadByPrimaryKey(System.Guid iorelationsGUID)
		{
			// The connection's access type decides the path; any value other than DynamicSQL goes
			// to the stored procedure.
			if (this.es.Connection.SqlAccessType == esSqlAccessType.DynamicSQL)
				return this.LoadByPrimaryKeyDynamic(iorelationsGUID); 
			else 
				return this.LoadByPrimaryKeyStoredProcedure(iorelationsGUID);
		}

		///<summary>
		/// Loads an <see cref="IORelations"/>.
		/// </summary>
		/// <param name="sqlAccessType">An <see cref="esSqlAccessType"/> enum value.</param>
		/// <param name="iorelationsGUID"></param>
		/// <returns>Returns <see langword="true"/> if successful; <see langword="false"/> if it failed to load, due to an exception or missing data.</returns>		
		public virtual bool LoadByPrimaryKey(esSqlAccessType sqlAccessType, System.Guid iorelationsGUID)
		{
			// This is the same choice as the overload above, but the caller's sqlAccessType takes
			// the place of the connection setting.
			if (sqlAccessType == esSqlAccessType.DynamicSQL)
				return this.LoadByPrimaryKeyDynamic(iorelationsGUID); 
			else 
				return this.LoadByPrimaryKeyStoredProcedure(iorelationsGUID);
		}

		private bool LoadByPrimaryKeyDynamic(System.Guid iorelationsGUID)
		{
			IORelationsQuery query = new IORelationsQuery();
			// The where clause compares the key column with the given GUID. Load then installs
			// this query as the entity's Query, replacing any earlier one.
			query.Where(query.IorelationsGUID == iorelationsGUID);

			return this.Load(query);
		}

		private bool LoadByPrimaryKeyStoredProcedure(System.Guid iorelationsGUID)
		{
			esParameters parms = new esParameters();
			// This parameter name must match the one declared by the stored procedure named in
			// es.spLoadByPrimaryKey.
			parms.Add("IorelationsGUID", iorelationsGUID);
			return this.Load(esQueryType.StoredProcedure, this.es.spLoadByPrimaryKey, parms);
		}
		
		#endregion
		
		#region Properties
			
		/// <summary>
		/// Maps to IORelations.IorelationsGUID
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Guid? IorelationsGUID
		{
			get
			{
				return base.GetSystemGuid("IorelationsGUID");
				
			}
			
			set
			{
				// SetSystemGuid returns true only when the stored value changed, so setting the
				// same GUID twice raises one change notice.
				if(base.SetSystemGuid("IorelationsGUID", value))
					this.OnPropertyChanged("IorelationsGUID");
			}
		}
			
		/// <summary>
		/// Maps to IORelations.FkInputs
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Guid? FkInputs
		{
			get
			{
				return base.GetSystemGuid("FkInputs");
				
			}
			
			set
			{
				if(base.SetSystemGuid("FkInputs", value))
					this.OnPropertyChanged("FkInputs");
			}
		}
			
		/// <summary>
		/// Maps to IORelations.FkOuputs
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Guid? FkOuputs
		{
			get
			{
				// The string must match the column name in the metadata exactly, including this
				// spelling, because values are looked up by name.
				return base.GetSystemGuid("FkOuputs");
				
			}
			
			set
			{
				if(base.SetSystemGuid("FkOuputs", value))
					this.OnPropertyChanged("FkOuputs");
			}
		}
			
		/// <summary>
		/// Maps to IORelations.ModifiedBy
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.Int32? ModifiedBy
		{
			get
			{
				return base.GetSystemInt32("ModifiedBy");
				
			}
			
			set
			{
				if(base.SetSystemInt32("ModifiedBy", value))
					this.OnPropertyChanged("ModifiedBy");
			}
		}
			
		/// <summary>
		/// Maps to IORelations.ModifiedOn
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.DateTime? ModifiedOn
		{
			get
			{
				return base.GetSystemDateTime("ModifiedOn");
				
			}
			
			set
			{
				if(base.SetSystemDateTime("ModifiedOn", value))
					this.OnPropertyChanged("ModifiedOn");
			}
		}
			
		/// <summary>
		/// Maps to IORelations.CreatedOn
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public virtual System.DateTime? CreatedOn
		{
			get
			{
				return base.GetSystemDateTime("CreatedOn");
				
			}
			
			set
			{
				if(base.SetSystemDateTime("CreatedOn", value))
					this.OnPropertyChanged("CreatedOn");
			}
		}

		#endregion

		#region String Properties

		///<summary>
		/// Override SetProperties so values like "&amp;nbsp;" get converted after LoadFromReader() pulls from the database.
		///</summary>
		public override void SetProperties(IDictionary values)
		{
			// Each key is passed to SetProperty, so an unknown name throws there and stops the
			// loop, leaving the earlier keys already set.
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
			// Columns are found by property name in the metadata returned by Meta.
			esColumnMetadata col = this.Meta.Columns.FindByPropertyName(name);
			
			if (col != null)
			{
				// Null and strings go through the string view. An empty string clears the column,
				// and text such as a GUID or a number is parsed. Text that does not parse throws
				// from that conversion.
				if (value == null || value is System.String)
				{
					// Use the strongly typed property
					switch (name)
					{							
						case "IorelationsGUID": this.str().IorelationsGUID = (string)value; break;							
						case "FkInputs": this.str().FkInputs = (string)value; break;							
						case "FkOuputs": this.str().FkOuputs = (string)value; break;							
						case "ModifiedBy": this.str().ModifiedBy = (string)value; break;							
						case "ModifiedOn": this.str().ModifiedOn = (string)value; break;							
						case "CreatedOn": this.str().CreatedOn = (string)value; break;
						// A mapped column with no case here is left unchanged.
						default:
							break;
					}
				}
				else
				{
					// Other values are assigned through the typed property only when they already
					// have the column's CLR type. For example, an Int32 for ModifiedBy is set,
					// while an Int64 is not assigned.
					switch (name)
					{
						
						case "IorelationsGUID": if (value == null || value is System.Guid) this.IorelationsGUID = (System.Guid?)value; this.OnPropertyChanged("IorelationsGUID"); break;
						
						case "FkInputs": if (value == null || value is System.Guid) this.FkInputs = (System.Guid?)value; this.OnPropertyChanged("FkInputs"); break;
						
						case "FkOuputs": if (value == null || value is System.Guid) this.FkOuputs = (System.Guid?)value; this.OnPropertyChanged("FkOuputs"); break;
						
						case "ModifiedBy": if (value == null || value is System.Int32) this.ModifiedBy = (System.Int32?)value; this.OnPropertyChanged("ModifiedBy"); break;
						
						case "ModifiedOn": if (value == null || value is System.DateTime) this.ModifiedOn = (System.DateTime?)value; this.OnPropertyChanged("ModifiedOn"); break;
						
						case "CreatedOn": if (value == null || value is System.DateTime) this.CreatedOn = (System.DateTime?)value; this.OnPropertyChanged("CreatedOn"); break;
						default:
							break;
					}
				}
			}		
			else if (this.ContainsColumn(name))
			{
				// A name that is not a mapped property but is a column of the loaded data is
				// stored as a raw column value, without conversion.
				base.SetColumn(name, value);
			}
			else
			{
				// The name is neither a mapped property nor a loaded column, so it is rejected
				// with an exception.
				throw new Exception("SetProperty Error: '" + name + "' not found");
			}
		}
		
		/// <summary>
		/// Use esIORelations.str().FkInputs to set property as a string.
		/// <code>
		/// subclass.str().FkInputs = your_input.ToString();
		/// subclass.Save();
		/// </code>
		///
		/// If you want to set back a null values use code like this: 
		/// <code>
		/// subclass.FkInputs = null;
		/// subclass.str().FkInputs = string.Empty;
		/// </code>
		///</summary>
		public esStrings str()
		{
			// The view is created on first use and kept, so every call returns the same view for
			// this entity.
			if (esstrings == null)
			{
				esstrings = new esStrings(this);
			}
			
			return esstrings;
		}

		/// <summary>
		/// Text view of the entity. Each property converts between a string and the entity's typed
		/// property. Reading turns null into an empty string, and writing null or an empty string
		/// sets null.
		/// </summary>
		public sealed class esStrings
		{
			public esStrings(esIORelations entity) 
			{
				this.entity = entity;
			}

			#region IorelationsGUID

			public System.String IorelationsGUID
			{
				get
				{
					System.Guid? data = entity.IorelationsGUID;
					// Convert.ToString gives the GUID's default hyphenated form, which the setter
					// below can parse back.
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					// new Guid throws a FormatException for text that is not a GUID.
					if(value == null || value.Length == 0)
						entity.IorelationsGUID = null;
					else
						entity.IorelationsGUID = new System.Guid(value);
				}
			}
			#endregion

			#region FkInputs

			public System.String FkInputs
			{
				get
				{
					System.Guid? data = entity.FkInputs;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.FkInputs = null;
					else
						entity.FkInputs = new System.Guid(value);
				}
			}
			#endregion

			#region FkOuputs

			public System.String FkOuputs
			{
				get
				{
					System.Guid? data = entity.FkOuputs;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.FkOuputs = null;
					else
						entity.FkOuputs = new System.Guid(value);
				}
			}
			#endregion

			#region ModifiedBy

			public System.String ModifiedBy
			{
				get
				{
					System.Int32? data = entity.ModifiedBy;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					// Example: "42" sets ModifiedBy to 42 and "" sets it to null. Convert.ToInt32
					// throws for text that is not a number or lies outside the Int32 range.
					if(value == null || value.Length == 0)
						entity.ModifiedBy = null;
					else
						entity.ModifiedBy = System.Convert.ToInt32(value);
				}
			}
			#endregion

			#region ModifiedOn

			public System.String ModifiedOn
			{
				get
				{
					System.DateTime? data = entity.ModifiedOn;
					// The date is formatted with the current culture, so text read back by the
					// setter is parsed under that same culture.
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.ModifiedOn = null;
					else
						entity.ModifiedOn = System.Convert.ToDateTime(value);
				}
			}
			#endregion

			#region CreatedOn

			public System.String CreatedOn
			{
				get
				{
					System.DateTime? data = entity.CreatedOn;
					return data == null ? string.Empty : System.Convert.ToString(data.Value);
				}
			
				set
				{
					if(value == null || value.Length == 0)
						entity.CreatedOn = null;
					else
						entity.CreatedOn = System.Convert.ToDateTime(value);
				}
			}
			#endregion


			/// <summary>
			/// The entity that every property reads and writes; the constructor sets it once.
			/// </summary>
			private esIORelations entity;
		}

		/// <summary>
		/// This field is not serialized, so it is null after deserialization and str() rebuilds it
		/// on demand.
		/// </summary>
		[NonSerialized]
		private esStrings esstrings;
		#endregion

		protected override IMetadata Meta
		{
			// Metadata that SetProperty uses to find columns by property name.
			get { return IORelationsMetadata.Meta(); }
		}

		#region Query Logic
		protected void InitQuery(IORelationsQuery query)
		{
			// The load callback is hooked onto every query passed in. A connection the query
			// already has is kept; otherwise the query takes the entity's connection.
			query.OnLoadDelegate = this.OnQueryLoaded;

			if(!query.es2.HasConnection)
				query.es2.Connection = this.Connection;
		}
		
		/// <summary>
		/// This field is left out of the data contract; Query creates a fresh query on demand.
		/// </summary>
		[IgnoreDataMember]
		private IORelationsQuery query;
		
		public IORelationsQuery Query
		{
			get	
			{ 
				if(query == null)
				{
					query = new IORelationsQuery();
					InitQuery(query);
				}

				return query; 
			}
		}
		
		public bool Load(IORelationsQuery query)
		{
			// The given query replaces any stored one, so Query afterwards returns it together
			// with its where clause.
			this.query = query;
			
			InitQuery(this.query);
			
			return this.Query.Load();
		}
		#endregion
	}
	
	
	[Serializable()]
	[XmlType("IORelations")]
	[DataContract()]
	[DebuggerDisplay("Data = {Debug}")]
	[KnownType(typeof(IORelations))]
	public class IORelations : esIORelations
	{

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		override protected esEntityDebuggerView[] Debug 
		{ 
			get { return base.Debug; }
		}

		public override esEntity CreateInstance()
		{
			// The base uses this to create new entities of the concrete type.
			return new IORelations();
		}

		#region Save & FlushAll
		
		/// <summary>
		/// Deletes by key without loading.
		/// </summary>
		static public void Delete(System.Guid iorelationsGUID)
		{
			IORelations obj = new IORelations();
			obj.IorelationsGUID = iorelationsGUID;
			// AcceptChanges marks the key-only entity as an unchanged existing row. MarkAsDeleted
			// then makes Save issue a delete by key instead of an insert, without loading the row.
			obj.AcceptChanges();
			obj.MarkAsDeleted();
			obj.Save();
		}
		
		static public void Delete(System.Guid iorelationsGUID, esSqlAccessType sqlAccessType)
		{
			IORelations obj = new IORelations();
			obj.IorelationsGUID = iorelationsGUID;
			obj.AcceptChanges();
			obj.MarkAsDeleted();
			// This works like the overload above, but the save uses the caller's access type.
			obj.Save(sqlAccessType);
		}
		#endregion

		public static implicit operator IORelationsProxyStub(IORelations entity)
		{
			// Wraps the entity in its proxy stub wherever an IORelations is assigned to a stub.
			return new IORelationsProxyStub(entity);
		}
	}	
}
