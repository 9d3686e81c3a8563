using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Exceptions;
using System.Drawing.Design;
using System.ComponentModel;


namespace MiviTro.Professional.Table
{
    #region Global Classes
    internal class defaultComparer : IComparer 
    {
        #region IComparer Members

        /// <summary>
        /// Orders only by reference: equal references give 0, a null first argument sorts first,
        /// and any other pair reports 1 in both orders.
        /// </summary>
        public int Compare(object a, object b)
        {
            if (a == b) return 0;
            if (a == null) return -1;
            return 1;
        }

        #endregion
    }
    internal class NameComparer : IComparer 
    {
        #region IComparer Members

        public int Compare(object a, object b)
        {
            if (a == b) return 0;
            if (a == null) return -1;
            if (b == null) return 1;
            // Names compare by their ToString text, ignoring letter case; a null sorts before any
            // non-null value.
            int cmp =  string.Compare(a.ToString(),b.ToString(),true);
            return cmp;
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Represents a standard values converter for vdTableRecord objects
    /// </summary>
    public class vdTableRecordTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returns true if the values are supported
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returns true if  it can convert from the passed source type
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Without a context there is no owning table to look names up in, so string conversion
            // is refused.
            if (context == null) return false;
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        private vdTable getOwnerTable(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null) return null;
            if (context.Instance is vdTable) return context.Instance as vdTable;
            // When the grid shows a property holding a record, the table is found through that
            // record's owner; a property with no record yet gives no list and no conversion.
            vdTableRecord record = context.PropertyDescriptor.GetValue(context.Instance) as vdTableRecord;
            if (record == null) return null;
            return record.Owner as vdTable;
        }

        /// <summary>
        /// Converts the source object to standard value
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    vdTable table = getOwnerTable(context); ;
                    // A name not present in the table converts to null rather than throwing; with
                    // no owning table the base converter is used.
                    if (table != null) return table.FindName(value.ToString());
                }
                catch
                {
                    // Any failure during the lookup is reported as a conversion failure that
                    // quotes the typed text.
                    throw new NotSupportedException("Can not convert '" + (string)value + "' to a valid type");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Returns a collection of standard values
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdTable table = getOwnerTable(context);
            // An empty list is returned rather than null, so the grid shows an empty drop-down
            // when no table can be found.
            if (table == null) return new StandardValuesCollection(new string[0]);
            return new StandardValuesCollection(table.GetArrayItems());
        }
    }

    /// <summary>
    /// Represents a TableRecord object of a vdTable.
    /// </summary>
    /// <remarks>
    /// <para>The vdTableRecord is used to store user defined values.</para>
    /// <para>The vdTableRecord can be assigned to any vdObject,vdLine,vdShape etc. by the AssociateTableRecord function.</para>
    /// <para>In addition to the standard vdObject properties vdTableRecord adds a vdXProperties collection for storing user data.
    /// User can Add/Modify/Retrieve data from that collection.</para>
    /// </remarks>
    [TypeConverter(typeof(vdTableRecordTypeConverter))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("124506EB-AC73-4526-A2A2-142CA123D0B7")]
    [ComDefaultInterface(typeof(IvdTableRecord))]
    public class vdTableRecord: vdObject, IvdTableRecord
    {
        string mName;
        vdXProperties mproperties = new vdXProperties();

        /// <summary>
        /// Gets/Sets if the object supports Undo Write
        /// </summary>
        public override bool SupportUndoWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Just override the toString() function
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        vdPrimariesList mReferences = new vdPrimariesList();

        /// <summary>
        /// vdTableRecord constructor
        /// </summary>
        public vdTableRecord()
        {
            // Changes to the user values are not recorded for undo, matching the record's own
            // SupportUndoWrite of false.
            mproperties.SupportUndoWrite = false;
        }

        /// <summary>
        /// <para>vdTableRecord</para>
        /// <para>Initializes a new instance of the vdTableRecord class with the specified name.</para>
        /// </summary>
        /// <param name="name">The object(record) name</param>
        public vdTableRecord(string name):this()
        {
            this.mName = name;
        }


        /// <summary>
        /// See MiviTro.Interfaces.IDisposable.Dispose
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // A record still owned by a table keeps its user values; only a detached record clears
            // them, so disposing a record that a table still lists does not empty it.
            if (Owner != null)
                return;
            if (mproperties != null)
                this.mproperties.RemoveAll();
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // The xProperties collection is moved to the new document only when the base accepts
            // the change, so a refused change leaves both untouched.
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            if (this.mproperties != null)
                this.mproperties.SetDocument(document, isDocumentUnregister);
            return true;
        }

        /// <summary>
        ///  See MiviTro.Interfaces.vdObject.InternalSetOwner
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children are owned by this record while it has an owner and are released when it is
            // released, so the xProperties chain follows the record's own attachment.
            vdBaseObject newOwner = owner == null ? null : this;
            if (mproperties != null)
                this.mproperties.InternalSetOwner(newOwner);
        }

        /// <summary>
        /// <para>xProperties</para>
        /// <para>Gets the vdXProperties collection</para>
        /// </summary>
        public vdXProperties xProperties
        {
            get
            {
                return this.mproperties;
            }
        }

        /// <summary>
        /// <para>Name</para>
        /// <para>Gets/Sets the name of this specific vdTableRecord.</para>
        /// </summary>
        public string Name
        {
            get
            {
                // A record with no name reports and keeps this fixed placeholder, so from the
                // first read on ToString, the table's name key and Serialize all see this text.
                if (this.mName == null) this.mName = "Unonymus";
                return this.mName;
            }
            set
            {
                // A rename that differs only in letter case, or repeats the current name, returns
                // here before any modify event, validation or dictionary update, so the stored
                // spelling stays as it was.
                if (String.Compare(value, this.mName, StringComparison.InvariantCultureIgnoreCase) == 0) return;

                // A handler of the before-modify event can veto the rename; the name then stays
                // unchanged and no exception is thrown.
                if (!RaiseOnBeforeModify("Name", value)) return;

                // Validation runs only after the veto check, so a vetoed invalid name returns
                // quietly instead of throwing.
                if (!InvalidTableNameException.IsTableNameValid(value ))
                    throw new InvalidTableNameException();

                if (Owner != null && Owner is vdTable)
                {
                    vdTable dic = Owner as vdTable;
                    // A name already used by another record in the same table stops the rename
                    // with an exception, so the table's name index never holds two records under
                    // one key.
                    if (dic.FindName(value) != null)
                        throw new CannotRenameException(value);
                    // The owning table's name index is rekeyed before mName changes, so this.Name
                    // still yields the old key to remove; setting mName first would leave the old
                    // key behind in the dictionary.
                    dic.DictRename(this, this.Name, value);
                }

                if (value == null)
                    this.mName = null;
                else
                    this.mName = new string(value.ToCharArray()); 


                RaiseOnAfterModify("Name");
            }
        }


        /// <summary>
        /// <para>vdTableRecord Indexer member</para>
        /// <para>An indexer that is used to store/retrieve values from the vdTableRecord</para>
        /// <para>You can use any name and value you want.For example you could use:</para>
        /// <para>[&quot;BlockName&quot;] = &quot;MyBlock&quot;</para>
        /// <para> or </para>
        /// <para>[&quot;RealEstateArea&quot;] = 234</para>
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns>The value stored under the given name</returns>
        public object this[string propertyName]
        {
            get { return this.mproperties[propertyName]; }
            set { this.mproperties[propertyName] = value; }
        }

        /// <summary>
        /// <para>vdTableRecord Indexer member</para>
        /// <para>An indexer that is used to retrieve values from the vdTableRecord</para>
        /// <para>[&quot;BlockName&quot;]</para>
        /// <para> or </para>
        /// <para>[&quot;RealEstateArea&quot;]</para>
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>the value</returns>
        public object this[int index]
        {
            get
            {
                // The index follows the order of the xProperties collection, and the value of the
                // entry is returned, not its name.
                return mproperties[index].PropValue;
            }
        }

        /// <summary>
        /// <para>Count</para>
        /// <para>Gets the number of records into this vdTableRecord</para>
        /// </summary>
        public int Count
        {
            get
            {
                return this.mproperties.Count;
            }
        }


        /// <summary>
        /// <para>ContainsReferenceObject</para>
        /// <para>Returns true if the vdTableRecord contains the input reference object</para>
        /// </summary>
        /// <param name="primary">the vdPrimary object to check</param>
        /// <returns>True if the object is contained else False</returns>
        public bool ContainsReferenceObject(vdPrimary primary)
        {
            if (primary == null)
                return false;
            return this.mReferences.FindItem(primary);
        }

        /// <summary>
        /// <para>AddReferenceObject</para>
        /// <para>Adds a vdPrimary object on the reference objects of a vdTableRecord.</para>
        /// </summary>
        /// <param name="primary">The vdPrimary object to add</param>	
        /// <remarks>This is a internal method and mivitro automatically calls it every time you call AssociateTableRecord to a vdLine , vdShape etc.</remarks>
        public void AddReferenceObject(vdPrimary primary)
        {
            if (primary == null)
                return;
            // Each drawing object is listed at most once, so ReferencesCount never counts it
            // twice.
            if (ContainsReferenceObject(primary))
                return;
            // Objects not yet registered with a document are silently ignored, so associate a
            // record only after the object has been added to the document.
            if (!primary.IsDocumentRegister)
                return;
            this.mReferences.AddItem(primary);
        }

        /// <summary>
        /// Removes the input vdPrimary object from the reference objects of a vdTableRecord
        /// </summary>
        /// <param name="primary">the vdPrimary object to remove.</param>
        public void RemoveReferenceObject(vdPrimary primary)
        {
            if (primary == null)
                return;
            if (!ContainsReferenceObject(primary))
                return;
            this.mReferences.RemoveItem(primary);
        }

        /// <summary>
        /// Forces a all reference objects of this vdTableRecord to update
        /// </summary>
        public void UpdateReferenceObjects()
        {
            // Every listed object is updated, including ones marked deleted.
            foreach (vdPrimary primary in this.mReferences)
                primary.Update();
        }

        /// <summary>
        /// <para>GetReferenceObjects</para>
        /// <para>Gets all reference objects of a vdTableRecord </para>
        /// </summary>
        /// <param name="getDeleted">True if the list must include deleted objects else False</param>
        /// <returns>All the reference objects.The returned collection obj's are of the same time as this TableRecord (eg. vdLine,vdShape )</returns>
        public vdPrimariesList GetReferenceObjects(bool getDeleted)
        {
            vdPrimariesList list = new vdPrimariesList();
            foreach (vdPrimary primary in this.mReferences)
            {
                // Deleted objects stay in the reference list; with getDeleted false they are
                // skipped here, while UpdateReferenceObjects still visits them.
                if (getDeleted || !primary.Deleted)
                {
                    list.AddItem(primary);
                }
            }
            return list;
        }

        /// <summary>
        /// <para>ReferencesCount</para>
        /// <para>Gets the number of reference objects,in this vdTableRecord.</para>
        /// </summary>
        /// <remarks><para>A TableRecord can have many references but is recommended to discard them after your assigning is completed, in order to decrease
        /// the size of your input file.</para>
        /// <para><b>Example:</b></para>
        /// <code>
        /// //Create a new TableRecord
        /// vt = pDoc.ActiveLayOut.TableRecords.Add("DemoRecord");
        /// vt["MyStatus"] = "Exported";
        /// //(Create a primary object (new vdShape instance)
        /// vdShape head= new vdShape();
        /// 
        ///	//Set the head points*/
        /// head.Region.AppendVertex(new gPoint(0,0));
        ///	head.Region.AppendVertex(new gPoint(0,20));
        ///	head.Region.AppendVertex(new gPoint(40,20));
        ///	head.Region.AppendVertex(new gPoint(40,0));
        ///  
        /// //Assign the vdTableRecord
        /// head.AssociateTableRecord(vt);
        ///
        //////Add the primary object to layout
        ///pDoc.ActiveLayOut.Entities.AddItem(head);
        ///
        ///sv.FileName="c:\\my_document.vdml";
        ///if(sv.ShowDialog()==System.Windows.Forms.DialogResult.OK)
        ///{///..Check it out on c:\\my_document.vdml
        ///   MessageBox.Show("TableRecord '"+vt.Name+"' Values to Layout:"+(vt["ValuesToTheLayout"]=pDoc.ActiveLayOut.Values().ToString()==true?"True":"False")+"\r\n"+
        /// "Number of reference objects of '"+vt.Name+"' :"+((vdTableRecord)vt).ReferencesCount(false));
        ///
        /// //Save the changes to your document
        ///
        /// pDoc.SaveAs(sv.FileName);
        ///}
        /// 
        /// </code>
        /// <para>This will result the follow messagebox:</para>
        /// <img src="table_record_usage1.png"></img> 
        /// <para>You can remove those references at anytime writing (example only):</para>
        /// <code>
        /// foreach(vdPrimary ri in vt.GetReferenceObjects(false))
        ///     vt.RemoveReferenceObject(ri);
        /// </code>
        /// <para>After the removement you will have the above result:</para>
        /// <code>
        /// MessageBox.Show("TableRecord '"+vt.Name+"' Values to Layout:"+(vt["ValuesToTheLayout"]=pDoc.ActiveLayOut.Values().ToString()==true?"True":"False")+"\r\n"+"Number of reference objects of '"+vt.Name+"' :"+((vdTableRecord)vt).ReferencesCount(false));
        /// </code>
        /// <img src="table_record_usage2.png"></img> 
        /// </remarks>
        public int ReferencesCount(bool getDeleted)
        {
            // Counts the same entries that GetReferenceObjects would return for the same flag,
            // without building a list.
            int count = 0;
            foreach (vdPrimary primary in this.mReferences)
            {
                if (getDeleted || !primary.Deleted)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// <para>Serialize</para>
        /// <para>Serializes a vdTableRecord</para>
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The raw field is written, not Name, so an unnamed record is saved with no name
            // rather than with the placeholder text.
            serializer.Serialize(this.mName, "Name");
            serializer.Serialize(mproperties, "xProperties");
        }

        /// <summary>
        /// <para>DeSerialize</para>
        /// <para>Deserializes a vdTableRecord </para>
        /// </summary>
        /// <param name="deserializer"></param>
        /// <param name="fieldname">The field to deserialize</param>
        /// <param name="value">The value to assign</param>
        /// <returns>True if succeded else False</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields handled by the base class are consumed first; only the two fields written by
            // Serialize are read here and any other field reports false.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "Name")
            {
                mName = (string)value;
            }
            else if (fieldname == "xProperties")
            {
                // The loaded collection replaces the one made by the constructor, so its undo
                // setting comes from the file rather than from the constructor.
                mproperties = (vdXProperties)value;
            }
            else
                return false;
            return true;
        }
    }




















    /// <summary>
    /// <para>Represents a collection of vdTableRecord objects and the active table.</para>
    /// <para>vdTable can contain one or more vdTableRecord objects.</para>
    /// <para>It is a property of <see cref="MiviTro.Professional.Table.vdTables">vdTables</see> collection
    /// so you can access it through <see cref="MiviTro.Professional.vdObjects.vdDocument">vdDocument's</see> TableRecords</para>
    /// <para><b>Example:</b></para>
    /// <code>
    /// //(create a new vtable)
    /// vdTables tables=pDoc.ActiveLayOut.TableRecords;
    /// vdTable table=tables.Add("DemoTable");
    /// 
    /// //(create a new vdTableRecord)
    /// vdTableRecord record =table.Add("My 1st Custom Record");
    /// //(Add the user-defined values)
    /// record["RoomsOnSquadMeter"]=(double)0.234;
    /// record["YearsBuilded"]=(int)1988;
    /// record["CheckedByArching"]=true;
    /// record["AcceptedByTheCompany"]=DateTime.Now.ToShortDateString();
    /// 
    /// //(Add the vdTableRecord on the document's defined table)
    /// vdTable t=pDoc.ActiveLayOut.TableRecords["DemoTable"];
    /// if(t!=null)
    /// {
    /// 	vdTableRecord hRecord=t["My 2nd Custom Record"];
    /// 	if(hRecord!=null)
    /// 	{
    /// 	hRecord["MyCode"]=new Random().Next();
    /// 	hRecord["MyLucky"]=(double)7.777;
    /// 	}
    /// }
    ///
    /// sv.FileName="c:\\my_document.vdml";
    ///if(sv.ShowDialog()==System.Windows.Forms.DialogResult.OK)
    ///{///..Check it out on c:\\my_document.vdml
    ///    int count=0;
    ///	string str="";
    ///	foreach(vdTableRecord rec in pDoc.ActiveLayOut.TableRecords[0])
    ///	{
    ///		count++;
    ///	str+="\rRecord:'"+rec.Name+"'\r"+"	Values:"+rec.Count+" Reference Objects:"+rec.ReferencesCount(false)+"\r";
    ///	}
    ///    //Save the changes to your document
    ///    pDoc.SaveAs(sv.FileName);
    ///	MessageBox.Show("You have recorded:'"+count.ToString()+"' TableRecords into '"+pDoc.ActiveLayOut.TableRecords[0].Name+"' Table\r"+str);
    ///}
    /// 
    /// </code>
    /// <para>Result:</para> 
    /// <img src="table_record_usage3.png"></img> 
    /// <img src="table_record_usage4.png"></img> 
    /// <img src="table_record_usage5.png"></img> 
    /// <img src="table_record_usage6.png"></img> 
    /// <img src="table_record_usage7.png"></img> 
    /// </summary>
    /// <remarks>
    /// vdTable is a unique collection in miviTro paradigm .It is representing a vdTableRecord database Table and provides methods 
    /// for reassigning, adding, and removing table items. vdTable also contains the "ActiveItem" property of the Table.vdTableRecord's customization is easy.User can use the
    /// <see cref="MiviTro.Professional.vdCollections.vdXProperties">vdXPropertes</see> collection to store values.The user-defined names and values are of Type variant, which means that each name and value is kept as a string, integer, double etc.
    /// vdTable's object become persistent when serialized.
    /// </remarks>
    [TypeConverter]
    [MiviTro.Serialize.GlobalizedCategory("Collections")]
    [Editor(typeof(MiviTro.Generics.vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0035CCA0-D5D9-4bca-AEDF-8469D7EE9099")]
    [ComDefaultInterface(typeof(IvdTable))]
    public class vdTable: vdObject, IEnumerable, IvdTable
    {
        /// <summary>
        /// Gets/Sets if the object supports Undo Write
        /// </summary>
        public override bool SupportUndoWrite
        {
            get
            {
                return false;
            }
        }


        internal void DictRename(vdTableRecord obj, string oldname, string newName)
        {
            // Only the name index is rekeyed; the id index and list position are unchanged, so the
            // record keeps its place and id.
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }

        /// <summary>
        /// Ownership and document are set before the record is indexed, so a record found through
        /// the dictionaries is already attached.
        /// </summary>
        private void DictAdd(vdTableRecord obj)
        {
            obj.InternalSetOwner(this);
            obj.SetDocument(this.Document, !this.IsDocumentRegister);
            // Dictionary.Add throws on a duplicate key, so a second record with the same name or
            // id fails here before it reaches mList.
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }

        private void DictRemove(vdTableRecord obj)
        {
            // Ownership is cleared only when this table owns the record, so removing a record also
            // held elsewhere leaves that other owner in place.
            if(obj.Owner ==this)
                obj.InternalSetOwner(null);

            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }

        private void DictClear()
        {
            // The loop runs over mList before the indexes are cleared, so every listed record is
            // released.
            foreach (vdBaseObject obj in this)
            {
                if (obj.Owner == this)
                    obj.InternalSetOwner(null);
            }
            mdictionary.Clear();
            mdictionaryid.Clear();
        }

        vdArray<vdTableRecord> mList = new vdArray<vdTableRecord>();
        /// <summary>
        /// Record names are looked up through this comparer; FindName, Contains and the rename
        /// check all follow its equality rule.
        /// </summary>
        Dictionary<string, object> mdictionary = new Dictionary<string, object>( new vdStringEqualityComparer());
        Dictionary<Int32, object> mdictionaryid = new Dictionary<int, object>();
        /// <summary>
        /// A table made with the parameterless constructor, and one given an empty or blank name,
        /// is named by this default.
        /// </summary>
        string mTableName = defaultTypeName;
        const string defaultTypeName = "Default";
        vdTableRecord mActiveTable;

        /// <summary>
        /// vdTable constructor
        /// </summary>
        public vdTable()
        {
        }


        /// <summary>
        /// <para>vdTable</para>
        /// <para>Initializes a new instance of the vdTable class with the 
        /// specified table name</para>
        /// </summary>
        /// <param name="ItemTableName">TableName of this vdTable instance</param>
        public vdTable(string ItemTableName):this()
        {
            // A name made only of spaces counts as empty and falls back to the default name.
            if (ItemTableName == null || ItemTableName.Trim() == "")
                ItemTableName = defaultTypeName;
            
            this.mTableName = ItemTableName;
        }

        /// <summary>
        /// See MiviTro.Interfaces.IDisposable.Dispose
        /// </summary>
        public override void Dispose()
        {
            // The base dispose runs first; the records are cleared only when the table has no
            // owner.
            base.Dispose();
            if (Owner != null)
                return;
            this.RemoveAll();
        }

        /// <summary>
        /// You can use this to string when the vdTable is part of WinControl
        /// property grid or combo box.
        /// </summary>
        /// <returns>Returns the table name</returns>
        public override string ToString()
        {
            return this.TableName;
        }

        /// <summary>
        /// <para>Count</para>
        /// <para>Gets the number of records into this table</para>
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// <para>ActiveTable</para>
        /// <para>Gets/sets the Active vdTableRecord.</para>
        /// </summary>
        public vdTableRecord ActiveTable
        {
            get
            {
                // With no record chosen the first record is reported as active, yet the field
                // stays null, so adding or removing records can change what this returns.
                if (mActiveTable == null && Count > 0)
                    return this[0];
                return mActiveTable;
            }
            set
            {
                // Only null or a record already in this table is accepted; any other value is
                // ignored without an error, so the previous active record stays.
                if (value == null || Contains(value))
                {
                    mActiveTable = value;
                }
            }
        }

        /// <summary>
        /// <para>TableName</para>
        /// <para>Gets the name of this vdTable Instance</para>
        /// </summary>
        public string TableName
        {
            get { return this.mTableName; }
        }

        /// <summary>
        /// <para>vdTable Indexer member</para>
        /// <para>An indexer that is used to retrieve vdTableRecords from the vdTable</para>
        /// <para>pDoc.ActiveLayOut.TableRecords[&quot;Format A1&quot;][0]</para>
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The vdTableRecord.</returns>
        public vdTableRecord this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        /// <summary>
        /// <para>vdTable Indexer member</para>
        /// <para>An indexer that is used to retrieve vdTableRecords from the vdTable</para>
        /// <para>This function will add the specified name if not found.</para>
        /// <para>pDoc.ActiveLayOut.TableRecords[0][&quot;Electrics&quot;]</para>
        /// </summary>
        /// <param name="name">The vdTableRecord name</param>
        /// <returns>The vdTableRecord</returns>
        public vdTableRecord this[string name]
        {
            get
            {
                // Reading by name creates and adds the record when it is missing, so this indexer
                // is never a read-only lookup and can change Count.
                return Add(name);
            }
        }




        /// <summary>
        /// See MiviTro.Interfaces.vdObject.InternalSetOwner
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            // Each record follows this table's attachment: it is owned by the table while the
            // table has an owner and released otherwise.
            base.InternalSetOwner(owner);
            vdBaseObject newOwner =  owner == null? null: this;
            foreach(vdBaseObject item in this)
                item.InternalSetOwner(newOwner);
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // The base result is ignored and the document is always passed on to every record, so
            // this always reports success.
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdTableRecord record in this)
                record.SetDocument(document, isDocumentUnregister);
            return true;
        }

        private bool InternalAddItem(vdTableRecord value)
        {
            if (value == null)
                return false;
            // The document may veto the add through its event; the record then is not indexed,
            // owned or listed.
            if (this.Document != null && this.IsDocumentRegister && !this.Document.RaiseOnAddItem(value))
                return false;

            // The record is indexed before it is appended to mList; if indexing throws on a
            // duplicate name or id, nothing is listed.
            this.DictAdd(value);            
            
            value.InternalSetOwner(this);
            value.SetDocument(this.Document, !this.IsDocumentRegister);

            if (this.Document != null && this.IsDocumentRegister)
                this.Document.RaiseOnAfterAddItem(value);
            // The after-add event fires before the record is appended, so a handler sees the
            // record as owned and indexed while Count and the list do not yet include it.
            return mList.AddItem(value);
        }

        /// <summary>
        ///  <para>AddItem</para>
        /// <para>Appends a vdTableRecord to this vdTable.</para>
        /// </summary>
        /// <param name="item">The vdTableRecord to append</param>
        public bool AddItem(vdTableRecord item)
        {
            if (item == null)
                return false;

            // Adding a record already in the table is reported as success without change.
            if (this.Contains(item))
                return true;

            // A different record whose name is already used is refused, keeping names unique
            // within the table.
            if (this.Contains(item.Name))
                return false;

            if (!InternalAddItem(item)) return false;

            return true;
        }

        /// <summary>
        /// <para>Add</para>
        /// <para>vdArray Implementation method</para>
        /// </summary>
        /// <param name="item">An object to add</param>
        public void Add(object item)
        {
            vdTableRecord obj = item as vdTableRecord;
            AddItem(obj);
        }

        /// <summary>
        /// <para>Add</para>
        /// <para>Appends a new vdTableRecord to this vdTable</para>
        /// </summary>
        /// <param name="name">a vdTableRecord name to add </param>
        /// <returns>The vdTableRecords that added or found if it exists</returns>
        public vdTableRecord Add(string name)
        {
            // Adding an existing name returns the record already stored rather than a new one.
            vdTableRecord find = this.FindName(name);
            if (find != null)
                return find;

            find = new vdTableRecord(name);
            // Returns null when the document vetoes the new record.
            if (!InternalAddItem(find))
                return null;
            return find;
        }

        /// <summary>
        /// <para>Contains</para>
        /// <para>Returns true if this vdTable contains the specified vdTableRecord</para>
        /// </summary>
        /// <param name="item">The vdTableRecord item</param>
        /// <returns>True if contained else False</returns>
        public bool Contains(vdTableRecord item)
        {
            if (item == null)
                return false;
            // Membership is by object id, not by name or reference, so two records sharing an id
            // count as the same entry.
            return mdictionaryid.ContainsKey(item.Id);
        }

        /// <summary>
        /// <para>Contains</para>
        /// <para>Returns true if this vdTable contains a vdTableRecord with the same name with the string</para>
        /// </summary>
        /// <param name="name">The name to search</param>
        /// <returns>True if contained else False</returns>
        public bool Contains(string name)
        {
            return mdictionary.ContainsKey(name);
        }

        /// <summary>
        /// <para>GetItemPosition</para>
        /// <para>Returns the position (index) of this vdTableRecord in this vdTable</para>
        /// </summary>
        /// <param name="item">The vdTableRecord value</param>
        /// <returns>The input's position or -1 if not found</returns>
        public int GetItemPosition(vdTableRecord item)
        {
            // The position is looked up only for a member, so a record not in this table gives -1
            // without searching the list.
            if (!Contains(item)) return -1;
            return mList.GetObjectRealPosition(item);
        }

        /// <summary>
        /// <para>FindName</para>
        /// <para>Finds a vdTableRecord by name.</para>
        /// <para>If the vdTableRecord is not found then this method returns null.</para>
        /// </summary>
        /// <param name="name">Name to search</param>
        /// <returns> The vdTableRecord or null.</returns>
        public vdTableRecord FindName(string name)
        {
            // A null name throws from the dictionary lookup rather than returning null.
            if (mdictionary.ContainsKey(name))
                return mdictionary[name] as vdTableRecord;
            return null;
        }

        /// <summary>
        /// <para>RemoveAll</para>
        /// <para>Deletes total vdTableRecords for this vdTable</para>
        /// <para>Call this method when you want to clear a vdTable</para>
        /// <example>
        /// Use this method in MiviTro to clear every reference of all LayOuts
        /// cTables[i].RemoveAll();
        /// </example>
        /// </summary>
        public void RemoveAll()
        {
            if (this.mList == null)
                return;
            // Records are taken out of the document's handle table only when this table owns them
            // and a document is present; records owned elsewhere stay registered there.
            foreach (vdTableRecord record in this)
            {
                if (record.Owner == this && Document != null)
                    Document.RemoveObjectFromHandleTable(record);
            }
            // The owner links are cleared while mList is still filled, since DictClear walks the
            // list; clearing mList first would leave records owned by this table.
            DictClear();
            mList.RemoveAll();
        }

        /// <summary>
        /// <para>RemoveItem</para>
        /// <para>Removes the specified vdTableRecord from the vdTable</para>
        /// </summary>
        /// <param name="Object">Object to remove</param>
        /// <returns>True if object succesfully removed,else False</returns>
        public bool RemoveItem(vdTableRecord Object)
        {
            if (!Contains(Object)) return false;

            // The record leaves the handle table before it is unindexed and unlisted, while its
            // owner link still points here.
            if (Document != null)
                Document.RemoveObjectFromHandleTable(Object);
            DictRemove(Object);
            bool ret = mList.RemoveItem(Object);
            return ret;
        }

        /// <summary>
        /// See MiviTro.Interfaces.vdObject.Serialize
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(MiviTro.Serialize.Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(this.mTableName, "TableName");
            // The count is written ahead of the items; the reader passes any field it does not
            // know, such as this one, to mList.
            serializer.Serialize(Count, "_Count");
            foreach (vdTableRecord record in this)
                serializer.Serialize(record, "_Item");
            // The active record is written last, after every item, and the reader sets it through
            // ActiveTable, which accepts only a record the table already holds; writing it before
            // the items would make it ignored on load.
            serializer.Serialize(this.ActiveTable, "ActiveTable");
        }

        /// <summary>
        /// See MiviTro.Interfaces.vdObject.DeSerialize
        /// </summary>
        /// <param name="deserializer"></param>
        /// <param name="fieldname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            if (fieldname == "TableName")
            {
                // The name is assigned directly, so a saved blank name is kept as is instead of
                // falling back to the default.
                mTableName = (string)value;
            }
            else if (fieldname == "ActiveTable")
                this.ActiveTable = (vdTableRecord)value;
            else if (fieldname=="_Item" && value!=null)
                InternalAddItem((vdTableRecord)value);
            else
                return mList.DeSerialize(deserializer, fieldname, value);
            return true;
        }

        /// <summary>
        /// IEnumerable implementation
        /// </summary>
        /// <remarks>it's used by System.Collections.IEnumerable interface</remarks>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        /// <summary>
        /// <para>Items</para>
        /// <para>Returns the items of a vdTable</para>
        /// </summary>
        /// <remarks>It's used only for custom actions</remarks>
        [Browsable(true)]
        public vdArray<vdTableRecord> Items { get { return mList; } }
        internal vdTableRecord[] GetArrayItems()
        {
            // Builds an array sized to Count and copies the first Count entries, so any spare
            // capacity in the backing array is left out.
            vdTableRecord[] list = Array.CreateInstance(typeof(vdTableRecord), Count) as vdTableRecord[];
            Array.Copy(mList.ArrayItems, list, Count);
            return list;
        }
    }

    /// <summary>
    /// <para>Represents a vdTables collection of a vdLayOut object</para>
    /// <para>It is a collection of vdTable objects.</para>
    /// <para>vdTable object handles a collection of vdTableRecords</para>
    /// <para>With vdTables class user can :</para>
    /// <list type="bullet">
    /// <item>
    /// <term>Add table records.</term>
    /// </item>
    /// <item>
    /// <term>Discard table records.</term>
    /// </item>
    /// <item>
    /// <term>Access and change properties of table records.</term>
    /// </item>
    /// </list>
    /// <para>The vdTables class adds, or creates new tables to the layout.</para>
    /// <para><b>Example:</b></para>
    /// <code>
    /// //(create a new vtable)
    /// vdTables tables=pDoc.ActiveLayOut.TableRecords;
    /// vdTable table=tables.Add("DemoTable");
    /// 
    /// //(create a new vdTableRecord)
    /// vdTableRecord record =table.Add("My 1st Custom Record");
    /// //(Add the user-defined values)
    /// record["RoomsOnSquadMeter"]=(double)0.234;
    /// record["YearsBuilded"]=(int)1988;
    /// record["CheckedByArching"]=true;
    /// record["AcceptedByTheCompany"]=DateTime.Now.ToShortDateString();
    /// 
    /// //(Add the vdTableRecord on the document's defined table)
    /// vdTable t=pDoc.ActiveLayOut.TableRecords["DemoTable"];
    /// if(t!=null)
    /// {
    /// 	vdTableRecord hRecord=t["My 2nd Custom Record"];
    /// 	if(hRecord!=null)
    /// 	{
    /// 	hRecord["MyCode"]=new Random().Next();
    /// 	hRecord["MyLucky"]=(double)7.777;
    /// 	}
    /// }
    ///
    /// sv.FileName="c:\\my_document.vdml";
    ///if(sv.ShowDialog()==System.Windows.Forms.DialogResult.OK)
    ///{///..Check it out on c:\\my_document.vdml
    ///    int count=0;
    ///	string str="";
    ///	foreach(vdTableRecord rec in pDoc.ActiveLayOut.TableRecords[0])
    ///	{
    ///		count++;
    ///	str+="\rRecord:'"+rec.Name+"'\r"+"	Values:"+rec.Count+" Reference Objects:"+rec.ReferencesCount(false)+"\r";
    ///	}
    ///    //Save the changes to your document
    ///    pDoc.SaveAs(sv.FileName);
    ///	MessageBox.Show("You have recorded:'"+count.ToString()+"' TableRecords into '"+pDoc.ActiveLayOut.TableRecords[0].Name+"' Table\r"+str);
    ///}
    /// 
    /// </code>
    /// <para>Result:</para> 
    /// <img src="table_record_usage3.png"></img> 
    /// <img src="table_record_usage4.png"></img> 
    /// <img src="table_record_usage5.png"></img> 
    /// <img src="table_record_usage6.png"></img> 
    /// <img src="table_record_usage7.png"></img> 
    /// <para>You can export the file in dxf format to check the "TableRecords" section :
    /// -so we want to export it to c:\my_document.dxf 
    /// -Create a textbox in your Form
    /// -Add the next lines in after the sv.FileName... asignning in a vdImport-vdLoadFileInfo
    /// <code>
    ///vdImport import1=new vdImport();
    ///vdLoadFileInfo load=new vdLoadFileInfo();
    /////try to read the file
    ///load.FileName=@"c:\\my_document.dxf";
    ///import1.LoadFromFile(load);
    ///textBox1.Text=import1.LastError;//this will show the results
    /// 
    ///</code>
    /// Results:
    /// <img src="table_record_usage8.png"></img> 
    /// <img src="table_record_usage9.png"></img> 
    /// </para>
    /// </summary>
    /// <remarks>vdTables is a unique collection in miviTro paradigm.A layout always contains one vdTables.The vdTables 
    /// is contained into the <see cref="MiviTro.Professional.vdObjects.vdLayOut">vdLayout</see>. vdTables is the object that is
    ///  serialized by vdDocument objects as TableRecords property
    /// </remarks>
    [TypeConverter]
    [MiviTro.Serialize.GlobalizedCategory("Collections")]
    [Editor(typeof(MiviTro.Generics.vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("DA0C4E84-B463-4f2f-820C-F25AF4A41170")]
    [ComDefaultInterface(typeof(IvdTables))]
    public class vdTables: vdObject
        , IEnumerable
        , IvdTables
    {
        /// <summary>
        /// Gets/Sets if the object supports Undo Write
        /// </summary>
        public override bool SupportUndoWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only the name index is rekeyed; no code in this class calls it, and TableName has no
        /// setter in vdTable.
        /// </summary>
        internal void DictRename(vdTable obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }

        private void DictAdd(vdTable obj)
        {
            obj.InternalSetOwner(this);
            obj.SetDocument(this.Document, !this.IsDocumentRegister);
            // Tables are keyed by TableName; Dictionary.Add throws on a duplicate name or id
            // before the table is listed.
            mdictionary.Add(obj.TableName, obj);
            mdictionaryid.Add(obj.Id, obj);
        }

        private void DictRemove(vdTable obj)
        {
            if (obj.Owner == this)
                obj.InternalSetOwner(null);
            
            mdictionary.Remove(obj.TableName);
            mdictionaryid.Remove(obj.Id);
        }

        private void DictClear()
        {
            foreach (vdBaseObject obj in this)
            {
                if (obj.Owner == this)
                    obj.InternalSetOwner(null);
            }
            mdictionary.Clear();
            mdictionaryid.Clear();
        }


        /// <summary>
        /// Returns the number of tables as text
        /// </summary>
        public override string ToString()
        {
            // For example three tables show as "3 Items".
            return this.Count.ToString() + " Items";
        }


        vdArray<vdTable> mList = new vdArray<vdTable>();
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        Dictionary<Int32, object> mdictionaryid = new Dictionary<int, object>();
      

        /// <summary>
        /// vdTables constructor
        /// </summary>
        public vdTables():base()
        {
        }

        /// <summary>
        /// See MiviTro.Interfaces.IDisposable.Dispose
        /// </summary>
        public override void Dispose()
        {
            // The tables are removed only when this collection has no owner; an owned collection
            // keeps them.
            base.Dispose();
            if (Owner != null) 
                return;

            this.RemoveAll();
        }

        /// <summary>
        /// See MiviTro.Interfaces.vdObject.InternalSetOwner
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            // Each table is owned by this collection while the collection has an owner and
            // released otherwise.
            base.InternalSetOwner(owner);
            vdBaseObject newOwner =  owner == null? null: this;
            foreach(vdBaseObject item in this)
                item.InternalSetOwner(newOwner);
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // The base result is ignored and every table is always moved to the document, so this
            // always reports success.
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdTable table in this)
                table.SetDocument(document, isDocumentUnregister);
            return true;
        }

        /// <summary>
        /// <para>Count</para>
        /// <para>Gets the number of vdTables in this vdTables collection</para>
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// <para>vdTables Indexer member</para>
        /// <para>An indexer that is used to retrieve vdTables from the vdTableRecords collection</para>
        /// <para>pDoc.ActiveLayOut.TableRecords[0]</para>
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The vdTables</returns>
        public vdTable this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        /// <summary>
        /// <para>vdTables Indexer member</para>
        /// <para>An indexer that is used to retrieve vdTables from the vdTableRecords collection</para>
        /// <para>This method will add a new table.If table exists is referenced not recreated.</para>
        /// <para>pDoc.ActiveLayOut.TableRecords[&quot;Drawings&quot;]</para>
        /// </summary>
        /// <param name="TableName">A Table name to search for or to add if missing</param>
        /// <returns>The vdTable</returns>
        public vdTable this[string TableName]
        {
            get
            {
                // Reading by name adds a missing table, so this indexer can change Count.
                return Add(TableName);
            }
        }

        private bool InternalAddItem(vdTable item)
        {
            if (item == null)
                return false;
            // The document may veto the add; the table is then neither indexed nor listed.
            if (this.Document != null && this.IsDocumentRegister && !this.Document.RaiseOnAddItem(item))
                return false;

            this.DictAdd(item);

            item.InternalSetOwner(this);
            item.SetDocument(this.Document, !this.IsDocumentRegister);

            if (this.Document != null && this.IsDocumentRegister)
                this.Document.RaiseOnAfterAddItem(item);
            // The after-add event fires before the table is appended to mList, so Count during the
            // handler does not include it yet.
            return mList.AddItem(item);
        }


        /// <summary>
        /// <para>Add</para>
        /// <para>vdArray Implementation method</para>
        /// </summary>
        /// <param name="item">A vdTables object to add</param>
        public void Add(object item)
        {
            // Unlike vdTable.AddItem, this does not check for an existing name first, so a
            // duplicate name makes the dictionary add throw.
            this.InternalAddItem(item as vdTable);			
        }

        /// <summary>
        /// <para>Contains</para>
        /// <para>Returns true if this vdTables contains the specified name.</para>
        /// </summary>
        /// <param name="TableName">The vdTables name</param>
        /// <returns>True if contains else false.</returns>
        public bool Contains(string TableName)
        {
            return mdictionary.ContainsKey(TableName);
        }

        /// <summary>
        /// <para>Find</para>
        /// <para>Finds a vdTables by name.</para>
        /// <para>If the vdTables is not found then this method returns null.</para>
        /// </summary>
        /// <param name="TableName">TableName to search</param>
        /// <returns>The vdTables or null.</returns>
        public vdTable Find(string TableName)
        {
            if (mdictionary.ContainsKey(TableName))
                return mdictionary[TableName] as vdTable;

            return null;
        }

        /// <summary>
        /// <para>AddTableRecord</para>
        /// <para>Adds a vdTableRecord with the specified name to the 
        /// vdTable with the specified TableName.</para>
        /// </summary>
        /// <param name="TableName">TableName to be referenced</param>
        /// <param name="RecordName">The vdTableRecord name to be added</param>
        /// <returns></returns>
        public vdTableRecord AddTableRecord(string TableName, string RecordName)
        {
            // A missing table is created on the way, so this can add both a table and a record.
            vdTable tab = this.Add(TableName);
            if (tab == null)
                return null;
            return tab.Add(RecordName);
        }

        /// <summary>
        ///  <para>GetTableRecord</para>
        /// <para>Gets the specified vdTableRecord name from the 
        /// vdTable with the specified TableName.</para>
        /// </summary>
        /// <param name="TableName">TableName to be referenced</param>
        /// <param name="RecordName">The vdTableRecord name to be retrieved</param>
        /// <returns></returns>
        public vdTableRecord GetTableRecord(string TableName, string RecordName)
        {
            // Unlike AddTableRecord this never creates anything and returns null when the table or
            // record is missing.
            vdTable tab = this.Find(TableName);
            if (tab == null)
                return null;
            return tab.FindName(RecordName);
        }

        /// <summary>
        /// <para>Add</para>
        /// <para>Adds a new vdTable to vdTables.</para>
        /// </summary>
        /// <param name="TableName">A new vdTable TableName</param>
        /// <returns>The new vdTable</returns>
        public vdTable Add(string TableName)
        {
            vdTable find = this.Find(TableName);
            if (find != null)
                return find;
            find = new vdTable(TableName);
            // Returns null when the document vetoes the new table.
            if (!InternalAddItem(find))
                return null;
            return find;
        }

        /// <summary>
        /// <para>RemoveAll</para>
        /// <para>Deletes total vdTables for this vdTables collection</para>
        /// </summary>
        public void RemoveAll()
        {
            if (this.mList == null)
                return;
            foreach (vdTable table in this)
            {
                // Only tables owned here are emptied and taken out of the handle table; their
                // records are removed first by the table's own RemoveAll.
                if (table.Owner == this)
                {
                    table.RemoveAll();
                    if (Document != null)
                        Document.RemoveObjectFromHandleTable(table);
                }
            }
            // Owner links are released before the list is emptied, since DictClear walks the list.
            DictClear();
            mList.RemoveAll();
        }

        /// <summary>
        /// <para>RemoveItem</para>
        /// <para>Removes the specified vdTable from the vdTables collection</para>
        /// </summary>
        /// <param name="TableName">TableName of the vdTable to be removed</param>
        /// <returns>True if object succesfully removed,else False</returns>
        public bool RemoveItem(string TableName)
        {
            // The name is checked and then looked up; both go through the same comparer, so the
            // second check fails only if the stored value is not a vdTable.
            if (!Contains(TableName)) return false;

            vdTable table = Find(TableName);
            if (table == null) return false;

            // Only the table itself leaves the handle table; its records are not removed from it
            // here.
            if (Document != null)
                Document.RemoveObjectFromHandleTable(table);
            DictRemove(table);
            bool ret = mList.RemoveItem(table);
            return ret;
        }

        public override void Serialize(MiviTro.Serialize.Serializer serializer)
        {
            base.Serialize(serializer);
            // The count precedes the items and is left to mList when read back.
            serializer.Serialize(Count, "_Count");
            foreach (vdTable table in this)
                serializer.Serialize(table, "_Item");
        }

        public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            // Each loaded table goes through InternalAddItem, so it gets this collection as owner
            // and its document, and the add events fire when the collection is registered.
            if (fieldname == "_Item" && value != null)
                InternalAddItem((vdTable)value);			
            else
                return mList.DeSerialize(deserializer, fieldname, value);
            return true;
        }

        /// <summary>
        /// IEnumerable implementation
        /// </summary>
        /// <remarks>it's used by System.Collections.IEnumerable interface</remarks>
        /// <returns>an Ienumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        internal void Disconect()
        {
            // Ownership is released first, so Dispose sees no owner and goes on to remove every
            // table.
            this.InternalSetOwner(null);
            this.Dispose();
        }
    }
}
