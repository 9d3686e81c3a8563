/*
 * COM-visible collection of vdTable objects keyed by table name. AddTableRecord and GetTableRecord
 * reach a record in one call from a table name and a record name.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Table
{
	[Guid("B45CEB12-0018-4172-A20C-8119563CA1D5"), ComVisible(true)]
	public interface IvdTables
	{
		vdTable Add(string TableName);
		vdTableRecord AddTableRecord(string TableName, string RecordName);
		vdTableRecord GetTableRecord(string TableName, string RecordName);
		bool Contains(string TableName);
		int Count { get; }
		vdTable Find(string TableName);
		vdTable this[int index] { get; }
		vdTable this[string TableName] { get; }
		void RemoveAll();
		bool RemoveItem(string TableName);
	}
}
