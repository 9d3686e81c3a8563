// A stand-in for the EntitySpaces entity collection: the entities a query loaded, those attached
// to it and those marked deleted, saved together; and the WCF packet that carries a collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Interfaces;

namespace EntitySpaces.Core
{
	[Serializable]
	public abstract class esEntityCollection<T> : IEnumerable<T>, IEntityOwner where T : esEntity, new()
	{
		private List<T> entities = new List<T>();
		private List<T> deletedEntities;

		[NonSerialized]
		private esConnection connection;

		[NonSerialized]
		private esEntityCollectionData data;

		protected abstract IMetadata Meta { get; }

		protected abstract string GetCollectionName();

		protected abstract esDynamicQuery GetDynamicQuery();

		protected abstract void HookupQuery(esDynamicQuery query);

		public esEntityCollectionData es
		{
			get
			{
				if (this.data == null)
					this.data = new esEntityCollectionData(this);
				return this.data;
			}
		}

		public int Count
		{
			get { return this.entities.Count; }
		}

		protected esConnection Connection
		{
			get
			{
				if (this.connection == null)
					this.connection = new esConnection();
				return this.connection;
			}
		}

		/// <summary>
		/// Adds an entity as it is, keeping its row state; a deleted one goes to the deleted entities.
		/// </summary>
		public void AttachEntity(T entity)
		{
			entity.owner = this;
			if (entity.RowState == esDataRowState.Deleted)
				this.DeletedList.Add(entity);
			else
				this.entities.Add(entity);
		}

		/// <summary>
		/// Attaches an entity; the collection data contract of the generated collections reads items back through it.
		/// </summary>
		public void Add(T entity)
		{
			this.AttachEntity(entity);
		}

		/// <summary>
		/// Saves every entity, the deleted ones last, which then leave the collection.
		/// </summary>
		public void Save()
		{
			foreach (T entity in this.entities)
				entity.Save();

			if (this.deletedEntities != null)
			{
				foreach (T entity in this.deletedEntities)
				{
					entity.Save();
					entity.owner = null;
				}
				this.deletedEntities = null;
			}
		}

		/// <summary>
		/// The loaded rows replace what the collection held.
		/// </summary>
		protected bool OnQueryLoaded(DataTable table)
		{
			this.entities.Clear();
			this.deletedEntities = null;

			foreach (DataRow row in table.Rows)
			{
				T entity = new T();
				entity.connection = this.Connection;
				entity.LoadRow(row);
				entity.owner = this;
				this.entities.Add(entity);
			}
			return table.Rows.Count > 0;
		}

		void IEntityOwner.OnMarkedAsDeleted(esEntity entity)
		{
			T item = (T)entity;
			if (this.entities.Remove(item))
				this.DeletedList.Add(item);
		}

		private List<T> DeletedList
		{
			get
			{
				if (this.deletedEntities == null)
					this.deletedEntities = new List<T>();
				return this.deletedEntities;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.entities.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public class esEntityCollectionData
		{
			private esEntityCollection<T> collection;

			internal esEntityCollectionData(esEntityCollection<T> collection)
			{
				this.collection = collection;
			}

			/// <summary>
			/// The entities marked deleted and not saved yet; null when there are none.
			/// </summary>
			public IEnumerable<T> DeletedEntities
			{
				get { return this.collection.deletedEntities; }
			}
		}
	}

	[DataContract]
	public class esCollectionWCFPacket<T>
	{
		[DataMember]
		public T Collection { get; set; }
	}
}
