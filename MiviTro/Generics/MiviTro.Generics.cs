using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Reflection;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using System.Security.Permissions;


namespace MiviTro.Generics
{
	/// <summary>
	/// Interface IItemTypeCollection
	/// </summary>
	public interface IItemTypeCollection
	{
		/// <summary>
		/// Gets the type of the item.
		/// </summary>
		/// <value>The type of the item.</value>
		Type ItemType { get ;}
						
	}

	/// <summary>
	/// Interface IvdValueTypeCollection
	/// </summary>
	public interface IvdValueTypeCollection:IEnumerable
	{
		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <param name="Index">The index.</param>
		/// <param name="item">The item.</param>
		void SetValue(int Index,object item);
	}

	/// <summary>
	/// Interface IListPosition
	/// </summary>
	[Browsable(false)]
	public interface IListPosition
	{				
		/// <summary>
		/// Gets the current.
		/// </summary>
		/// <value>The current.</value>
		object Current{get;}

		/// <summary>
		/// Gets the index of the current.
		/// </summary>
		/// <value>The index of the current.</value>
		int CurrentIndex{get;}

		/// <summary>
		/// Sets the index of the current.
		/// </summary>
		/// <param name="index">The index.</param>
		void SetCurrentIndex(int index);

		/// <summary>
		/// Starts this instance.
		/// </summary>
		/// <returns>System.Object.</returns>
		object Start();

		/// <summary>
		/// Lasts this instance.
		/// </summary>
		/// <returns>System.Object.</returns>
		object Last();

		/// <summary>
		/// Nexts this instance.
		/// </summary>
		/// <returns>System.Object.</returns>
		object Next();

		/// <summary>
		/// Previouses this instance.
		/// </summary>
		/// <returns>System.Object.</returns>
		object Previous();

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if the position was set, <c>false</c> otherwise</returns>
		bool SetPosition(object entity);
	}	

	/// <summary>
	/// Interface IListAdd
	/// </summary>
	public interface IListAdd
	{
		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		void Add(object value) ;
	}

	/// <summary>
	/// Class Dump.
	/// </summary>
	public static class Dump
	{
		/// <summary>
		/// Gets or sets a value indicating whether start up is enabled.
		/// </summary>
		/// <value>Always <c>true</c>.</value>
		public static bool StartUp
		{
			// Reads always return true and the setter discards the value, so assigning false has
			// no effect.
			get
			{
				return true;
			}
			set
			{
			}
		}
	}

	/// <summary>
	/// Class vdCollectionEditor.
	/// </summary>
	[UIPermission( SecurityAction.Assert , Window = UIPermissionWindow.AllWindows )]
	[PermissionSet( SecurityAction.Assert , Name = "FullTrust" )]
	public class vdCollectionEditor : System.Windows.Forms.Form
	{
        /// <summary>
        /// Exactly one of mcollection and mValueTyleCollection is set, depending on the constructor
        /// used. FilleItems and the grid handlers branch on which one is non-null.
        /// </summary>
        IEnumerable mcollection;
        IvdValueTypeCollection mValueTyleCollection;
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.Button Cancel;
        private Button butLinetypeImport;
		private bool msorted=true;
        /// <summary>
        /// A value-type entry in the list box together with its position in the collection.
        /// </summary>
        private class ValueListItem
        {
            public readonly object Value;
            public readonly int Position;
            public ValueListItem(object value, int position) { Value = value; Position = position; }
            public override string ToString() { return Value == null ? "" : Value.ToString(); }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="vdCollectionEditor"/> class.
        /// </summary>
        public vdCollectionEditor(IEnumerable collection, bool sorted)
            : base()
		{
			// Must be assigned before FilleItems, which reads it to choose between numbered and
			// sorted entries.
			msorted=sorted;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // get the Items the user can choose from and load them into the list box.
            mcollection = collection;
            FilleItems();
			OnInitialize();
            Type t = collection.GetType();
            // Matched by type name only. The import button appears just for collections whose
            // runtime type is named vdLineTypes.
            if (t != null && t.Name == "vdLineTypes")
            {
                this.butLinetypeImport.Text = GlobalizedDictionary.Dictionary["Import"];
                this.butLinetypeImport.Visible = true;
                // Shrinks the list so the button fits under it: 407 - 23 = 384, so the list,
                // starting at y 12, ends at y 396, where the button starts.
                listBox.Height -= this.butLinetypeImport.Height;
            }
            else
                this.butLinetypeImport.Visible = false;
		}


        /// <summary>
        /// Refresh the vdCollectionEditor.
        /// </summary>
        public void ReFill()
        {
            // Rebuilds the list from the collection, which also clears the grid and reselects the
            // first entry.
            FilleItems();
            this.Invalidate();
        }
  
		/// <summary>
		/// Called when [initialize].
		/// </summary>
		public virtual void OnInitialize()
		{

		}

        /// <summary>
        /// Initializes a new instance of the <see cref="vdCollectionEditor"/> class.
        /// for value type collection
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="sorted">if set to <c>true</c> [sorted].</param>
        public vdCollectionEditor(IvdValueTypeCollection collection,bool sorted):base()
		{
			msorted=sorted;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // get the Items the user can choose from and load them into the list box.
            mValueTyleCollection = collection;
            FilleItems();
			OnInitialize();
            this.butLinetypeImport.Visible = false;
        }
	
        /// <summary>
        /// Rebuilds the list box from whichever collection is set, then selects the first entry so
        /// the grid shows it. Items whose IvdDeleted.Deleted is true are left out.
        /// </summary>
        private void FilleItems()
		{
            listBox.Items.Clear();
            try
            {
                // Detaches the grid from the previously shown item before the list is refilled.
                // Any exception from the grid is ignored.
                propertyGrid.SelectedObject = null;
            }
            catch
            {

            }
            if (mcollection != null)
            {
                Type t = mcollection.GetType();
                int index = 0;
      
                // For a collection named vdLayouts, the Model of its Document, read by reflection,
                // is listed ahead of the layouts. A missing property or a null value along the way
                // just skips this entry.
                if (t != null && (t.Name == "vdLayouts")  )
                {
                    PropertyInfo prInfo = t.GetProperty("Document");
                    if (prInfo != null)
                    {
                        object doc = prInfo.GetValue(mcollection, null);
                        if (doc != null)
                        {
                            Type docType = doc.GetType();
                            if (docType != null)
                            {
                                PropertyInfo prInfoModel = docType.GetProperty("Model");
                                if (prInfoModel != null)
                                {
                                    object model = prInfoModel.GetValue(doc, null);
                                    if (model != null)
                                    {
                                        if (!msorted) /*default*/
                                            listBox.Items.Add(new CollectionListItem(model, index));
                                        else
                                            listBox.Items.Add(model);
                                    }
                                }
                            }
                        }
                    }                      
                }

                // index counts only listed items, so the numbers shown in an unsorted list run
                // without gaps over skipped deleted items.
                foreach (object obj in mcollection)
                {
                    if (obj is IvdDeleted)
                        if (((IvdDeleted)(obj)).Deleted)
                            continue;
                    // Unsorted lists wrap each item with its position so it displays numbered.
                    // Sorted lists hold the raw items and order them by their ToString text.
                    if (!msorted) /*default*/
                        listBox.Items.Add(new CollectionListItem(obj, index));
                    else
                        listBox.Items.Add(obj);

                    index++;
                }
            }
            else
            {
                // Value-type entries are never wrapped in CollectionListItem, so they are not
                // numbered even when unsorted.
                int position = 0;
                if (mValueTyleCollection != null)
                    foreach (object obj in mValueTyleCollection)
                    {
                        position++;
                        if (obj is IvdDeleted)
                            if (((IvdDeleted)(obj)).Deleted)
                                continue;
                        listBox.Items.Add(new ValueListItem(obj, position - 1));
                    }
            }
            // Set after filling. Turning sorting on also sorts the items already present.
            listBox.Sorted = msorted;
            if (listBox.Items.Count == 0)
                return;
            // Selecting raises SelectedIndexChanged, which loads this item into the grid. An empty
            // list returns above and leaves the grid empty.
            listBox.SelectedIndex = 0;
        }
      
		private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Values from a value-type collection are shown through a new WrapObj, so the grid
			// edits them as text through Value.
			if (this.mValueTyleCollection!=null )
			{
				ValueListItem valueItem = listBox.SelectedItem as ValueListItem;
				this.propertyGrid.SelectedObject=new WrapObj (valueItem != null ? valueItem.Value : null);
				return;
			}
			// Numbered entries are unwrapped so the grid edits the collection item, not the
			// CollectionListItem.
			if (listBox.SelectedItem is CollectionListItem)
				this.propertyGrid.SelectedObject=((CollectionListItem)listBox.SelectedItem).Item;
			else
				this.propertyGrid.SelectedObject=listBox.SelectedItem;
        }

        /// <summary>
        /// Replaces the list entry at the same position so its text reflects the edit, then
        /// reselects it, which rebuilds the grid object.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            object selectedObj = null;
            int index = -1;

            index = listBox.SelectedIndex;
            selectedObj = listBox.SelectedItem;
            // SetValue receives the value's position in the value-type collection, kept with
            // the list entry.
            if (this.propertyGrid.SelectedObject is WrapObj)
            {
                selectedObj = ((WrapObj)this.propertyGrid.SelectedObject).Wrapper;

                if (mValueTyleCollection != null)
                {
                    int position = ((ValueListItem)listBox.SelectedItem).Position;
                    mValueTyleCollection.SetValue(position, selectedObj);
                    selectedObj = new ValueListItem(selectedObj, position);
                }
            }

            this.listBox.Items.RemoveAt(index);
            this.listBox.Items.Insert(index, selectedObj);
            listBox.SelectedIndex = index;
        }
		
		private void vdCollectionEditor_Load(object sender, System.EventArgs e)
		{
			// The designer Text, "CollectionEditor", is used as the lookup key for the translated
			// title.
			this.Text=GlobalizedDictionary.Dictionary[this.Text];
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			DialogResult=DialogResult.Cancel;
            Close();
        }
        
        private void butLinetypeImport_Click(object sender, EventArgs e)
        {
            // Reached only from the import button, which is shown only for a vdLineTypes
            // collection, so mcollection is set here. LoadLinWithDlg is called with the single
            // argument true and must return a bool. The list is rebuilt only when it returns true.
            Type t = mcollection.GetType();
            MethodInfo prInfo = t.GetMethod("LoadLinWithDlg");
            if (prInfo != null)
            {
                object retValue = null;
                ParameterInfo[] argInfo = prInfo.GetParameters();
                object[] parameters = new object[] { true };
                retValue = prInfo.Invoke(mcollection, parameters);
                if ((bool)retValue)
                    FilleItems();
            
            }
        }
           

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox = new System.Windows.Forms.ListBox();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.Cancel = new System.Windows.Forms.Button();
            this.butLinetypeImport = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(12, 12);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(209, 407);
            this.listBox.TabIndex = 0;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.Location = new System.Drawing.Point(227, 12);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(458, 407);
            this.propertyGrid.TabIndex = 1;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(12, 12);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 2;
            this.Cancel.Text = "Exit";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.button1_Click);
            // 
            // butLinetypeImport
            // 
            this.butLinetypeImport.Location = new System.Drawing.Point(12, 396);
            this.butLinetypeImport.Name = "butLinetypeImport";
            this.butLinetypeImport.Size = new System.Drawing.Size(75, 23);
            this.butLinetypeImport.TabIndex = 3;
            this.butLinetypeImport.Text = "Import";
            this.butLinetypeImport.UseVisualStyleBackColor = true;
            this.butLinetypeImport.Click += new System.EventHandler(this.butLinetypeImport_Click);
            // 
            // vdCollectionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(692, 438);
            this.Controls.Add(this.butLinetypeImport);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 200);
            this.Name = "vdCollectionEditor";
            this.Text = "CollectionEditor";
            this.Load += new System.EventHandler(this.vdCollectionEditor_Load);
            this.ResumeLayout(false);
        }
		#endregion	
	}



		/// <summary>
		/// Class WrapObj.
		/// </summary>
		class WrapObj
		{
		/// <summary>
		/// Wraps a single value so the property grid edits it as text through Value. Wrapper is
		/// hidden from the grid and returns the current, possibly replaced, value.
		/// </summary>
		public WrapObj(object value)
		{
			mvalue=value;
		}
		
		object mvalue;
		
        /// <summary>
        /// Gets the wrapper.
        /// </summary>
        /// <value>The wrapper.</value>
		[Browsable(false)]
			public object Wrapper
			{
				get
				{
					return mvalue;
				}
			}

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
			public string Value
			{
				get
				{
					// Doubles are shown with four decimals through Serializer. Null shows as an
					// empty string.
					if (mvalue is double)
						return Serializer.DoubleToString((double)mvalue,"0.0000");
					if (mvalue==null)
						return "";
					return mvalue.ToString();
				}
				set 
				{ 
					// The new text is parsed as the type of the current value, so the type never
					// changes. Other types keep their value. A failed parse or a null current
					// value is swallowed, leaving the old value in place.
					try
					{
						Type t=mvalue.GetType();
						if (t==typeof(int))
							mvalue=int.Parse(value);
						else if (t==typeof(double))
							mvalue=double.Parse(value,MiviTro.Serialize.Activator.GetNumberFormat());
						else if (t==typeof(byte))
							mvalue=byte.Parse(value);
						else if (t==typeof(string))
							mvalue=value;

					}
					catch 
					{}
				}
			}
		}
	/// <summary>
	/// Class vdCollectionDialogEditor.
	/// </summary>
	[UIPermission( SecurityAction.Assert , Window = UIPermissionWindow.AllWindows )]
	[PermissionSet( SecurityAction.Assert , Name = "FullTrust" )]
	public class vdCollectionDialogEditor : CustomizeUITypeEditor
	{
		/// <summary>
		/// Passed to each vdCollectionEditor this editor opens. True lists items sorted by text;
		/// false keeps collection order and numbers them.
		/// </summary>
		private bool mSorted=true;//default behave
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="vdCollectionDialogEditor"/> is sorted.
        /// </summary>
        /// <value><c>true</c> if sorted; otherwise, <c>false</c>.</value>
		public virtual bool Sorted
		{
			get
			{
				return mSorted;
			}
			set
			{
				mSorted=value;
			}
		}

        /// <summary>
        /// Gets the edit style.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>UITypeEditorEditStyle.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal; /* display a modal dialog box */
        }

        /// <summary>
        /// Called when [initialize dialog].
        /// </summary>
        /// <param name="frm">The FRM.</param>
        public virtual void OnInitializeDialog(Form frm)
        {


        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="editorService">The editor service.</param>
        /// <param name="value">The value.</param>
		public virtual void ShowDialog(IWindowsFormsEditorService editorService,object value )
		{
			// Tested before IEnumerable because IvdValueTypeCollection also derives from
			// IEnumerable and would otherwise open the plain-collection editor. A null or
			// non-enumerable value opens nothing.
			if (value!=null && value is IvdValueTypeCollection )
			{
				vdCollectionEditor frm=new vdCollectionEditor((IvdValueTypeCollection)(value),Sorted);
				OnInitializeDialog(frm);
				editorService.ShowDialog(frm);
				return;
			}

			if (value!=null && value is IEnumerable)
			{
				vdCollectionEditor frm=new vdCollectionEditor((IEnumerable)(value),Sorted);
				OnInitializeDialog(frm);
				editorService.ShowDialog(frm);
			}
		}

        /// <summary>
        /// Edits the value.
        /// </summary>
        /// <param name="context">The ITypeDescriptorContext.</param>
        /// <param name="provider">The provider service.</param>
        /// <param name="value">The value.</param>
        /// <returns>System.Object.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			ThrowEditValue(context,provider,value);

			// Without a provider or an editor service, no dialog is shown.
			IWindowsFormsEditorService editorService = null;
			if (provider != null)
			{
				editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			}

			if (editorService != null)
			{
                ShowDialog(editorService, value);
			}
            // The same instance is returned because the dialog edits the collection's items in
            // place.
            return value;
		}

        /// <summary>
        /// Gets a value indicating whether [get paint value supported].
        /// </summary>
        /// <param name="context">The ITypeDescriptorContext.</param>
        /// <returns><c>true</c> if [get paint value supported] [the specified context]; otherwise, <c>false</c>.</returns>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false; // change to true if you want to paint
		}
	}


	/// <summary>
	/// Class vdCollectionDialogEditorNOSorted.
	/// </summary>
	public class vdCollectionDialogEditorNOSorted:vdCollectionDialogEditor
	{
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="vdCollectionDialogEditorNOSorted"/> is sorted.
        /// </summary>
        /// <value><c>true</c> if sorted; otherwise, <c>false</c>.</value>
		public override bool Sorted
		{
			// Always false, so this editor always opens unsorted, numbered lists. The setter
			// stores into the base value, but this getter ignores it.
			get
			{
				return false;//default behave
			}
			set
			{
				base.Sorted=value;
			}
		}
	}



	/// <summary>
	/// Class CollectionListItem. Wraps a collection item together with its position for display.
	/// </summary>
	class CollectionListItem
		{
		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionListItem"/> class.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="position">The position.</param>
		public CollectionListItem(object item,int position)
		{
			mItem=item;
			mposition=position;
		}
		object mItem;

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <value>The item.</value>
		public object Item
		{
			get
			{
				return mItem;
			}
		}

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
        	// The position is right-aligned in three characters, so 7 gives "  7.  " before the
        	// item's text. Larger numbers widen the prefix rather than being cut.
        	return String.Format("{0,3}.  ", mposition.ToString()) + mItem.ToString();
		}
		private int mposition;
	} 

}
