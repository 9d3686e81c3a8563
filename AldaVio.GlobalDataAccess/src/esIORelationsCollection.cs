/*
 * Holds IORelations rows loaded by a query kept in a single field. Query, Load and the framework's
 * GetDynamicQuery all read or replace that same instance. InitQuery hooks up the load callback and
 * lends the collection's connection to any query that has none. The concrete collection adds
 * lookup by key, a conversion to its proxy stub and a WCF packet wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Core;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Base collection for IORelations; queries share the collection's connection.
	/// </summary>
	[Serializable]
	abstract public class esIORelationsCollection : CollectionBase<IORelations>
	{
		protected override IMetadata Meta
		{
			get { return IORelationsMetadata.Meta(); }
		}
		
		protected override string GetCollectionName()
		{
			return "IORelationsCollection";
		}

		#region Query Logic		
		protected void InitQuery(IORelationsQuery query)
		{
			query.OnLoadDelegate = this.OnQueryLoaded;

			if(!query.es2.HasConnection)
				query.es2.Connection = this.Connection;
		}
		
		private IORelationsQuery query;
		
		///<summary>
		/// Gets the querified instance of this collection.
		///</summary>
		[BrowsableAttribute(false)]
		public IORelationsQuery Query
		{
			get	
			{ 
				if(this.query == null)
				{
					this.query = new IORelationsQuery();
					InitQuery(this.query);
				}

				return this.query; 
			}
		}
		
		public bool Load(IORelationsQuery query)
		{
			// The given query replaces any stored one, so later calls to Query and GetDynamicQuery
			// return it.
			this.query = query;
			
			InitQuery(this.query);
			
			return this.Query.Load();
		}
		#endregion
		
		#region GetDynamicQuery, HookupQuery
		protected override esDynamicQuery GetDynamicQuery()
		{
			// This shares its field with Query, so a query built through Query is the one the
			// framework loads.
			if (this.query == null)
			{
				this.query = new IORelationsQuery();
				this.InitQuery(this.query);
			}
			return this.query;
		}

		protected override void HookupQuery(esDynamicQuery query)
		{
			// The cast throws InvalidCastException for a query of any other type.
			this.InitQuery((IORelationsQuery)query);
		}	
		#endregion
		
	}
	
	
	[Serializable]
	[XmlType("IORelationsCollection")]
	[DebuggerDisplay("Count = {Count}")]
	[CollectionDataContract]
	public class IORelationsCollection : esIORelationsCollection, IEnumerable<IORelations>
	{
		public IORelations FindByPrimaryKey(System.Guid iorelationsGUID)
		{
			// Searches only the rows already loaded. It returns null when no row matches and
			// throws InvalidOperationException when more than one row has the key.
			return this.SingleOrDefault(e => e.IorelationsGUID == iorelationsGUID);
		}

		#region Implicit Operators

		public static implicit operator IORelationsCollectionProxyStub(IORelationsCollection coll)
		{
			return new IORelationsCollectionProxyStub(coll);
		}		
		#endregion	

		#region Typed Wrapper class for WCF Packeting
		/// <summary>
		/// Represents on wire implementation for a <code>IORelationsCollection</code>.
		/// </summary>
		[KnownType(typeof(IORelations))]
		[DataContract]
		public class IORelationsCollectionWCFPacket : esCollectionWCFPacket<IORelationsCollection>
		{
			public static implicit operator IORelationsCollection(
				IORelationsCollectionWCFPacket packet)
			{
				// Unwraps the collection carried by the packet.
				return packet.Collection;
			} 
			
			public static implicit operator IORelationsCollectionWCFPacket(
				IORelationsCollection collection)
			{
				// Wraps the collection in a new packet for the wire.
				return new IORelationsCollectionWCFPacket() {Collection = collection};
			}
		}
		#endregion

	}
}
