/*
 * COM-visible contract for one named table of vdTableRecord items. Records are reached by name
 * lookup or by index, one record can be set as active, and add and remove report their result as a
 * bool.
 */
using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.Table
{
	[Guid("6D03C3FF-007A-42d1-8E26-08E429DDF1E0"), ComVisible(true)]
	public interface IvdTable
	{
		string TableName { get; }
		vdTableRecord ActiveTable { get; set; }
		bool AddItem(vdTableRecord value);
		bool Contains(vdTableRecord item);
		bool Contains(string name);
		int Count { get; }
		vdTableRecord FindName(string name);
		vdTableRecord this[string name] { get; }
		vdTableRecord this[int index] { get; }
		void RemoveAll();
		bool RemoveItem(vdTableRecord Object);
	}
}
