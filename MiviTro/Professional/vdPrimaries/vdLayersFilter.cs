using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Exceptions;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Class vdLayersFilter. 
	/// <para> Hold a list of vdLayersFilterClass and return a vdLayers from document layers that is the filtered layers.
	/// Each layers filter can be owned by other Layer filter or by a layer group.(see GroupOwner property).
	/// Also a vdLayersFilter item is stored in the corresponding table vdLayersFilters located in vdDocument.LayersFilters.
	/// (see <see cref="vdLayersFilters"/>)</para>
	/// </summary>
	/// <remarks>
	/// <para>A vdLayersFilter property can be changed in any time by using unlock/lock mechanism.</para>
	/// <para>To create a new Layer Filter in our API you can use 
	/// Owner Layer Filter or Layer Group.
	/// Owner Layer Filter must be attached to a document.
	/// Layer Filter must have an Owner Table. It means LayerFilter must be attached to LayersFilter Table vdLayersFilters.
	/// <example> 
	/// <code lang="VB.NET">
	///      'create Layer Filter With CreateNewLayerFilter and add it in vdLayersFilter table.
	///       Dim MyLayerFilter As vdLayersFilter = vdDoc.LayersFilters.CreateNewLayerFilter()
	///      'after we must add to the filter the vdLayersFilterClass Items.So we get the FilterClass of the layerfilter.
	///       Dim MyLayersFilterClass As vdLayersFilterClass = MyLayerFilter.AddNewClassFilter()
	///      'we set the value of the proper filter.
	///       MyLayersFilterClass.Name = "A-*"
	/// </code>
	/// <code lang="C#">
	///      //create Layer Filter With CreateNewLayerFilter and add it in vdLayersFilter table.
	///       vdLayersFilter MyLayerFilter = vdDoc.LayersFilters.CreateNewLayerFilter();
	///      //after we must add to the filter the vdLayersFilterClass Items.
	///      //So we get an instance of the FilterClass by calling the Addnewclassfilter of the of the layerfilter.
	///       vdLayersFilterClass MyLayersFilterClass = MyLayerFilter.AddNewClassFilter();
	///      //we set the value of the proper filter.
	///       MyLayersFilterClass.Name = "A-*";
	/// </code> 
	/// </example>
	/// </para>
	/// </remarks>
	/// <seealso cref="vdLayersFilterClass">vdLayersFilterClass Class</seealso>
	/// <seealso cref="vdLayersFilters">vdLayersFilters Table</seealso>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdLayersFilter))]
    [Guid("8E60D4F8-E4A6-4c42-AD34-A59B8DA76DEB")]
	public class vdLayersFilter : vdPrimary, System.Collections.IEnumerable, IvdLayersFilter
	{
		/// <summary>
		/// Holds the filter classes in insertion order; AddItem skips null and any item already
		/// present by Equals, so the list never holds duplicates.
		/// </summary>
		private vdArray<vdLayersFilterClass> mList = new vdArray<vdLayersFilterClass>();
		private string mFilterName;
		/// <summary>
		/// Only a vdLayersFilter or a vdLayersGroup is ever stored here through the setter;
		/// DeSerialize assigns it directly without that check.
		/// </summary>
		private vdPrimary mGroupOwner;
		/// <summary>
		/// constructor
		/// </summary>
		public vdLayersFilter()
			: base()
		{
		}
		/// <summary>
		/// constructor
		/// </summary>
		public vdLayersFilter(string name)
		{
			this.mFilterName = name;
		}
		/// <summary>
		/// constructor
		/// </summary>
		public vdLayersFilter(string name, vdDocument Document)
		{
			// The document is set before the name so the filter belongs to the document from the
			// start, even though no table owns it yet.
			this.SetUnRegisterDocument(Document);
			this.mFilterName = name;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		public override void Dispose()
		{
			// Base disposal runs first; when the filter still has an owner table, the group owner
			// and the filter classes are left in place.
			base.Dispose();
			if (this.Owner != null)
				return;
			this.GroupOwner = null;
			this.RemoveAll();
		}
		/// <summary>
		/// Accase property for the FilterName
		/// Get or set the name of the layer filter.
		/// if this value set to the same value that is currently setted, has no effect.
		/// Name property exceptions: 
		/// - Throws InvalidArgumentException if value do not meet specs of table name(see IsValidTableName ).
		/// - Throws CannotRenameException if the Owner of the Layer group is vdLayersFilters Table and value is the same as any other
		///   Table FilterName(uniquness is case insensative).
		///   In any other case CannotRenameException is not thrown.(possible only group owner is LayerFilter).
		/// </summary>
		/// <remarks>
		/// <para>layerFilter are used for improve productivity when working with complex projects that each project has a lot of
		/// layers.The main idea is to create a layer group for example with name "All Layers" and then create a layer filter with name
		/// ="XYZ-*" for example ,that will contain all the layers that name starts with XYZ followed by any other character.
		/// Then if in layer manager we enable this filter all the unnecessary layers will hidden and the user will use the layers he want.
		/// This odering makes the using faster because the user can not accidalety place an entity to a wrong layer and the work flow
		/// becomes more constant.</para>
		/// <para>Exceptions:</para> 
		/// <para>Throws InvalidArgumentException if value do not meet specs of table name(see IsValidTableName ).</para>
		/// <para>Throws CannotRenameException if the Owner of the Layer group is vdLayersFilters Table and value is the same as
		/// any other Table FilterName(uniquness is case insensitive).
		/// In any other case CannotRenameException is not thrown.(possible only group owner is LayerFilter).</para>
		/// </remarks>
		public string FilterName
		{
			get
			{
				// A null name is replaced by a fixed default on first read, so the getter never
				// returns null.
				if (this.mFilterName == null)
					this.mFilterName = "Unonymus";
				return this.mFilterName;
			}
			set
			{
				// An ordinal-style culture comparison: a change of letter case alone counts as a
				// rename and goes through validation.
				if (string.Compare(value, this.mFilterName, System.StringComparison.InvariantCulture) == 0)
					return;
				// A handler of the before-modify event can veto the rename, and the name is then
				// kept without an exception.
				if (!this.RaiseOnBeforeModify("FilterName", value))
					return;
				if (!InvalidTableNameException.IsTableNameValid(value))
					throw new InvalidTableNameException();
				if (this.Owner != null)
				{
					// Uniqueness is checked only when the owner is the filters table; a filter
					// owned by anything else can take any valid name.
					if (this.Owner is vdLayersFilters)
					{
						vdLayersFilters layers = this.Owner as vdLayersFilters;

						vdLayersFilter findexisting = layers.FindName(value);
						if (findexisting != null)
						{
							// Renaming to a name already held by this same filter is allowed, so a
							// case-only change of its own name passes.
							if (findexisting != this)
								throw new CannotRenameException(value);
						}

						// renaming also rehash the dictionary
						layers.DictRename(this, this.mFilterName, value);
					}
				}
				// History is recorded before the field changes, so the value that is overwritten
				// is still available to the history entry.
				this.AddHistory("FilterName", value);
				if (value == null)
					this.mFilterName = null;
				else
					this.mFilterName = new string(value.ToCharArray());
				this.RaiseOnAfterModify("FilterName");
			}
		}

		/// <summary>
		/// Returns the count of vdLayersFilterClasss that contained in this layer filter.
		/// </summary>
		public int Count
		{
			get { return this.mList.Count; }
		}
		/// <summary>
		/// Array-style access of the filterclasses belong to this vdLayersFilter.
		/// Index is the zero base index of the items in the filterclasses list.
		/// </summary>
		public vdLayersFilterClass this[int index]
		{
			get
			{
				return this.mList[index];
			}
		}
		/// <summary> 
		/// Removes all items from the vdLayersFilter
		/// </summary>
		public void RemoveAll()
		{
			this.mList.RemoveAll();
		}
		/// <summary>
		/// This is the way else of adding to this list
		/// </summary>
		public void AddItem(vdLayersFilterClass value)
		{
			if (value == null)
				return;
			if (this.FindItem(value) == true)
				return;
			this.mList.AddItem(value);
		}
		/// <summary>
		/// add a vdLayersFilterClass object to the list
		/// </summary>
		public void Add(object item)
		{
			this.AddItem(item as vdLayersFilterClass);
		}
		///<summary>Removes the vdLayersFilterClass item at index.</summary>
		public void RemoveAt(int Index)
		{
			if (this.mList.IsValidRemoveIndex(Index) == false)
				throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
			vdLayersFilterClass item = this.mList[Index];

			this.mList.RemoveAt(Index);
		}
		///<summary>Removes a vdLayersFilterClass object from the collection.</summary>
		///<returns>True if item was removed.</returns>
		public bool RemoveItem(vdLayersFilterClass Object)
		{
			if (Object == null)
				return false;
			if (this.FindItem(Object) == false)
				return false;

			bool ok = this.mList.RemoveItem(Object);

			return ok;
		}

		/// <summary>
		/// find an item known by pointer
		/// </summary>
		public bool FindItem(vdLayersFilterClass item)
		{
			if (item == null)
				return false;
			// A linear scan using Equals, so adding N classes one at a time costs O(N squared)
			// comparisons.
			foreach (vdLayersFilterClass cur in this)
			{
				if (cur.Equals(item))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Does nothing for this object.
		/// </summary>
		/// <param name="_from">vdPrimary object</param>
		/// <param name="thisdocument">Document of all objects</param>
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
		}
		/// <summary>
		/// initialize members
		/// </summary>
		public override void InitializeProperties()
		{
			this.RemoveAll();
			// Resets to the same default name the getter falls back to, after clearing all filter
			// classes.
			this.mFilterName = "Unonymus";
			base.InitializeProperties();
		}
		public override string ToString()
		{
			return base.ToString() + " " + this.Count.ToString() + " Items";
		}

		/// <summary>
		/// Return the Enumerator of filter classes
		/// </summary>
		/// <returns>IEnumerator</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.mList.GetEnumerator();
		}
		/// <returns>Returns the GroupOwner vdLayersFilter that owns this object.</returns>
		/// <summary>
		/// This property returns always the Owner of vdLayersFilter.
		/// </summary>
		/// <remarks>
		/// <para>GroupOwner allow us to think the layers filters tree acording to the following rules:</para>
		/// <para>Rule1: we have an main layer filter tree and in order to retrive the proper filtered vdLayers we must
		/// start from the bottom node (last leaf ) and graw down and up the tree until we reach the main tree trunk.</para>
		/// <para>Rule2: Each vdLayersFilterClass hold an array of strings for name filtering.Each of this string compare with the
		/// layer name. The result of the comparison must be true in order to achieve a true repsonse.</para>
		/// <para>Rule3: Several vdLayersFilterClasses are inside a vdLayersFilter. Repeats Rule2.</para>
		/// <para>Rule4: Several vdLayersFilters filters are organized as a tree. The result is organized again in the
		/// tree. Each node of tree hold a vdLayersFilter that holds a list of vdLayersFilterClasses</para>
		/// <para>Rule5: The applying filter is done acording to the following scenario. Each vdLayersFilterClass inside a vdLayersFilter
		/// filter the corresponding layers until is reach the top node of the tree.</para>
		/// <para>Rule6: If groupowner is null then the filtering process is applied in all doc layers.</para>
		/// <para>Rule7: If groupowner is an instance of vdLayersFilter then the filtering process is applied to the result
		/// of that filter until we reach the bottom of the tree.</para>
		/// <para>Rule8: If in the tree there is a vdLayersGroup all the filtering proccess is applied on the vdLayers of it.</para>
		/// </remarks>
		public vdPrimary GroupOwner
		{
			get
			{
				return this.mGroupOwner;
			}
			set
			{
				// Null and any other type are ignored without error, so once set the group owner
				// cannot be cleared through this setter.
				if (value != null)
				{
					if (value is vdLayersFilter || value is vdLayersGroup)
					{
						this.mGroupOwner = value;
					}
				}
			}
		}
		/// <summary>
		/// True also when the list has no classes at all, so a filter with no classes passes every
		/// candidate layer through.
		/// </summary>
		private bool AreAllEmpty()
		{
			foreach (vdLayersFilterClass cur in this)
			{
				if (!cur.IsFilterEmpty())
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the vdLayers by this filter.
		/// This process is done according to the following instructions.
		/// Repeat for each vdLayersFilterClass for the documents or the GroupOwner layers.
		/// A layer is accepted when any of the non empty vdLayersFilterClass items accepts it.
		/// </summary>
		public vdLayers GetFilteredLayers()
		{
			vdLayers returnList = new vdLayers();

			// A filter not attached to a document always yields an empty result, even when it has
			// a group owner.
			if (this.Document == null)
				return returnList;

			//Detect if all filters classes has empty filter.
			if (AreAllEmpty())
			{
				if (this.GroupOwner == null)
				{
					//Generation of all layers. Order of document layers rule.
					foreach (vdLayer cur in this.Document.Layers)
					{
						returnList.AddItem(cur);
					}
				}
				else
				{
					if (this.GroupOwner is vdLayersGroup)
					{
						vdLayersGroup layerGroup = this.GroupOwner as vdLayersGroup;
						foreach (vdLayer cur in layerGroup)
						{
							returnList.AddItem(cur);
						}
					}
					else if (this.GroupOwner is vdLayersFilter)
					{
						vdLayersFilter layerFilter = this.GroupOwner as vdLayersFilter;
						// Recurses into the parent filter; a chain of owners that loops back on
						// itself would recurse without end.
						vdLayers filterlayers = layerFilter.GetFilteredLayers();
						foreach (vdLayer cur in filterlayers)
						{
							returnList.AddItem(cur);
						}
					}
				}
				return returnList;
			}

			// Empty classes are skipped, so they neither accept nor reject a layer; the result is
			// the OR of the non-empty classes.
			if (this.GroupOwner == null)
			{
				bool ok = false;
				bool start = false;
				//Generation of all layers. Order of document layers rule.
				foreach (vdLayer cur in this.Document.Layers)
				{
					ok = false;
					foreach (vdLayersFilterClass classfilter in this)
					{
						if (!classfilter.IsFilterEmpty())
						{
							start = classfilter.IsLayerAcceptable(cur);

							// The non-short-circuit OR means every non-empty class is evaluated
							// for every layer, even after one has accepted it.
							ok = ok | start;
						}
					}
					if (ok)
					{
						returnList.AddItem(cur);
					}
				}
			}
			else
			{
				bool ok = false;
				bool start = false;
				if (this.GroupOwner is vdLayersGroup)
				{
					//Generation of all layers. Order of group layers rule.
					vdLayersGroup layerGroup = this.GroupOwner as vdLayersGroup;

					foreach (vdLayer cur in layerGroup)
					{
						ok = false;
						foreach (vdLayersFilterClass classfilter in this)
						{
							if (!classfilter.IsFilterEmpty())
							{
								start = classfilter.IsLayerAcceptable(cur);

								ok = ok | start;
							}
						}
						if (ok)
						{
							returnList.AddItem(cur);
						}
					}
				}
				else if (this.GroupOwner is vdLayersFilter)
				{
					vdLayersFilter layerFilter = this.GroupOwner as vdLayersFilter;
					// The parent filter's result is computed once, before the loop, and then
					// narrowed by this filter's classes.
					vdLayers filterlayers = layerFilter.GetFilteredLayers();
					//Generation of all layers. Order of previous layer filter rule.
					foreach (vdLayer cur in filterlayers)
					{
						ok = false;
						foreach (vdLayersFilterClass classfilter in this)
						{
							if (!classfilter.IsFilterEmpty())
							{
								start = classfilter.IsLayerAcceptable(cur);

								ok = ok | start;
							}
						}
						if (ok)
						{
							returnList.AddItem(cur);
						}
					}
				}
			}
			return returnList;
		}
		/// <summary>
		/// Parses the dxf string
		/// </summary>
		public void FromString(string str)
		{
			// A null or empty string leaves the existing classes untouched; any other string
			// replaces them all.
			if (str == null || str == "")
				return;
			// " OR " splits the text into classes and " AND " splits each class into conditions;
			// both separators are case-sensitive and need a space on each side.
			string[] vstr = str.Split(new string[] { " OR " }, StringSplitOptions.None);
			if (vstr.Length == 0)
				return;


			// Clearing happens after the split, so from here on a string with no usable conditions
			// leaves the filter empty.
			this.RemoveAll();

			string layerName = "";
			foreach (string cur in vstr)
			{
				string[] vstrstr = cur.Split(new string[] { " AND " }, StringSplitOptions.None);

				if (vstrstr.Length == 0)
					continue;
				// Each OR part becomes one class; a class that ends up with no condition set is
				// dropped at the end of the loop.
				vdLayersFilterClass item = new vdLayersFilterClass();

				foreach (string cur2 in vstrstr)
				{
					// Keywords are matched case-sensitively in upper case, and the first keyword
					// found before any double quote in a condition decides which field it sets;
					// TRUE and FALSE are matched in any case.
					int keyEnd = cur2.IndexOf('"');
					string key = keyEnd != -1 ? cur2.Substring(0, keyEnd) : cur2;
					if (key.Contains("FROZEN"))
					{
						if (cur2.ToUpper().Contains("TRUE"))
							item.Frozen = "true";
						else if (cur2.ToUpper().Contains("FALSE"))
							item.Frozen = "false";
						else
							item.Frozen = "";
					}
					else
						if (key.Contains("LOCKED"))
						{
							if (cur2.ToUpper().Contains("TRUE"))
								item.Lock = "true";
							else if (cur2.ToUpper().Contains("FALSE"))
								item.Lock = "false";
							else
								item.Lock = "";
						}
						else
							if (key.Contains("PLOTTABLE"))
							{
								if (cur2.ToUpper().Contains("TRUE"))
									item.Plot = "true";
								else if (cur2.ToUpper().Contains("FALSE"))
									item.Plot = "false";
								else
									item.Plot = "";
							}
							else
								if (key.Contains("COLOR"))
								{
									// The value runs from the first double quote to the end, with
									// trailing quotes removed; a condition without a quote is
									// skipped.
									int colIndex = cur2.IndexOf('"');
									if (colIndex != -1)
									{
										layerName = cur2.Substring(colIndex + 1);
										layerName = layerName.TrimEnd('"');

										int colorindex = 0;
										bool isint = int.TryParse(layerName, out colorindex);
										if (isint)
										{
											// Numeric colours are shifted down by one before
											// storing, so "3" is stored as "2"; text values are
											// stored unchanged.
											colorindex--;
											item.PenColor = colorindex.ToString();
										}
										else
											item.PenColor = layerName;
									}
								}
								else
									if (key.Contains("LINETYPE"))
									{
										int typeIndex = cur2.IndexOf('"');
										if (typeIndex != -1)
										{
											layerName = cur2.Substring(typeIndex + 1);

											layerName = layerName.TrimEnd('"');

											// The exchange-format name "Continuous" is stored as
											// "Solid", ignoring case.
											if (string.Compare(layerName, "Continuous", System.StringComparison.InvariantCultureIgnoreCase) == 0)
												layerName = "Solid";
											item.LineType = layerName;
										}
									}
									else
										if (key.Contains("LINEWEIGHT"))
										{
											int colIndex = cur2.IndexOf('"');
											if (colIndex != -1)
											{
												layerName = cur2.Substring(colIndex + 1);

												layerName = layerName.TrimEnd('"');

												double val = 0.0;
												bool isint = double.TryParse(layerName, out val);

												if (isint)
												{
													if (val < 0.0)
													{
														// Negative values scaled by 100 select the special
														// weights: -0.03 gives document default, -0.02 by
														// block, -0.01 by layer; any other negative value
														// leaves the weight unset.
														int valint = (int)(val * 100.0);
														if (valint == -3)
															item.LineWeight = VdConstLineWeight.LW_DOCUMENTDEFAULT.ToString();
														else if (valint == -2)
															item.LineWeight = VdConstLineWeight.LW_BYBLOCK.ToString();
														else if (valint == -1)
															item.LineWeight = VdConstLineWeight.LW_BYLAYER.ToString();
													}
													else
													{
														// A positive value is scaled by 100 and truncated,
														// so "0.25" becomes 25, and is stored as that enum
														// value's name.
														int valint = (int)(val * 100.0);
														VdConstLineWeight y = (VdConstLineWeight)valint;
														item.LineWeight = y.ToString();
													}
												}
												else
												{
													// Text that does not parse as a number falls back to
													// the document-default weight.
													item.LineWeight = VdConstLineWeight.LW_DOCUMENTDEFAULT.ToString();
												}
											}
										}
										else
											if (key.Contains("OFF"))
											{
												// The OFF condition is inverted into the On field:
												// OFF true stores On as "false".
												if (cur2.ToUpper().Contains("TRUE"))
													item.On = "false";
												else if (cur2.ToUpper().Contains("FALSE"))
													item.On = "true";
												else
													item.On = "";
											}
											else if (key.Contains("NAME"))
											{
												int colIndex = cur2.IndexOf('"');
												if (colIndex != -1)
												{
													layerName = cur2.Substring(colIndex + 1);
													layerName = layerName.TrimEnd('"');
													item.Name = layerName;
												}
											}
				}
				if (!item.IsFilterEmpty())
				{
					this.AddItem(item);
				}
			}
		}
		/// <summary>
		/// Get the DXF of filter as string
		/// </summary>
		/// <returns>Returns dxf string of the filter</returns>
		public string ToDXFString()
		{
			// Classes are joined with " OR ", the same separator FromString splits on; classes
			// that give an empty string are left out.
			string ret = "";

			string item = "";

			int i = 0;

			foreach (vdLayersFilterClass cur in this)
			{
				item = cur.ToDXFstring();

				// Because the counter counts every class, a leading class that gives an empty
				// string still lets the next class be prefixed with " OR ".
				if (i != 0 && item != "")
					ret += " OR ";

				if (item != "")
					ret += item;
				i++;
			}

			return ret;
		}
		/// <summary>
		/// Deserializes this instance of vdLayersFilter from the specified serializer.
		/// </summary>
		/// <param name="deserializer">The deserializer.</param>
		/// <param name="fieldname"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "Name")
			{
				// The name is written to the field directly, with no validation, history or table
				// rehash as the setter would do.
				this.mFilterName = (string)value;
			}
			else if (fieldname == "_Item" && value != null)
			{
				// Returning here reports each item as handled; a null item falls through and is
				// reported as not handled.
				this.AddItem((vdLayersFilterClass)value);
				return true;
			}
			else if (fieldname == "GroupOwner")
			{
				this.mGroupOwner = (vdPrimary)value;
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Serializes this instance of vdLayersFilter to the specified serializer.
		/// </summary>
		/// <param name="serializer">The serializer.</param>
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(this.mFilterName, "Name");
			serializer.Serialize(this.mGroupOwner, "GroupOwner");
			// The class list is written after the name and group owner; DeSerialize receives each
			// class as an "_Item" field.
			mList.Serialize(serializer);
		}
	}
}
