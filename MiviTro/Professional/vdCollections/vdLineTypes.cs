/*
 * Keeps a document's table of line types in an ordered list, with two dictionaries beside it: one
 * keyed by name for FindName and one keyed by Id for FindItem. AddItem goes through
 * InternalAddItem and DictAdd, and the removal methods use DictRemove or DictClear, so the list
 * and both maps change together. Eight default line types are cached in fields and are found,
 * created or undeleted by EnsureDefault whenever their properties are read or EnsureDefaults runs.
 * Load parses .lin text into new line types and merges them by name. InitDefaults seeds a fixed
 * set of named patterns, then ensures the defaults and resolves the property references queued by
 * AddResolveProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Render;
using System.Reflection;
using MiviTro.Geometry;
using System.Globalization;
using System.Windows.Forms;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents a collection of LineTypes.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(MiviTro.Professional.TypeConverters.CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("56AD7891-2DEA-4861-9428-3DE172347FEB"), ComDefaultInterface(typeof(MiviTro.Professional.vdCollections.IvdLineTypes))]
    public sealed class vdLineTypes : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdLineTypes, IvdCollectionMove
	{
        #region Members

        /// <summary>
        /// Caches for the eight default line types. They stay null until EnsureDefault fills them,
        /// RemoveAll sets them back to null, and IsDefault compares against them by reference.
        /// </summary>
        vdLineType mSolid = null;
        vdLineType mByLayer = null;
        vdLineType mByBlock = null;
        vdLineType mDPIDash = null;
        vdLineType mDPIDot = null;
        vdLineType mDPIDashDot = null;
        vdLineType mDPIDashDotDot = null;
        vdLineType mInvisible = null;
        #endregion  
        /// <summary>
        /// Reports vdLineType as the element type of this collection; Browsable(false) keeps it out
        /// of property grids.
        /// </summary>
        [Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdLineType); }
        }

  

        /// <summary>
        /// Name-to-item map that FindName reads, so name matching follows vdStringEqualityComparer.
        /// DictAdd, DictRemove, DictClear and DictRename keep it in step with mList.
        /// </summary>
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Id-to-item map behind FindItem. Membership is decided by Id, not by reference, so two
        /// objects with the same Id count as the same item.
        /// </summary>
        Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();
        /// <summary>
        /// Ordered storage behind the indexer, Count, enumeration and all reordering; the
        /// dictionaries only index it.
        /// </summary>
        vdArray<vdLineType> mList = new vdArray<vdLineType>();
     

        /// <summary>
        /// Only the name map changes, because the Id stays the same. The old key is removed before
        /// the new one is added, so renaming to the same name works; a newName that is already a
        /// key makes Dictionary.Add throw.
        /// </summary>
        internal void DictRename(vdLineType obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        /// <summary>
        /// Dictionary.Add throws on a name or Id that is already present, so callers check FindName
        /// or FindItem before calling this.
        /// </summary>
        void DictAdd(vdLineType obj)
        {
            mdictionary.Add(obj.Name,obj);
            mdictionaryid.Add(obj.Id, obj);
        }
       /// <summary>
       /// Dictionary.Remove returns false on a missing key, so removing an item that is not indexed
       /// changes nothing.
       /// </summary>
       void DictRemove(vdLineType obj)
        {
            mdictionary.Remove(obj.Name);
           mdictionaryid.Remove(obj.Id);
        }
       /// <summary>
       /// Empties both maps; RemoveAll calls it together with mList.RemoveAll so the three stay
       /// consistent.
       /// </summary>
       void DictClear()
       {
           mdictionary.Clear();
           mdictionaryid.Clear();
       }

        #region ResolveHandles
        /// <summary>
        /// Pending requests as (object, property name, table name) triples; nothing is assigned
        /// until ResolveProperties runs.
        /// </summary>
        vdArray<resolveproperty> resolvelist = new vdArray<resolveproperty>();
        /// <summary>
        /// Only queues the request. The property is set later, when ResolveProperties runs, which
        /// InitDefaults does as its last step.
        /// </summary>
        public void AddResolveProperty(object _ObjectOfProperty, string _PropertyName, string _TableName)
        {
            resolvelist.AddItem(new resolveproperty(_ObjectOfProperty, _PropertyName, _TableName));
        }
        public void ResolveProperties()
        {
            // Each queued entry looks up a public property by name through reflection; an entry
            // whose property does not exist on the object's runtime type is skipped.
            foreach (resolveproperty res in resolvelist)
            {
                System.Type type = res.ObjectOfProperty.GetType();
                System.Reflection.PropertyInfo m_Prop = type.GetProperty(res.PropertyName);
                if (m_Prop != null)
                {
                    string tablename = res.TableName;
                    bool isValid = InvalidTableNameException.IsTableNameValid(tablename);
                    if (!isValid)
                    {
                        // A name that fails IsTableNameValid is replaced by a generated unique
                        // one, such as "FenberelFix_1_<guid>", so an invalid name still gets a
                        // line type.
                        tablename = getUniqueTableName("FenberelFix_");
                    }
                    try
                    {
                        // Add returns the existing line type with this name or creates and adds
                        // one, so several requests naming the same table share one object. A
                        // SetValue failure, such as a property of another type, is caught and only
                        // written to the console.
                        m_Prop.SetValue(res.ObjectOfProperty, Add(tablename), null);

                    }
                    catch
                    {
                        System.Console.WriteLine("Wrong resolving property");
                    }
                }
            }
            // The queue is cleared after one pass whatever the outcome, so failed entries are not
            // retried.
            resolvelist.RemoveAll();
        }
        /// <summary>
        /// The GUID suffix makes a clash very unlikely; the counter still grows until FindName
        /// returns null, e.g. prefix "FenberelFix_" gives "FenberelFix_1_&lt;guid&gt;", then
        /// "FenberelFix_2_&lt;guid&gt;".
        /// </summary>
        public string getUniqueTableName(string prefix)
        {
            string strGuid = System.Guid.NewGuid().ToString();
            int i = 0;
            string TableName = null;
            do
            {
                i++;
                TableName = prefix + i.ToString() + "_" + strGuid;

            } while (FindName(TableName) != null);
            return TableName;
        }
        #endregion
        /// <summary>
        /// Uses two passes with the same filter: the first counts matching items to size the array
        /// exactly, and the second fills it in list order. No match gives a zero-length array.
        /// </summary>
        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            int c = 0;
            foreach (vdLineType obj in this)
            {
                if (!obj.Deleted)
                {
                    if (obj.VisibleOnForms)
                    {
                        c++;
                    }
                }
            }
            Array arr = Array.CreateInstance(typeof(vdLineType), c);
            c = 0;
            // This second pass must use the same filter as the first, or c would run past the
            // array length or leave empty slots.
            foreach (vdLineType obj in this)
            {
                if (!obj.Deleted)
                {
                    if (obj.VisibleOnForms)
                    {
                        arr.SetValue(obj, c);
                        c++;
                    }
                }
            }
            return arr;
        }
        /// <summary>
        /// Same two-pass pattern with only the Deleted filter. For example, 5 items with 2 deleted
        /// give an array of 3 in list order.
        /// </summary>
        public Array GetNotDeletedItems()
        {
            int c = 0;
            foreach (vdLineType obj in this)
            {
                if (!obj.Deleted)
                {
                    c++;
                }
            }
            Array arr = Array.CreateInstance(typeof(vdLineType), c);
            c = 0;
            foreach (vdLineType obj in this)
            {
                if (!obj.Deleted)
                {
                    arr.SetValue(obj, c);
                    c++;
                }
            }
            return arr;
        }

        /// <summary>
        /// Returns the solid line type
        /// </summary>
        public vdLineType Solid
        {
            // Reading this property has side effects: EnsureDefault may create and add a SOLID
            // line type, adopt one found by name, or undelete the cached one.
            get
            {
                EnsureDefault(ref mSolid, "SOLID");
                return mSolid;
            }
        }
        /// <summary>
        /// Returns the by layer line type
        /// </summary>
        public vdLineType ByLayer
        {
            get
            {
               // Same lazy pattern under the name BYLAYER, which EnsureDefault gives no segments,
               // so it is continuous.
               EnsureDefault(ref mByLayer, "BYLAYER");
                return mByLayer;
            }
        }
        /// <summary>
        /// Returns the by block line type
        /// </summary>
        public vdLineType ByBlock
        {
            get
            {
                // Same lazy pattern under the name BYBLOCK, also rebuilt with no segments.
                EnsureDefault(ref mByBlock, "BYBLOCK");
                return mByBlock;
            }
        }
        /// <summary>
        /// Gets linetype with PatternMode = LineTypeHelper.DPIDash;
        /// </summary>
        public vdLineType DPIDash
        {
            get
            {
                // Under the name DASHED0, EnsureDefault rebuilds a 0.5 dash and 0.5 gap, a period
                // of 1.0, with IsDPIScale true.
                EnsureDefault(ref mDPIDash, "DASHED0");
                return mDPIDash;
            }
        }
        /// <summary>
        /// Gets linetype with PatternMode = LineTypeHelper.DPIDot;
        /// </summary>
        public vdLineType DPIDot
        {
            get
            {
                // Under the name DOT0, EnsureDefault rebuilds four dot-and-0.25-gap pairs, again a
                // period of 1.0.
                EnsureDefault(ref mDPIDot, "DOT0");
                return mDPIDot;
            }
        }
        /// <summary>
        /// Gets linetype with PatternMode = LineTypeHelper.DPIDashDot;
        /// </summary>
        public vdLineType DPIDashDot
        {
            get
            {
                // Under the name DASHDOT0, EnsureDefault rebuilds a 0.4 dash, 0.3 gap, dot and 0.3
                // gap: 0.4 + 0.3 + 0 + 0.3 = 1.0.
                EnsureDefault(ref mDPIDashDot, "DASHDOT0");
                return mDPIDashDot;
            }
        }
        /// <summary>
        /// Gets linetype with PatternMode = LineTypeHelper.DPIDashDotDot;
        /// </summary>
        public vdLineType DPIDashDotDot
        {
            get
            {
              
                    // Under the name DASHDOTDOT0, EnsureDefault rebuilds a 0.3 dash with two dots,
                    // with gaps summing to 0.7 for a period of 1.0.
                    EnsureDefault(ref mDPIDashDotDot, "DASHDOTDOT0");
                return mDPIDashDotDot;
            }
        }
        /// <summary>
        /// Returns the invisible line type
        /// </summary>
        public vdLineType Invisible
        {
            get
            {
                // Under the name INVISIBLE, EnsureDefault rebuilds two 1.0 gaps and no dash, so
                // nothing is drawn.
                EnsureDefault(ref mInvisible, "INVISIBLE");
                return mInvisible;
            }
          
        }
        /// <summary>
        /// Returns true if the vdPrimary is one of the default or special (Solid, ByLayer, ByBlock) linetypes
        /// </summary>
        public bool IsDefault(vdPrimary obj)
        {
            // Compares by reference with the cached fields only. A SOLID item that is not cached
            // gives false, and while any cache field is still null, passing null gives true.
            return obj == mSolid || obj == mByLayer || obj == mByBlock ||
                    obj == mDPIDash || obj == mDPIDot || obj == mDPIDashDot || obj == mDPIDashDotDot ||
                    obj == mInvisible;
        }
        /// <summary>
        /// Has three outcomes. An item this collection owns is only undeleted. A null item, or one
        /// whose Id is not in the table, is replaced by the item with that name, or by a new one,
        /// and its pattern is reset. An item not owned here but found by Id skips the rebuild and
        /// is only undeleted at the end.
        /// </summary>
        void EnsureDefault(ref vdLineType item, string name)
        {
			// Owner is set to this only when the collection itself has an Owner (see AddItem), so
			// in an unowned collection this early return never fires and the FindItem check
			// decides.
			if (item != null && item.Owner == this)
			{
                if (item.Deleted)
                    item.Deleted = false;
                return;
			}
			if (item == null || !FindItem(item))
			{
                // An existing item with the default name is adopted, and its segments are
                // overwritten below, so a redefined SOLID or DASHED0 goes back to the built-in
                // pattern.
                vdLineType newObj = FindName(name);
                if (newObj != null)
                {
                    item = newObj;
                }
                else
                {
                    // The new item is attached to the Document first, then gets document defaults,
                    // then its name; Load and GetTextStyleFromFontFile build objects in the same
                    // order.
                    item = new vdLineType();

                    item.SetUnRegisterDocument(Document);
                    item.setDocumentDefaults();

                    item.Name = name;
                }
                // The comparisons ignore case, so "solid" and "SOLID" give the same result. The
                // three continuous defaults end with an empty segment list and IsDPIScale false.
                if (string.Compare(name, "SOLID", true) == 0)
                {
                    item.IsDPIScale = false;
                    item.Segments.RemoveAll();
                    item.Comment = "SOLID________________________________________";
                }
                if (string.Compare(name, "BYLAYER", true) == 0)
                {
                    item.IsDPIScale = false;
                    item.Segments.RemoveAll();
                    item.Comment = "BYLAYER________________________________________";
                }
                if (string.Compare(name, "BYBLOCK", true) == 0)
                {
                    item.IsDPIScale = false;
                    item.Segments.RemoveAll();
                    item.Comment = "BYBLOCK________________________________________";
                }

				// IsDPIScale is set false before the segments are edited and true after. Segment
				// values follow the .lin convention also parsed by Load: positive values are
				// dashes, negative values gaps and 0 a dot. Here 0.5 + 0.5 gives a period of 1.0.
				if (string.Compare(name, "DASHED0", true) == 0)
				{
                    item.IsDPIScale = false;
					((vdLineType)item).Segments.RemoveAll();
					((vdLineType)item).Comment = "Dashed0 __ __ __ __ __ __ __ __ __ __ __ __ __ _";
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.5));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.5));
                    item.IsDPIScale = true;
				}
				// Four pairs of a dot and a 0.25 gap: 4 × (0 + 0.25) = 1.0 per period.
				if (string.Compare(name, "DOT0", true) == 0)
				{
                    item.IsDPIScale = false;
					((vdLineType)item).Segments.RemoveAll();
					((vdLineType)item).Comment = "Dot0 ........................................";
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.25));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.25));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.25));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.25));
                    item.IsDPIScale = true;


				}
				// A 0.4 dash, 0.3 gap, dot and 0.3 gap, summing to 1.0.
				if (string.Compare(name, "DASHDOT0", true) == 0)
				{
                    item.IsDPIScale = false;
					((vdLineType)item).Segments.RemoveAll();
					((vdLineType)item).Comment = "Dashdot __ . __ . __ . __ . __ . __ . __ . __";
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.4));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.3));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.3));
                    item.IsDPIScale = true;

				}
				// Gaps of 0.23, 0.24 and 0.23 around two dots after a 0.3 dash: 0.3 + 0.23 + 0.24
				// + 0.23 = 1.0.
				if (string.Compare(name, "DASHDOTDOT0", true) == 0)
				{
                    item.IsDPIScale = false;
					((vdLineType)item).Segments.RemoveAll();
					((vdLineType)item).Comment = "Dashdot __ . . __ . . __ . . __ . . __ . . __ . . __ . . __";
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.3));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.23));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.24));

                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(0.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-0.23));
                    item.IsDPIScale = true;

				}
				// Two gaps of 1.0 and no dash, so a line with this type draws nothing over a 2.0
				// period.
				if (string.Compare(name, "INVISIBLE", true) == 0)
				{
                    item.IsDPIScale = false;
					((vdLineType)item).Segments.RemoveAll();
					((vdLineType)item).Comment = "Invisible(                        )";
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-1.0));
                    ((vdLineType)item).Segments.AddItem(new LineTypeSegment(-1.0));
                    item.IsDPIScale = true;
                }


                // Only a newly built item is added; an item found by name is already in the table.
                if (newObj == null)
                    AddItem(item);
            }
            // Every path that reaches here, including the adopted or found-by-Id item, leaves the
            // default undeleted.
            if (item.Deleted)
                item.Deleted = false;
        }
        /// <summary>
        /// Counts with the same filter as GetNotDeletedItemsAndVisibleOnForms; for example, three
        /// visible, undeleted items give "3 Items".
        /// </summary>
        public override string ToString()
        {
            int c=0;
            foreach (vdLineType obj in this)
            {
                if (obj.VisibleOnForms && obj.Deleted==false)
                    c++;
            }
            return c.ToString() + " Items";
        }
		#region vdCOllection_Specifications
		public vdLineTypes()
		{
		}
		/// <summary>
		/// Runs base cleanup first. While the collection still has an Owner its items stay in
		/// place; only an unowned collection detaches and clears them through RemoveAll, which is
		/// why Disconect clears the owner before calling this.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (Owner != null)
				return;
			RemoveAll();
		}
		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			// The document, and whether it is registered, pass to every item with the same flag.
			// The method returns true in every case.
			base.SetDocument(document, isDocumentUnregister);
			vdLineType lt;
			int c = Count;
			for (int i = 0; i < c; i++)
			{
				lt = this[i];
				lt.SetDocument(document, isDocumentUnregister);
			}
			return true;
		}
		#endregion
		/// <summary>
		/// Needs Document to be set. The document collects line types it finds unused, and each one
		/// is deleted through InternalDeleteNoCheck; the return value is the number deleted, or 0
		/// when none are unused.
		/// </summary>
		public int Purge()
		{
			int PurgedObjects=0;
			vdDocument doc = this.Document;
            vdTableDependeciesArgs tableArgs = new vdTableDependeciesArgs(null, vdTableDependeciesArgs.TableTypes.LineTypes);
			doc.GetUnUsedTables(tableArgs);
			foreach(vdPrimary prim in tableArgs.LineTypes)
			{
				prim.InternalDeleteNoCheck();
				PurgedObjects++;
			}
			tableArgs.Dispose();
			return PurgedObjects;
		}
        /// <summary>
        /// Shows a modal open dialog limited to .lin files. Any result other than OK returns false
        /// without loading; otherwise Load reads the chosen path.
        /// </summary>
        public bool LoadLinWithDlg(bool redefineIfExist)
        {
            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.Filter = "Lin Files(*.lin)|*.lin||";
            DialogResult res = openDlg.ShowDialog();
            if (res != DialogResult.OK)
                return false;
            return Load(openDlg.FileName, redefineIfExist);
        }
		/// <summary>
		/// Returns false without a Document, for a name without the .lin extension, for a file that
		/// cannot be found or for one that cannot be opened. The first two cases and a missing file
		/// also raise a generic error on the document.
		/// </summary>
		public bool Load(string Filename, bool redefineIfExist)
		{
			if (Document == null)
				return false;
            if (!MiviTro.Serialize.Activator.IsExtensionOf(Filename, ".lin"))
			{
				Document.RaiseGenericError("vdLineTypes.Load", "Unsupported File Format");
				return false;
			}
			bool retVal = false;
			FileStream stream = null;
            string file=Filename;
            // FindFile resolves the name to the actual path in file, and that path, not Filename,
            // is opened.
            if (!Document.FindFile(Filename, out file))
            {
                Document.RaiseGenericError("vdLineTypes.Load", "File not found");
                return false;
            }
			try{
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing. An open failure is swallowed and shows up as a null stream.
                stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}catch{}
			if (stream == null)
				return false;
			retVal = Load(stream, redefineIfExist);
			// Load(Stream) already closes its StreamReader and with it this stream; closing again
			// here does no harm.
			stream.Close();
			return retVal;
		}
        /// <summary>
        /// Reuses the first text style whose FontFile matches, ignoring case. Otherwise it creates
        /// one named with the RECOVER_ prefix, such as "RECOVER_1_&lt;guid&gt;", points it at the
        /// font file and adds it to the document. It returns null only when there is no document.
        /// </summary>
        private vdTextstyle GetTextStyleFromFontFile(string fontfile)
        {
            vdDocument doc = this.Document;
            if (doc == null)
                return null;
            foreach (vdTextstyle txt in doc.TextStyles)
            {
                if (string.Compare(txt.FontFile, fontfile, true) == 0)
                    return txt;
            }
            vdTextstyle style = new vdTextstyle();
            style.SetUnRegisterDocument(doc); 
            style.setDocumentDefaults(); 

            style.Name = doc.TextStyles.getUniqueTableName("RECOVER_");
            style.FontFile = fontfile;
            doc.TextStyles.AddItem(style);
            return style; 
        }
		/// <summary>
		/// Reads a .lin text stream: a name record followed by a data record defines one type.
		/// Existing names are redefined only when redefineIfExist is true; otherwise the existing
		/// one is left as is and only undeleted.
		/// </summary>
		public bool Load(Stream stream, bool redefineIfExist)
		{
			String Name="";
			String Description="";
			if(stream==null)
				return false;
			string returnedValue;
            // The length sets the progress range, so the stream must support Length.
            long size = stream.Length;
			if (Document == null)
				return false;
            Encoding enc=Encoding.UTF8;
            try
            {
                // Reads with codepage 28591 and falls back to UTF-8, after raising an error, if
                // that codepage cannot be obtained.
                enc = Encoding.GetEncoding(28591);
            }
            catch
            {
                Document.RaiseGenericError("vdLineTypes.Load", "Missing Codepage 28591");
            }

			StreamReader SR=new StreamReader(stream,enc);
			// Every add or redefinition below falls inside one undo group. The breaks only leave
			// the do-while, so StoreUndoGroup(false) at the end always runs.
			Document.UndoHistory.StoreUndoGroup(true);
			RecordLin rec = new RecordLin();
			Record.StatusRead status = Record.StatusRead.Empty;
			Document.MeterProgress.start("Importing Linetypes", size);
			do
			{
				// Expects a NameInfo record followed by a Data record. When the record after a
				// name is not Data, the new item is dropped and the loop reads the next record.
				status = rec.ReadRecord(SR);
                // Progress is a fraction of bytes read; for example, position 512 of 2048 gives
                // 0.25.
                Document.MeterProgress.SetProgressBarPercent(stream.Position / (double)size);
                if (status == Record.StatusRead.EOF)
					break;
				if (status == Record.StatusRead.NameInfo && rec.ValueStr != null)
				{
					Name = "";
					Description = "";
					// The first value is the name and the optional second the description, both
					// trimmed; a name left empty after trimming makes the whole record pair be
					// skipped.
					Name = rec.ValueStr[0].Trim();
					if (rec.ValueStr.Length > 1)
						Description = rec.ValueStr[1].Trim();
					else
						Description = "";
					if (Name != "")
					{
						vdLineType item = new vdLineType();
						item.SetUnRegisterDocument(Document); 
                        item.setDocumentDefaults(); 
                        item.Name = Name;
						item.Comment = Description;
						status = rec.ReadRecord(SR);
                        Document.MeterProgress.SetProgressBarPercent(stream.Position / (double)size);
                        if (status == Record.StatusRead.EOF)
							break;
						if (status == Record.StatusRead.Data)
						{
							if (rec.ValueStr != null)
							{
								for (int i = 0; i < rec.ValueStr.Length; i++)
								{
									// Each data value is trimmed and empty values are skipped, so
									// trailing separators add no segments.
									returnedValue = rec.ValueStr[i].Trim();
									if (returnedValue == "")
										continue;
                                    LineTypeSegment segment = new LineTypeSegment();
                                    // Scale starts at 1, so a complex element without an S= option
                                    // keeps its natural size.
                                    segment.ShapeScale = 1;
                                    // A bracketed value is a complex element whose fields are
                                    // separated by '#'. Field 0 is a shape name or quoted text,
                                    // field 1 the font file and the rest X=, Y=, S= or R= options.
                                    // Fewer than two fields or an empty first field skips the
                                    // value.
                                    if (returnedValue.StartsWith("[") && returnedValue.EndsWith("]"))
                                    {
                                        returnedValue = returnedValue.Substring(1, returnedValue.Length - 2);
                                        string[] valArr = returnedValue.Split('#');
                                        if ((valArr == null) || (valArr.Length < 2) || (valArr[0].Length == 0))
                                            continue;
                                        segment.shapefontfilename= valArr[1];
                                        // The font file is matched to a text style, which is
                                        // created if needed, so the segment always gets a style
                                        // while Document is set.
                                        segment.ShapeStyle = GetTextStyleFromFontFile(valArr[1]).GrTextStyle;
                                        // A leading quote marks a text element, and quotes are
                                        // trimmed from both ends. Otherwise the field names a
                                        // shape, whose number is set only when FindShxShapeNumber
                                        // finds it in the style.
                                        if (valArr[0][0] == '"')
                                        {
                                            segment.Flag = LineTypeSegment.LineTypeElementType.TextElement;
                                            segment.ShapeText = valArr[0].Trim(new char[] { '"' });

                                        }
                                        else
                                        {
                                            segment.Flag = LineTypeSegment.LineTypeElementType.Shape;
                                            ushort n;
                                            if (segment.ShapeStyle.FindShxShapeNumber(valArr[0].Trim(), out n))
                                                segment.Shapenumber = n;
                                        }
                                        for (int index = 2; index < valArr.Length; index++)
                                        {
                                            // Options are upper-cased with the invariant culture,
                                            // so "s=2" counts as S. Only key=value pairs are used,
                                            // unknown keys are ignored and an unparsable value
                                            // becomes 0.0.
                                            string opstr = valArr[index].Trim().ToUpper(CultureInfo.InvariantCulture);
                                            string[] opvals = opstr.Split('=');
                                            if ((opvals != null) && (opvals.Length == 2))
                                            {
                                                double value = 0.0;
                                                try
                                                {
                                                    value = double.Parse(opvals[1], MiviTro.Serialize.Activator.GetNumberFormat());

                                                }
                                                catch { }
                                                if (opvals[0] == "X")
                                                {
                                                    segment.ShapeOffsetX = value;
                                                }
                                                else if (opvals[0] == "Y")
                                                {
                                                    segment.ShapeOffsetY = value;
                                                }
                                                else if (opvals[0] == "S")
                                                {
                                                    segment.ShapeScale = value;
                                                }
                                                else if (opvals[0] == "R")
                                                {
                                                    // Rotation is read in degrees and stored in radians;
                                                    // for example, R=90 gives π/2.
                                                    segment.ShapeRotation = Globals.DegreesToRadians(value);
                                                }
                                            }
                                        }
                                        // A complex element takes over the dash written just
                                        // before it. For example, "0.5,[...]" removes the 0.5 dash
                                        // segment and gives the element DashLen 0.5, so the
                                        // element sits where that dash was.
                                        if(item.Segments.Count>0)
                                        {
                                            LineTypeSegment lastsegment = item.Segments[item.Segments.Count - 1];
                                            if (lastsegment.Flag == LineTypeSegment.LineTypeElementType.DashLine)
                                            {
                                                segment.DashLen = lastsegment.DashLen;
                                                item.Segments.RemoveItem(lastsegment);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A plain value becomes a dash segment. A value that fails
                                        // to parse keeps the segment's default DashLen and is
                                        // still added.
                                        segment.Flag = LineTypeSegment.LineTypeElementType.DashLine;
                                        try
                                        {
                                            segment.DashLen = double.Parse(returnedValue, MiviTro.Serialize.Activator.GetNumberFormat());

                                        }
                                        catch {}
                                    }
                                    item.Segments.AddItem(segment);
								}
								// Merges by name. With redefineIfExist, the existing item takes
								// the loaded properties through MatchProperties. Without it, the
								// existing item is only undeleted. A new name is added through
								// AddItem, which applies its own name checks.
								vdLineType old = FindName(item.Name);
								if (old != null & redefineIfExist)
								{
									old.MatchProperties(item, Document);
								}
								else if (old != null)
								{
									if (old.Deleted)
										old.Deleted = false;
								}
								else
								{
									AddItem(item);
								}
							}
						}
					}
				}
			} while (status != Record.StatusRead.EOF);
			Document.UndoHistory.StoreUndoGroup(false);
			Document.MeterProgress.stop();
			// Closing the reader also closes the stream it wraps. The method returns true even
			// when no line type was read.
			SR.Close();
			return true;
		}
		/// <summary>
		/// Ensures all eight cached defaults in a fixed order, then reattaches text styles to
		/// complex segments that lack one.
		/// </summary>
		public void EnsureDefaults()
		{
			EnsureDefault(ref mSolid, "SOLID");
			EnsureDefault(ref mByLayer, "BYLAYER");
            EnsureDefault(ref mByBlock, "BYBLOCK");
            EnsureDefault(ref mDPIDash, "DASHED0");
            EnsureDefault(ref mDPIDot, "DOT0");
            EnsureDefault(ref mDPIDashDot, "DASHDOT0");
            EnsureDefault(ref mDPIDashDotDot, "DASHDOTDOT0");
            EnsureDefault(ref mInvisible, "INVISIBLE");
            UpdateTextStyles();
		}

		#region ICollection Members

		/// <summary>
		/// Returns internal collection class that holds the list of linetypes.
		/// </summary>
		public IListPosition ListPosition
		{
			get
			{
				// Returns the backing list object itself, not a copy.
				return mList;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates mList directly, including deleted items, so callers such as ToString and
			// Serialize filter Deleted themselves.
			return mList.GetEnumerator();
		}

		#endregion
		#region Collection
		/// <summary>
		/// Gets an item at the specifiend index if the index is valid according to the count size.
		/// </summary>
		public vdLineType this[int index]
		{
			get
			{
				// Index handling, including out-of-range indexes, is left to vdArray.
				return (vdLineType)mList[index];
			}
		}
        /// <summary>
        /// Returns the last item of the list or null if the list is empty (Count==0)
        /// </summary>
		[Browsable(false)]
		public vdLineType Last
		{
			get
			{
                // An empty list gives null instead of indexing at -1.
                if (Count == 0)
                    return null;
					return this[Count - 1];
			}
		}
		/// <summary>
		/// Returns the total items.
		/// </summary>
		public int Count
		{
			get
			{
				return mList.Count;
			}
		}

		/// <summary>
		/// If the item is part of this collection returns true or otherwise false.
		/// </summary>
		/// <param name="item"></param>
		/// <returns>Returns true of false.</returns>
		public bool FindItem(vdLineType item)
		{
			if (item == null)
				return false;
            // Null gives false; otherwise membership is decided by Id in the Id map, not by
            // reference.
            return mdictionaryid.ContainsKey(item.Id);
		}
		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// Items are owned by this collection only while the collection has an owner; otherwise
			// their owner is cleared.
			vdBaseObject own=owner==null ? null : this;
			foreach(vdPrimary it in this) 
				it.InternalSetOwner(own);
		}
		/// <summary>
		/// Refuses null. A duplicate Id reports through DublicateItemInCollection and refuses, and
		/// when registered with a document, a false result from RaiseOnAddItem vetoes the add. Only
		/// after these checks are the dictionaries and list changed.
		/// </summary>
		private bool InternalAddItem(vdLineType value, bool checkExist)
		{
			if (value == null)
				return false;
            if (checkExist && FindItem(value))
            {
                DublicateItemInCollection.Execute(value, Document); 
                return false; 
            }
			if (Document != null && IsDocumentRegister)
			{
                if (!Document.RaiseOnAddItem(value))
                    return false;
			}
            DictAdd(value);
			return mList.AddItem(value);
		}
		/// <summary>
		/// True only for the document's own LineTypes table; AddItem merges same-name items only in
		/// that case.
		/// </summary>
		private bool IsDocumentDefaultTable { get { return Document != null && this == Document.LineTypes; } }
		/// <summary>
		/// Adds an item at the end of the list.
		/// </summary>
		/// <param name="value">The item to be added.</param>
		public void AddItem(vdLineType value)
		{
			if (value == null)
				return;
            // A name already present is never added twice. In the document's table a different
            // same-name object gives its properties and handle to the existing item, and the
            // passed object is left out.
            vdLineType AlreadyDefined = FindName(value.Name);
            if (AlreadyDefined != null)
            {
                if (IsDocumentDefaultTable && AlreadyDefined != value)
                {
                    AlreadyDefined.MatchProperties(value, Document);
                    AlreadyDefined.SetNewHandle(value);
                }
                if (AlreadyDefined.Deleted)
                    AlreadyDefined.Deleted = false;
                return;
            }
            // Stops if InternalAddItem refuses a null item, a duplicate Id or a document veto.
            if (!InternalAddItem(value, true))
                return;
            // Ownership, document attachment, history and the after-add event follow only a
            // successful insert, in this order.
            if (Owner != null)
                value.InternalSetOwner(this);
			value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if (Document != null && IsDocumentRegister)
            {
                Document.RaiseOnAfterAddItem(value);
            }
		}
        public void Add(object item)
        {
            // The as cast turns any other type into null, which AddItem ignores.
            AddItem(item as vdLineType);
        }
		/// <summary>
		/// Removes all the items of the list.
		/// </summary>
		public void RemoveAll()
		{
			if(mList==null)
				return;
			#region destroy the objects if i am the owner
			// Only items owned by this collection are detached and get handle 0; items owned
			// elsewhere are just dropped from the list.
			foreach (vdPrimary ent in this)
			{
				if (ent.Owner==this)
				{
					ent.InternalSetOwner(null);
                    ent.Handle.InternalSetValue(0);
				}
			}
            DictClear();
            mList.RemoveAll();
			#endregion
			// Clearing the caches makes the next read of Solid, ByLayer and the others rebuild or
			// re-find them.
			mSolid=null;
			mByLayer=null;
			mByBlock=null;
			mDPIDash=null;
			mDPIDot=null;
			mDPIDashDot=null;
			mDPIDashDotDot=null;
			mInvisible=null;

		}
		/// <summary>
		/// Removes a specified item from the list.
		/// </summary>
		/// <param name="Object">The item to be removed.</param>
		/// <returns>Returns true if the item removed successfully, otherwise false.</returns>
		public bool RemoveItem(vdLineType Object)
		{
			// Returns false for null or an item whose Id is not in the table. The dictionaries are
			// updated before the list, and ownership is cleared only when the list removal
			// succeeds and this collection owned the item.
			if (!FindItem(Object))
				return false;
            DictRemove(Object);
			bool retVal=mList.RemoveItem(Object);
			if (retVal && Object.Owner == this)
				Object.InternalSetOwner(null);
			return retVal;
		}
		/// <summary>
		/// Removes an item at the specifiend index of the list if the index is valid according to the count size otherwise throws an exception.
		/// </summary>
		/// <param name="Index">The index of the item to be removed.</param>
		public void RemoveAt(int Index)
		{
			// Throws for an invalid index before changing anything, so the dictionaries and list
			// stay consistent.
			if (!mList.IsValidRemoveIndex(Index))
				throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
		    vdLineType rem=this[Index];
            DictRemove(rem); 
            
            if(rem.Owner==this)
				rem.InternalSetOwner(null);
			mList.RemoveAt(Index);
		}
		/// <summary>
		/// Moves or changes the order of an item from one position to another one.
		/// </summary>
		/// <param name="from">The index of the item moving from.</param>
		/// <param name="to">The index of the item moving to.</param>
		/// <returns>Returns true if the order has moved successfully, otherwise false.</returns>
		bool IvdCollectionMove.Move(int from, int to)
		{
			// Both indexes must be valid in the current list. The item is removed and then
			// inserted, so moving from 0 to 2 in [A, B, C] gives [B, C, A]. The dictionaries stay
			// the same because membership does not change.
			if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
				return false;
			vdLineType rem = this[from];
			mList.RemoveAt(from);
			mList.InsertAt(to, rem);
            return true; 
		}
		/// <summary>
		/// Changes the order of an item move from one position to another one.
		/// </summary>
		/// <param name="Object">The item which order wll be changed.</param>
        /// <param name="ToBack">If true puts the item at the begining otherwise at the end of the list.</param>
		public void ChangeOrder(vdLineType Object,bool ToBack)
		{
			// Records the position history first, with a target of 0 for ToBack or Count - 1
			// otherwise, and then reorders mList.
			ObjectPosition.AddObjectPositionHistory(Object, ToBack?0:Count-1, this);
			mList.ChangeOrder(Object, ToBack);
		}
        /// <summary>
        /// Makes a dictionary holding the indexes of the items. All the access of items by index will be done in it later.
        /// </summary>
        public void MakeIndexDictionary()
        {
            // Only affects how mList resolves indexes; the name and Id maps are separate.
            mList.MakeIndexDictionary();
        }
        /// <summary>
        /// Disconnects the dictionary.
        /// </summary>
        public void ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }
        /// <summary>
        /// Swaps two items positions
        /// </summary>
		public bool swap(vdLineType Object1, vdLineType Object2)
		{
			// Only positions change, so the dictionaries need no update.
			return mList.Swap(Object1, Object2);
		}
        public vdLineType InsertCopyOf(vdLineType obj)
        {
            if (obj == null)
                return null;
            // A same-name item, which may be obj itself, is returned unchanged and its properties
            // are not copied.
            vdLineType objToReturn = FindName(obj.Name);
            if(objToReturn==obj)
                return objToReturn;
            if (objToReturn != null)
				return objToReturn;
            // Otherwise an empty line type with obj's name is created and added, then takes obj's
            // properties, so the result is never obj itself.
            objToReturn=Add(obj.Name);
            objToReturn.MatchProperties(obj, Document); 
            return objToReturn;
        }
		/// <summary>
		/// Inserts an item to the specified Index of the list.
		/// </summary>
		/// <param name="Index">The insertion index.</param>
		/// <param name="Object">The object to be inserted.</param>
		public void InsertAt(int Index, vdLineType Object)
		{
			// Accepts indexes up to and including Count. An item whose Id is present is ignored.
			// Unlike AddItem it raises no document add events and does not check names, so a name
			// already in the table makes DictAdd throw.
			if (!mList.IsValidInsertIndex(Index))
				throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
			if (FindItem(Object))
				return;
            DictAdd(Object); 
			
			mList.InsertAt(Index, Object);
            if (Owner != null)
				Object.InternalSetOwner(this);
			Object.SetDocument(Document, !IsDocumentRegister);
		}
        /// <summary>
        /// Adds a LineType and returns it. It first checks if the linetype exists.
        /// </summary>
        /// <param name="Name">The new LineType name.</param>
        /// <returns>The newly created LineType.</returns>
        public vdLineType Add(string Name)
        {
            // Returns the existing item for a known name, so repeated calls give the same object;
            // a new name gets a fresh line type through AddItem.
            vdLineType LineType = FindName(Name);
            if (LineType != null)
                return LineType;

            LineType = new vdLineType();
            LineType.Name = Name;
            AddItem(LineType);
            return LineType;
        }
        /// <summary>
        /// Finds a linetype in the table depending on its name.
        /// </summary>
        /// <param name="Name">The linetype name to find.</param>
        /// <returns>Returns the LineType if found otherwise null.</returns>
        public vdLineType FindName(string Name)
        {
            // Name must not be null, since Dictionary.ContainsKey throws on a null key. The lookup
            // follows the comparer given to mdictionary.
            if (mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdLineType;
            return null;
        }
        /// <summary>
        /// Assures that all the LineTypeElements has valid TextStyle classes
        /// </summary>
        public void UpdateTextStyles()
        {
            // Needs Document to be set. Only non-dash segments without a style are filled, by
            // looking up a text style whose name equals shapefontfilename; a segment with no match
            // stays without a style.
            foreach (vdLineType obj in this)
            {
                for (int i = 0; i < obj.Segments.Count; i++)
                {
                    LineTypeSegment seg = obj.Segments[i];
                    if (seg.Flag != LineTypeSegment.LineTypeElementType.DashLine)
                    {
                        if (seg.ShapeStyle == null)
                        {
                            vdTextstyle sty = Document.TextStyles.FindName(seg.shapefontfilename);
                            if (sty != null)
                                seg.ShapeStyle = sty.GrTextStyle;
                        }
                    }
                }
            }
        }

        #endregion
        #region DefaultsLinetypes
        public bool isDefaultLinetype(string name)
        {
            // Matches with ordinal, case-sensitive Equals, so "center" gives false. The 24 names
            // are the ones InitDefaults creates; the eight EnsureDefault names are not among them.
            // Name must not be null.
            if (name.Equals("CENTER")) return true;
            if (name.Equals("DASHDOT")) return true;
            if (name.Equals("DASHED")) return true;
            if (name.Equals("HIDDEN")) return true;
            if (name.Equals("HIDDEN2")) return true;
            if (name.Equals("HIDDENX2")) return true;
            if (name.Equals("BORDER")) return true;
            if (name.Equals("BORDER2")) return true;
            if (name.Equals("BORDERX2")) return true;
            if (name.Equals("CENTER2")) return true;
            if (name.Equals("CENTERX2")) return true;
            if (name.Equals("DASHDOT2")) return true;
            if (name.Equals("DASHDOTX2")) return true;
            if (name.Equals("DASHED2")) return true;
            if (name.Equals("DASHEDX2")) return true;
            if (name.Equals("DIVIDE")) return true;
            if (name.Equals("DIVIDE2")) return true;
            if (name.Equals("DIVIDEX2")) return true;
            if (name.Equals("DOT")) return true;
            if (name.Equals("DOT2")) return true;
            if (name.Equals("DOTX2")) return true;
            if (name.Equals("PHANTOM")) return true;
            if (name.Equals("PHANTOM2")) return true;
            if (name.Equals("PHANTOMX2")) return true;
            return false;
        }
        /// <summary>Adds Hidden,Center,Phantom and continous line types to the document.</summary>
        public void InitDefaults(vdDocument document)
        {
            // Attaches the table to the document first so every AddItem below attaches its item
            // too. Each pattern is added only when its name is absent, so existing definitions are
            // kept.
            SetDocument(document, false);  
            vdLineType newlt=null;

            if (FindName("CENTER") == null)
            {
                newlt = new vdLineType();
                newlt = new vdLineType();
                newlt.Name = "CENTER";
                newlt.Comment = "Center ____ _ ____ _ ____ _ ____ _ ____ _ ____";
                // Segments add up to the period: 1.25 + 0.25 + 0.25 + 0.25 = 2.0.
                newlt.Segments.AddItem(new LineTypeSegment(1.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }

            #region DashDot,DashDotDot, Dashes
            if (FindName("DASHDOT") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHDOT";
                newlt.Comment = "Dashdot __ . __ . __ . __ . __ . __ . __ . __";
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            if (FindName("DASHED") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHED";
                newlt.Comment = "Dashed __ __ __ __ __ __ __ __ __ __ __ __ __ _";
                // The base pattern for the 2 and X2 variants: DASHED2 halves it to 0.25/-0.125 and
                // DASHEDX2 doubles it to 1.0/-0.5.
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            #endregion
            #region Hidden
            if (FindName("HIDDEN") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "HIDDEN";
                newlt.Comment = "Hidden __ __ __ __ __ __ __ __ __ __ __ __ __ __";
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("HIDDEN2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "HIDDEN2";
                newlt.Comment = "Hidden2 _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ ";
                newlt.Segments.AddItem(new LineTypeSegment(0.125));
                newlt.Segments.AddItem(new LineTypeSegment(-0.0625));
                this.AddItem(newlt);
            }
            #endregion
            #region Border
            if (FindName("BORDER") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "BORDER";
                newlt.Comment = "Border __ __ . __ __ . __ __ . __ __ . __ __ .";
                // Two dashes and a dot, each followed by a 0.25 gap, for a period of 1.75.
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            if (FindName("BORDER2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "BORDER2";
                newlt.Comment = "Border2 __.__.__.__.__.__.__.__.__.__.__.";
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("BORDERX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "BORDERX2";
                newlt.Comment = "Borderx2  ____  ____  .  ____  ____  .  ___";
                newlt.Segments.AddItem(new LineTypeSegment(1.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(1.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion
            #region Center
            if (FindName("CENTER2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "CENTER2";
                newlt.Comment = "Center2  ___ _ ___ _ ___ _ ___ _ ___ _ ___";
                newlt.Segments.AddItem(new LineTypeSegment(0.75));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                newlt.Segments.AddItem(new LineTypeSegment(0.125));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("CENTERX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "CENTERX2";
                newlt.Comment = "Centerx2  ________  __  ________  __  _____";
                newlt.Segments.AddItem(new LineTypeSegment(2.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion
            #region DashDot,DashDotDot, Dashes
            if (FindName("DASHDOT2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHDOT2";
                newlt.Comment = "Dashdot2  _._._._._._._._._._._._._._._.";
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("DASHDOTX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHDOTX2";
                newlt.Comment = "Dashdotx2 ____  .  ____  .  ____  .  ___";
                newlt.Segments.AddItem(new LineTypeSegment(1.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            if (FindName("DASHED2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHED2";
                newlt.Comment = "Dashed2 _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ _ ";
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("DASHEDX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DASHEDX2";
                newlt.Comment = "Dashedx2 ____  ____  ____  ____  ____  ___";
                newlt.Segments.AddItem(new LineTypeSegment(1.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion

            #region Dashes
            if (FindName("DIVIDE") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DIVIDE";
                newlt.Comment = "Divide ____ . . ____ . . ____ . . ____ . . ____";
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            if (FindName("DIVIDE2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DIVIDE2";
                newlt.Comment = "Divide2 __..__..__..__..__..__..__..__.._";
                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("DIVIDEX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DIVIDEX2";
                newlt.Comment = "Dividex2 ________  .  .  ________  .  .  _";
                newlt.Segments.AddItem(new LineTypeSegment(1.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion
            #region Dot

            if (FindName("DOT") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DOT";
                newlt.Comment = "Dot . . . . . . . . . . . . . . . . . . . . . . . .";
                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                this.AddItem(newlt);
            }
            if (FindName("DOT2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DOT2";
                newlt.Comment = "Dot2 ........................................";
                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                this.AddItem(newlt);
            }
            if (FindName("DOTX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "DOTX2";
                newlt.Comment = "Dotx2 .  .  .  .  .  .  .  .  .  .  .  .  .  .";
                newlt.Segments.AddItem(new LineTypeSegment(0.0));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion
            #region Hidden
            if (FindName("HIDDENX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "HIDDENX2";
                newlt.Comment = "Hiddenx2 ____ ____ ____ ____ ____ ____ ____ ";
                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            #endregion
            #region Phantom
            if (FindName("PHANTOM") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "PHANTOM";
                newlt.Comment = "Phantom ______  __  __  ______  __  __  ______ ";
                // A long dash and two short dashes: 1.25 + 0.25 + 0.25 + 0.25 + 0.25 + 0.25 = 2.5.
                newlt.Segments.AddItem(new LineTypeSegment(1.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));

                newlt.Segments.AddItem(new LineTypeSegment(0.25));
                newlt.Segments.AddItem(new LineTypeSegment(-0.25));
                this.AddItem(newlt);
            }
            if (FindName("PHANTOM2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "PHANTOM2";
                newlt.Comment = "Phantom2 ___ _ _ ___ _ _ ___ _ _ ___ _ _";
                newlt.Segments.AddItem(new LineTypeSegment(0.625));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.125));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));

                newlt.Segments.AddItem(new LineTypeSegment(0.125));
                newlt.Segments.AddItem(new LineTypeSegment(-0.125));
                this.AddItem(newlt);
            }
            if (FindName("PHANTOMX2") == null)
            {
                newlt = new vdLineType();
                newlt.Name = "PHANTOMX2";
                newlt.Comment = "Phantomx2 ____________    ____    ____   _";
                newlt.Segments.AddItem(new LineTypeSegment(2.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));

                newlt.Segments.AddItem(new LineTypeSegment(0.5));
                newlt.Segments.AddItem(new LineTypeSegment(-0.5));
                this.AddItem(newlt);
            }
            #endregion
            // The defaults are ensured before the queued references are resolved, so a queued name
            // that matches a default gets that line type rather than a new one.
            this.EnsureDefaults();
            ResolveProperties();
        }

        #endregion
		#region Serialization
		public override void Serialize(Serializer serializer)
		{
			// The count and the items use the same Deleted filter, so _Count always equals the
			// number of _Item entries written.
			base.Serialize(serializer);
			int count = 0;
			foreach (vdPrimary item in this)
			{
				if(!item.Deleted)
				count++;
			}
			serializer.Serialize(count, "_Count");
			foreach (vdPrimary item in this)
			{
                if (!item.Deleted)
					serializer.Serialize(item, "_Item");
			}
		}
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// Base fields are handled first. Each _Item entry goes through AddItem, so name
			// merging, dictionary entries and ownership apply as for any add, and the remaining
			// fields go to mList.
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "_Item" && value != null)
			{
                AddItem((vdLineType)value);
				return true;
			}
			return mList.DeSerialize(deserializer, fieldname, value);
		}
        #endregion
        #region IvdObjectCollection

        public bool RemoveItem(object item)
        {
            // The as cast turns other types into null, for which RemoveItem returns false.
            return RemoveItem(item as vdLineType);
        }
        public void AddItem(object value)
        {
            // Other types become null and are ignored.
            AddItem(value as vdLineType);
        }
        public bool FindItem(object item)
        {
            // Other types become null, for which FindItem returns false.
            return FindItem(item as vdLineType);
        }
        object IvdObjectCollection.Item(int Index)
        {
            // Explicit interface access returns the same item as the typed indexer.
            return this[Index];
        }
        public int GetObjectRealPosition(object item)
        {
            // Other types become null before mList looks up the position.
            return mList.GetObjectRealPosition(item as vdLineType);
        }
        public void InsertAt(int index, object item)
        {
            // Other types become null before the typed InsertAt runs.
            InsertAt(index, item as vdLineType);
        }

        #endregion
        internal void Disconect()
        {
            // Every item is updated first; the owner is then cleared so Dispose goes past its
            // early return and detaches the items through RemoveAll.
            foreach (vdLineType obj in this)
                obj.Update();
            InternalSetOwner(null);
            Dispose();


        }
    }
}
