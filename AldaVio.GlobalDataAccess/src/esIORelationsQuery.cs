/*
 * Exposes each IORelations column as an esQueryItem named from the metadata, for building where
 * clauses such as query.IorelationsGUID == key. Every property access returns a new item.
 * IORelationsQuery is the concrete type that the entity and the collection create.
 */
using System;
using System.Xml.Serialization;
using EntitySpaces.DynamicQuery;
using EntitySpaces.Interfaces;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Query columns of the IORelations table.
	/// </summary>
	[Serializable]
	abstract public class esIORelationsQuery : esDynamicQuery
	{
		protected override IMetadata Meta
		{
			get { return IORelationsMetadata.Meta(); }
		}

		public esQueryItem IorelationsGUID
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.IorelationsGUID); }
		}

		public esQueryItem FkInputs
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.FkInputs); }
		}

		public esQueryItem FkOuputs
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.FkOuputs); }
		}

		public esQueryItem ModifiedBy
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.ModifiedBy); }
		}

		public esQueryItem ModifiedOn
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.ModifiedOn); }
		}

		public esQueryItem CreatedOn
		{
			get { return new esQueryItem(IORelationsMetadata.ColumnNames.CreatedOn); }
		}
	}


	[Serializable]
	[XmlType("IORelationsQuery")]
	public class IORelationsQuery : esIORelationsQuery
	{
	}
}
