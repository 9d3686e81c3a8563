/*
 * COM-visible contract for a named record. Its values are read by property name or by index, it
 * carries extra xProperties, and it keeps a list of vdPrimary objects that reference it.
 * ReferencesCount and GetReferenceObjects take a getDeleted flag for references marked deleted.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Table
{
	[Guid("1A73563C-6ABC-4e71-B4A5-7B2C8500BED1"), ComVisible(true)]
	public interface IvdTableRecord
	{
		void AddReferenceObject(vdPrimary primary);
		bool ContainsReferenceObject(vdPrimary primary);
		string Name { get; set; }
		vdXProperties xProperties { get; }
		object this[string propertyName] { get; set; }
		object this[int index] { get; }
		void RemoveReferenceObject(vdPrimary primary);
		void UpdateReferenceObjects();
		int ReferencesCount(bool getDeleted);
		vdPrimariesList GetReferenceObjects(bool getDeleted);
		int Count { get; }
	}
}
