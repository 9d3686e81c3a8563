/*
 * A typed collection of IORelationsTombstones rows bound to the tombstones metadata. Query, Load
 * and GetDynamicQuery share one stored query, creating it when none exists. Each of them passes
 * the query through InitQuery, so loaded rows come back to this collection and the query uses the
 * collection's connection unless it already has its own. Implicit operators convert the collection
 * to a proxy stub, and to and from a WCF packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	[Serializable]
	abstract public class esIORelationsTombstonesCollection : CollectionBase<IORelationsTombstones>
	{
		protected override IMetadata Meta
		{
			get { return IORelationsTombstonesMetadata.Meta(); }
		}
		
		protected override string GetCollectionName()
		{
			// Matches the XmlType name given to the derived collection class.
			return "IORelationsTombstonesCollection";
		}

		#region Query Logic		
		protected void InitQuery(IORelationsTombstonesQuery query)
		{
			// Routes the query's loaded results to this collection's OnQueryLoaded handler.
			query.OnLoadDelegate = this.OnQueryLoaded;

			// A query that already has a connection keeps it.
			if(!query.es2.HasConnection)
				query.es2.Connection = this.Connection;
		}
		
		private IORelationsTombstonesQuery query;
		
		///<summary>
		/// Gets the querified instance of this collection.
		///</summary>
		[BrowsableAttribute(false)]
		public IORelationsTombstonesQuery Query
		{
			get	
			{ 
				if(this.query == null)
				{
					this.query = new IORelationsTombstonesQuery();
					InitQuery(this.query);
				}

				return this.query; 
			}
		}
		
		public bool Load(IORelationsTombstonesQuery query)
		{
			// Replaces the stored query, so later reads of Query and GetDynamicQuery return the
			// one passed in.
			this.query = query;
			
			InitQuery(this.query);
			
			return this.Query.Load();
		}
		#endregion
		
		#region GetDynamicQuery, HookupQuery
		protected override esDynamicQuery GetDynamicQuery()
		{
			if (this.query == null)
			{
				this.query = new IORelationsTombstonesQuery();
				this.InitQuery(this.query);
			}
			return this.query;
		}

		protected override void HookupQuery(esDynamicQuery query)
		{
			// The cast throws InvalidCastException for any other query type.
			this.InitQuery((IORelationsTombstonesQuery)query);
		}	
		#endregion
		
	}
	
	
	[Serializable]
	[XmlType("IORelationsTombstonesCollection")]
	[DebuggerDisplay("Count = {Count}")]
	[CollectionDataContract]
	public class IORelationsTombstonesCollection : esIORelationsTombstonesCollection, IEnumerable<IORelationsTombstones>
	{
		public IORelationsTombstones FindByPrimaryKey(System.Guid id)
		{
			// Scans the loaded entities. It returns null when no Id matches, and SingleOrDefault
			// throws InvalidOperationException when two entities share the Id.
			return this.SingleOrDefault(e => e.Id == id);
		}

		#region Implicit Operators

		public static implicit operator IORelationsTombstonesCollectionProxyStub(IORelationsTombstonesCollection coll)
		{
			return new IORelationsTombstonesCollectionProxyStub(coll);
		}		
		#endregion	

		#region Typed Wrapper class for WCF Packeting
		/// <summary>
		/// Represents on wire implementation for a <code>IORelationsTombstonesCollection</code>.
		/// </summary>
		[KnownType(typeof(IORelationsTombstones))]
		[DataContract]
		public class IORelationsTombstonesCollectionWCFPacket : esCollectionWCFPacket<IORelationsTombstonesCollection>
		{
			public static implicit operator IORelationsTombstonesCollection(
				IORelationsTombstonesCollectionWCFPacket packet)
			{
				return packet.Collection;
			} 
			
			public static implicit operator IORelationsTombstonesCollectionWCFPacket(
				IORelationsTombstonesCollection collection)
			{
				return new IORelationsTombstonesCollectionWCFPacket() {Collection = collection};
			}
		}
		#endregion

	}
}
