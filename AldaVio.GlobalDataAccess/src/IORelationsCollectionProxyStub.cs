using System;
using System.Collections.Generic;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;
using System.Security.Permissions;
using System.Security;
using System.Xml.Serialization;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Represents a Proxy stub for IORelationsCollection.
	/// </summary>
	/// <remarks>
	/// Used by the XML Serialization process.
	/// </remarks>
	[Serializable]
	[XmlType("IORelationsCollectionProxyStub")]
	public class IORelationsCollectionProxyStub
	{
		[NonSerialized]
		[XmlIgnore]
		private IORelationsCollection _coll;

		#region Protected Constructors

		/// <summary>
		/// Used by XmlSerializer only
		/// </summary>
		protected IORelationsCollectionProxyStub()
		{
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Sends every row and every column.
		/// </summary>
		public IORelationsCollectionProxyStub(esEntityCollection<IORelations> coll)
			: this(coll, false, false)
		{
		}

		public IORelationsCollectionProxyStub(esEntityCollection<IORelations> coll, bool dirtyRowsOnly)
			: this(coll, dirtyRowsOnly, false)
		{
		}

		#endregion

		#region Public Implicit Operators

		public static implicit operator IORelationsCollection(IORelationsCollectionProxyStub proxyStubCollection)
		{
			return proxyStubCollection.GetCollection();
		}

		#endregion

		#region Public Methods - Utility methods

		public System.Type GetEntityType()
		{
			return typeof(IORelations);
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Deleted entities are always added, even when dirtyRowsOnly is set, so deletes reach the
		/// other side.
		/// </summary>
		public IORelationsCollectionProxyStub(esEntityCollection<IORelations> coll, 
													   bool dirtyRowsOnly, bool dirtyColumnsOnly)
		{
			foreach (IORelations entity in coll)
			{
				// Don't include the Detached Rows, they are never filled
				switch (entity.RowState)
				{
					case EntitySpaces.Interfaces.esDataRowState.Added:
						this.Collection.Add(new IORelationsProxyStub(entity, dirtyColumnsOnly));
						break;
					// Detached rows are dropped.
					case EntitySpaces.Interfaces.esDataRowState.Detached:
						break;
					case EntitySpaces.Interfaces.esDataRowState.Unchanged:
						// Unchanged rows are sent only in full mode; Added and Modified always go.
						if (!dirtyRowsOnly)
							this.Collection.Add(new IORelationsProxyStub(entity, dirtyColumnsOnly));
						break;
					case EntitySpaces.Interfaces.esDataRowState.Modified:
						this.Collection.Add(new IORelationsProxyStub(entity, dirtyColumnsOnly));
						break;
				}
			}

			// Handle Deleted Entities
			if (coll.es.DeletedEntities != null)
			{
				foreach (IORelations deleted in coll.es.DeletedEntities)
				{
					this.Collection.Add(new IORelationsProxyStub(deleted, dirtyColumnsOnly));
				}
			}
		}

		/// <summary>
		/// Builds the collection once and caches it; stubs added to Collection afterwards are not
		/// reflected.
		/// </summary>
		public IORelationsCollection GetCollection()
		{
			// This method is used for XML Serialization
			// However, we don't want to serialize the Coll so we have a public Collection list
			// for just that purpose.

			if (this._coll == null)
			{
				this._coll = new IORelationsCollection();

				foreach (IORelationsProxyStub stub in this.Collection)
				{
					// Attach keeps each entity's row state, so deserialized adds, edits and
					// deletes are saved as such.
					this._coll.AttachEntity(stub.Entity);
				}
			}

			return this._coll;
		}

		#endregion

		#region Public Fields
		
		/// <summary>
		/// Public field so XmlSerializer writes the stubs; the built collection itself is not
		/// serialized.
		/// </summary>
		public List<IORelationsProxyStub> Collection = new List<IORelationsProxyStub>();

		#endregion
	}
}
