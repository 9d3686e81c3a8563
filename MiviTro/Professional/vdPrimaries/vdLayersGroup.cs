using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Exceptions;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Class vdLayersGroup. 
	/// This class holds a list of layer instances(<see cref="vdLayer"/>) with a special name that identify a logical unit of
	/// document layers. For example we can have a layer group that contains all the #1 floor construction layers, all the
	/// #2 floor construction layers,all the #1 floor electricity construction layers, etc.
	/// The most usull way that this group is used is when we want to use this group together with a user created layer filter.
	/// </summary>
	/// <remarks>
	/// <para>A vdLayersGroup property can be changed in any time by using unlock/lock mechanism.</para>
	/// <para>To create a new Layer Group in our API you can use Owner Layer filter or
	/// Layer Groups.Owner Layer Filter or Layer Groups must be attached to a document.Layer Group must have an Owner Table.
	/// It means LayerGroup must be attached to LayersGroups Table vdLayersGroups.
	/// <example> 
	/// <code lang="VB.NET">
	///  ' Add LayerGroup Layers1 to the vdLayersGroup vdLayersGroups table ( vdDoc.LayersGroups)
	///  Dim myLayerGRoup As vdLayersGroup = vdDoc.LayersGroups.CreateNewLayerGroup("layers1")
	/// </code>
	/// <code lang="C#">
	///  // Add LayerGroup Layers1 to the vdLayersGroup vdLayersGroups table ( vdDoc.LayersGroups)
	///  vdLayersGroup myLayerGRoup = vdDoc.LayersGroups.CreateNewLayerGroup("layers1");
	/// </code> 
	/// </example>
	/// </para>
	/// </remarks>
	/// <seealso cref="vdLayersGroups">vdLayersGroups Table</seealso>
	/// <seealso cref="vdLayer">vdLayer Class</seealso>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdLayersGroup))]
	[Guid("48ADF486-8E1C-43b9-89ED-DE9F0251F441")]
	public class vdLayersGroup : vdPrimary, System.Collections.IEnumerable, IvdLayersGroup
	{
		[IgnoreFromObjectWalker]
		private vdArray<vdLayer> mList = new vdArray<vdLayer>();
		[IgnoreFromObjectWalker]
		private System.Collections.Generic.Dictionary<int, object> mdictionary = new Dictionary<int, object>();
		private string mName;
		/// <summary>
		/// Layers added to this group are also added to the group owner, so an owner always
		/// contains every layer of the groups it owns.
		/// </summary>
		private vdLayersGroup mGroupOwner;
		private bool mVisibleOnForms = true;
		/// <summary>
		/// constructor
		/// </summary>
		public vdLayersGroup()
			: base()
		{
		}
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="Document"></param>
		/// <param name="name"></param>
		public vdLayersGroup(vdDocument Document, string name)
		{
			this.SetUnRegisterDocument(Document);
			// Goes through the Name setter, so the name is validated and may throw here; the
			// document is set first so the group already has it.
			this.Name = name;
		}
		/// <summary>
		/// Assessor property for the Name .This represents the identify key of the group of the layers.In it 
		/// parameters can be passed acording to mivitro standards(see  @link MiviTro.Professional.Utilities.FilterUtilities.IsValidTableName ) 
		/// valid name for vdLayersGroup Table.
		/// Exceptions: Thows <see cref="InvalidTableNameException"/> if value do not meet specs of table name(see 
		/// FilterUtilities.IsValidTableName ).
		/// Throws <see cref="CannotRenameException"/> if the Owner of the Layer group is vdLayersGroup Table and value 
		/// is the same as any other Table Filter name(uniquness is case insensative).
		/// In any other case CannotRenameException is not thrown.(possible only group owner is not LayerGroup).
		/// </summary>
		/// <remarks>
		/// <para>LayerGroups are usefull in combination with layer filters.With the aid of LayerGroup we can placed
		/// all the drawings belong to the same project in one group and then by using a LayerFilter we can create a
		/// tree structure in order to filter the resulting vdLayers.So the drawing becomes more layer-oriented
		/// in its structural.
		/// </para>
		/// </remarks>
		public string Name
		{
			get
			{
				if (this.mName == null)
					this.mName = "Unonymus";
				return this.mName;
			}
			set
			{
				// Case-only changes are treated as a rename.
				if (string.Compare(value, this.mName, System.StringComparison.InvariantCulture) == 0)
					return;

				if (!this.RaiseOnBeforeModify("Name", value))
					return;

				if (!InvalidTableNameException.IsTableNameValid(value))
					throw new InvalidTableNameException();

				// Uniqueness is checked only when the owner is the groups table.
				if (this.Owner != null)
				{
					if (this.Owner is vdLayersGroups)
					{
						vdLayersGroups layers = this.Owner as vdLayersGroups;

						vdLayersGroup findexisting = layers.FindName(value);
						if (findexisting != null)
						{
							if (findexisting != this)
								throw new CannotRenameException(value);
						}

						// renaming also rehash the dictionary
						layers.DictRename(this, this.mName, value);
					}
				}
				this.AddHistory("Name", value);
				if (value == null)
					this.mName = null;
				else
					this.mName = new string(value.ToCharArray());

				this.RaiseOnAfterModify("Name");
			}
		}
		/// <summary>
		/// Return the count of the number of vdLayer instances that contained in this group layer.
		/// </summary>
		public int Count
		{
			get { return this.mList.Count; }
		}
		/// <summary>
		/// This property manage the view option that this layer group has in layer manager.
		/// </summary>
		public bool VisibleOnForms
		{
			get { return this.mVisibleOnForms; }
			set { this.mVisibleOnForms = value; }
		}
		/// <summary>
		/// Array-style access of the vdLayer instance that belong to this LayerGroup.
		/// Index is the zero base index of the items in the vdLayer instances contained in the vdArray.
		/// </summary>
		public vdLayer this[int index]
		{
			get
			{
				return this.mList[index];
			}
		}
		/// <summary> 
		/// Performs very fast removal of all items that contained in vdLayersGroup object.
		/// </summary>
		public void RemoveAll()
		{
			// Does not remove the layers from other groups, unlike RemoveAt and RemoveItem.
			this.mdictionary.Clear();
			this.mList.RemoveAll();
		}
		/// <summary>
		///	Adds a vdLayer instance in the list.
		/// </summary>
		public void AddItem(vdLayer value)
		{
			if (value == null)
				return;

			if (this.FindItem(value) == true)
				return;

			// Membership is decided by layer Id, so two different layer objects that share an Id
			// count as the same layer.
			this.mdictionary.Add(value.Id, value);
			this.mList.AddItem(value);

			if (this.GroupOwner != null)
			{
				// Adding propagates up the owner chain one level at a time; a chain of owners that
				// loops back would recurse without end.
				this.GroupOwner.AddItem(value);
			}
		}
		/// <summary>
		/// Adds a vdLayer instance in the list.
		/// </summary>
		/// <param name="item">The vdLayer instance.</param>
		public void Add(object item)
		{
			this.AddItem(item as vdLayer);
		}
		/// <summary>
		/// Adds the vdLayer instances of the specified vdLayersGroup to the end of this group.
		/// </summary>
		/// <param name="group">The vdLayersGroup whose instances should be added to the end of this group.</param>
		public void AddRange(vdLayersGroup group)
		{
			foreach (vdLayer cur in group)
				this.AddItem(cur);
		}

		///<summary>Removes the vdLayer item at Index.</summary>
		///<param name="Index">index of removing item.</param>
		public void RemoveAt(int Index)
		{
			if (this.mList.IsValidRemoveIndex(Index) == false)
				throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
			vdLayer item = this.mList[Index];

			// The dictionary and the list have to stay in step, or FindItem would report a layer
			// that enumeration no longer returns.
			this.mdictionary.Remove(item.Id);

			this.mList.RemoveAt(Index);

			// Removal propagates down to groups in the same table whose owner is this group, the
			// opposite direction from AddItem.
			this.RemoveFromNextGroups(item);
		}
		///<summary>Removes a vdLayer object from the collection.Caller must pass the instance of vdLayer to be removed from collection.</summary>
		///<returns>True if item was removed, false otherwise.</returns>
		public bool RemoveItem(vdLayer Object)
		{
			if (Object == null)
				return false;
			if (this.FindItem(Object) == false)
				return false;

			vdLayer stored = this.mdictionary[Object.Id] as vdLayer;
			this.mdictionary.Remove(Object.Id);

			bool ok = this.mList.RemoveItem(stored);

			this.RemoveFromNextGroups(Object);

			return ok;
		}

		/// <summary>
		/// Only groups in the owning table are searched; with no table owner the removal stays in
		/// this group alone.
		/// </summary>
		private void RemoveFromNextGroups(vdLayer layer)
		{
			if (this.Owner != null)
			{
				if (this.Owner is vdLayersGroups)
				{
					vdLayersGroups agroups = this.Owner as vdLayersGroups;
					foreach (vdLayersGroup curgroup in agroups)
					{
						if (curgroup.GroupOwner != null)
							if (curgroup.GroupOwner.Equals(this))
							{
								curgroup.RemoveItem(layer);
							}
					}
				}
			}
		}
		/// <summary>
		/// Check if specified vdLayers instance already belongs to this LayerGroup.
		/// </summary>
		/// <returns>Returns true if given layer instance already belongs to this LayerGroup</returns>
		public bool FindItem(vdLayer item)
		{
			if (item == null)
				return false;
			// An O(1) lookup by Id, with no scan of the list.
			return this.mdictionary.ContainsKey(item.Id);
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
			this.mName = "Unonymus";
			base.InitializeProperties();
		}

		public override string ToString()
		{
			return base.ToString() + " " + this.Count.ToString() + " Items (" + this.Name + ")";
		}
		/// <returns>Returns the enumerator of the vdLayer instances</returns>
		/// <summary>
		/// Performs ForEach enumerations by vdLayer instances.
		/// </summary>
		/// <code>
		/// System.Collections.IEnumerator enumer =  layergroup.GetEnumerator();
		/// while(enumer.MoveNext())
		/// {
		/// 	vdLayer currentLayer = enumer.Current as vdLayer;
		/// }
		/// </code>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.mList.GetEnumerator();
		}
		/// <returns>Returns the GroupOwner vdLayerGroup that owns this object.</returns>
		/// <summary>
		/// This property returns always the <c>Owner</c> of vdLayersGroup.
		/// </summary>
		/// <remarks>
		/// <para>GroupOwner allow us to think the layers groups tree acording to the following rules:</para>
		/// <para>Rule1: we have an main layers group tree and in order to retrive the proper filtered vdLayers we must
		/// start from the bottom node (last leaf ) and graw down and up the tree until we reach the main tree trunk.</para>
		/// <para>Rule2: Each vdLayersGroup hold an list of vdLayer instances which filtered by the specified name property.</para>
		/// </remarks>
		public vdLayersGroup GroupOwner
		{
			get
			{
				return this.mGroupOwner;
			}
			set
			{
				// Assigning null keeps this group's layers as they are, and the previous owner
				// keeps the layers already pushed to it.
				this.mGroupOwner = value;
				if (this.mGroupOwner != null)
				{
					foreach (vdLayer cur in this)
					{
						// All existing layers are pushed into the new owner; owners further up
						// receive them through that owner's AddItem.
						this.mGroupOwner.AddItem(cur);
					}
				}
			}
		}

		/// <summary>
		/// Deserializes this instance of vdLayersGroup from the specified serializer.
		/// </summary>
		/// <param name="deserializer">The deserializer.</param>
		/// <param name="fieldname"></param>
		/// <param name="value"></param>
		/// <returns>True if the object is De serialized</returns>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "Name")
			{
				this.mName = (string)value;
			}
			else if (fieldname == "_Item" && value != null)
			{
				// Adding through AddItem also pushes the layer to the group owner when that owner
				// has already been read.
				this.AddItem((vdLayer)value);
				return true;
			}
			else if (fieldname == "GroupOwner")
			{
				// The owner is assigned directly, so the layers are not copied into the owner as
				// the setter would do.
				this.mGroupOwner = (vdLayersGroup)value;
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Serializes this instance of vdLayersGroup to the specified serializer.
		/// </summary>
		/// <param name="serializer">The serializer.</param>
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(this.mName, "Name");
			serializer.Serialize(this.mGroupOwner, "GroupOwner");
			mList.Serialize(serializer);
		}
	}

}
