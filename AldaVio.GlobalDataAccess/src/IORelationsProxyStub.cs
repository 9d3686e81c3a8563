/*
 * Wraps one IORelations entity so XmlSerializer can write it and rebuild it. Each public column
 * property reads through to the entity, and on deserialization writes into the fresh entity made
 * by the parameterless constructor. Getters return null for columns that IncludeColumn rejects, so
 * with dirtyColumnsOnly only modified columns carry values, and a deleted row carries only its
 * original key. esRowState carries the row state as text. _x_ExtraColumns flattens extra columns
 * into a DictionaryEntry array, because XmlSerializer cannot serialize a Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EntitySpaces.Core;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Interfaces;
using System.Security.Permissions;
using System.Security;
using System.Xml.Serialization;

/// <summary>
/// Represents a Proxy stub for IORelationsEntity.
/// </summary>
/// <remarks>
/// Used by the XML Serialization process.
/// </remarks>
namespace AldaVio.GlobalDataAccess
{
	[Serializable]
	[XmlType("IORelationsProxyStub")]
	public class IORelationsProxyStub
	{
		#region Constructors

		/// <summary />
		public IORelationsProxyStub()
		{
			// XmlSerializer

			this.theEntity = this.entity = new IORelations();
		}

		/// <summary />
		public IORelationsProxyStub(IORelations obj)
		{
			// entity and theEntity point to the same object: property getters go through Entity,
			// while TheRowState and IncludeColumn read theEntity directly.
			this.theEntity = this.entity = obj;
		}

		/// <summary />
		public IORelationsProxyStub(IORelations obj, bool dirtyColumnsOnly)
		{
			this.theEntity = this.entity = obj;
			// The flag is not serialized, so it shapes only the written output; a deserialized
			// stub has it false.
			this.dirtyColumnsOnly = dirtyColumnsOnly;
		}

		#endregion
							
					
		#region Public Methods

		public static implicit operator IORelations(IORelationsProxyStub entity)
		{
			return entity.Entity;
		}

		public Type GetEntityType()
		{
			return typeof(IORelations);
		}
				
		#endregion		
						
					
		#region Public Properties

		public System.Guid? IorelationsGUID
		{
			get
			{
				// A deleted entity's key is read from its original column value, so the stub still
				// identifies which row to delete.
				if (this.Entity.es.IsDeleted)
					return (System.Guid?)this.Entity.GetOriginalColumnValue("IorelationsGUID");
				else
					return this.Entity.IorelationsGUID;
			}
			set	{ this.Entity.IorelationsGUID = value; }
		}

		public System.Guid? FkInputs
		{
			get
			{
				if(IncludeColumn("FkInputs"))
					return this.Entity.FkInputs;
				return null;
			}
			set { this.Entity.FkInputs = value; }
		}

		public System.Guid? FkOuputs
		{
			get
			{
				if(IncludeColumn("FkOuputs"))
					return this.Entity.FkOuputs;
				return null;
			}
			set { this.Entity.FkOuputs = value; }
		}

		public System.Int32? ModifiedBy
		{
			get
			{
				if(IncludeColumn("ModifiedBy"))
					return this.Entity.ModifiedBy;
				return null;
			}
			set { this.Entity.ModifiedBy = value; }
		}

		public System.DateTime? ModifiedOn
		{
			get
			{
				if(IncludeColumn("ModifiedOn"))
					return this.Entity.ModifiedOn;
				return null;
			}
			set { this.Entity.ModifiedOn = value; }
		}

		public System.DateTime? CreatedOn
		{
			get
			{
				if(IncludeColumn("CreatedOn"))
					return this.Entity.CreatedOn;
				return null;
			}
			set { this.Entity.CreatedOn = value; }
		}

		#endregion		
						
		#region Data Properties

		/// <summary>
		/// Setting it runs AcceptChanges before forcing the state, so column values set earlier
		/// become the row's accepted data.
		/// </summary>
		public string esRowState
		{
			get { return this.TheRowState; }
			set { this.TheRowState = value; }
		}

		private List<string> ModifiedColumns
		{
			get { return this.Entity.es.ModifiedColumns; }
			set { this.Entity.es.ModifiedColumns.AddRange(value); }
		}
		
		// ExtraColumns
		[XmlIgnore]
		public Dictionary<string, object> esExtraColumns
		{
			get { return this.Entity.GetExtraColumns(); }
			set { this.Entity.SetExtraColumns(value); }
		}

		// ExtraColumns
		[XmlArray("_x_ExtraColumns")]
		[XmlArrayItemAttribute("_x_ExtraColumns", typeof(System.Collections.DictionaryEntry))]
		public System.Collections.DictionaryEntry[] _x_ExtraColumns
		{
			get
			{
				// Copies each extra column into an array of the same size. For example, two extra
				// columns give a two-element array in dictionary enumeration order.
				Dictionary<string, object> extraColumns = this.Entity.GetExtraColumns();
				System.Collections.DictionaryEntry[] collection = new System.Collections.DictionaryEntry[extraColumns.Count];

				int i = 0;
				foreach (KeyValuePair<string, object> kvp in extraColumns)
				{
					collection[i] = new System.Collections.DictionaryEntry();
					collection[i].Key = kvp.Key;
					collection[i].Value = kvp.Value;
					i++;
				}

				return collection;
			}
			set
			{
				Dictionary<string, object> extraColumns = new Dictionary<string, object>();

				// A duplicate key throws ArgumentException.
				for(int i = 0; i < value.Length; i++)
					extraColumns.Add((string)value[i].Key, value[i].Value);

				this.Entity.SetExtraColumns(extraColumns);
			}
		}	
		#endregion
		
		#region Protected Properties

		[XmlIgnore]
		public IORelations Entity
		{
			get
			{
				// Creates a blank entity when none is set and points theEntity at it as well, so
				// TheRowState and IncludeColumn see the same object.
				if(this.entity == null)
					this.theEntity = this.entity = new IORelations();

				return this.entity;
			}

			set { this.entity = value; }
		}

		#endregion

		#region Protected Methods

		// RowState ~ esRowState ~ .NET DataRowState Enumeration
		protected string TheRowState
		{
			get { return this.theEntity.es.RowState.ToString(); }
			set 
			{
				// Every recognised value first calls AcceptChanges. Added and Modified are then
				// forced, and Deleted goes through MarkAsDeleted. Any other string, such as
				// "Detached", leaves the entity untouched.
				switch (value)
				{
					case "Unchanged":
						this.theEntity.AcceptChanges();
						break;

					case "Added":
						this.theEntity.AcceptChanges();
						this.theEntity.es.RowState = EntitySpaces.Interfaces.esDataRowState.Added;
						break;

					case "Modified":
						this.theEntity.AcceptChanges();
						this.theEntity.es.RowState = EntitySpaces.Interfaces.esDataRowState.Modified;
						break;

					case "Deleted":
						this.theEntity.AcceptChanges();
						this.theEntity.MarkAsDeleted();
						break;
				}
			
			}
		}

		protected bool IncludeColumn(string columnName)
		{
			// With dirtyColumnsOnly, a column is included only when the entity's ModifiedColumns
			// lists it. Otherwise every column is included unless the entity is deleted. For
			// example, a deleted entity serialized without dirtyColumnsOnly yields null for
			// FkInputs and the other non-key columns.
			bool includeColumn = false;

			if (this.dirtyColumnsOnly)
			{
				if (this.theEntity.es.ModifiedColumns != null)
				{
					if (this.theEntity.es.ModifiedColumns.Contains(columnName))
						includeColumn = true;
				}
			}
			else
			{
				if(!this.theEntity.es.IsDeleted)
					includeColumn = true;
			}
		
			return includeColumn;
		}	
		#endregion
				
		#region Protected Fields
		[NonSerialized]
		[XmlIgnore]
		[CLSCompliant(false)]
		public IORelations entity;

		[NonSerialized]
		[XmlIgnore]
		[CLSCompliant(false)]
		protected esEntity theEntity;

		/// <summary>
		/// Defaults to false, which includes all columns of a non-deleted entity.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		protected bool dirtyColumnsOnly;

		#endregion
	}
}
