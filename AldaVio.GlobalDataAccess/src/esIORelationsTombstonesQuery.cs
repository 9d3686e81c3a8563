/*
 * Exposes the Id, DeletedPK and DeletedDate columns of the IORelations_tombstones metadata as
 * query items for where clauses. Every property access builds a new item.
 * IORelationsTombstonesQuery is the concrete type to create.
 */
using System;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Query columns of the IORelations_tombstones table.
	/// </summary>
	[Serializable]
	abstract public class esIORelationsTombstonesQuery : esDynamicQuery
	{
		protected override IMetadata Meta
		{
			get { return IORelationsTombstonesMetadata.Meta(); }
		}

		public esQueryItem Id
		{
			get { return new esQueryItem(IORelationsTombstonesMetadata.ColumnNames.Id); }
		}

		public esQueryItem DeletedPK
		{
			get { return new esQueryItem(IORelationsTombstonesMetadata.ColumnNames.DeletedPK); }
		}

		public esQueryItem DeletedDate
		{
			get { return new esQueryItem(IORelationsTombstonesMetadata.ColumnNames.DeletedDate); }
		}
	}


	[Serializable]
	[XmlType("IORelationsTombstonesQuery")]
	public class IORelationsTombstonesQuery : esIORelationsTombstonesQuery
	{
	}
}
