/*
 * Defines exceptions whose messages are assembled from GlobalizedDictionary lookups plus a short
 * type name. Each class carries its own copy of FixName, which cuts a full type name down to its
 * last segment and strips leading 'v' and 'd' characters. DublicateItemInCollection also provides
 * Execute. Execute resolves a document and reads its IgnoreDublicateItems open flag to choose
 * between throwing and reporting through the document's RaiseGenericError.
 */
using System;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Geometry;
using MiviTro.Professional;

namespace MiviTro.Professional.Exceptions
{
    /// <summary>
    /// Thrown when a vdObject cannot be renamed.
    /// </summary>
    public sealed class CannotRenameException : Exception
    {
        /// <summary>
        /// Keeps the text after the last dot and trims any leading run of 'v' and 'd'. For example,
        /// MiviTro.Professional.vdFigures.vdInsert gives Insert, and vdvdLine gives Line. A name
        /// with no dot gives LastIndexOf -1, so the whole string is kept.
        /// </summary>
        internal static string FixName(string name)
        {
            string objName = "";
            int pos = name.LastIndexOf(".");
            objName = name.Substring(pos + 1);
            objName = objName.TrimStart(new char[] { 'v', 'd' });
            return objName;
        }
        
        /// <summary>
        /// Constructor with initialize custom message
        /// </summary>
        /// <param name="name"></param>
        public CannotRenameException(string name)    
            : base(GlobalizedDictionary.Dictionary["The name "] + name + " " + GlobalizedDictionary.Dictionary["exists in the objects table.\nSelect a deferent one."])
        {
        }

        /// <summary>
        /// The message names the short type of obj and the rejected name; obj must not be null
        /// because its type is read.
        /// </summary>
        public CannotRenameException(object obj, string name)
            :base(GlobalizedDictionary.Dictionary["Object of type "]+ FixName(obj.GetType().FullName) + " "+GlobalizedDictionary.Dictionary["with name"]+" "+name+" "+GlobalizedDictionary.Dictionary["cannot be renamed."])
        {
        }
    }

    /// <summary>
    /// Thrown when you try to delete a vdObject which cannot be deleted.
    /// </summary>
    public sealed class CannotDeleteException : Exception
    {
        internal static string FixName(string name)
        {
            string objName = "";
            int pos = name.LastIndexOf(".");
            objName = name.Substring(pos + 1);
            objName = objName.TrimStart(new char[] { 'v', 'd' });
            return objName;
        }

        /// <summary>
        /// The message names only the short type of the object that refused deletion.
        /// </summary>
        public CannotDeleteException(object obj)
            : base(GlobalizedDictionary.Dictionary["Object "] + FixName(obj.GetType().FullName) + " " + GlobalizedDictionary.Dictionary["cannot be deleted."])
        {
        }
    }

    /// <summary>
    /// Thrown when you try to copy or move a vdObject in a vdCollection.
    /// </summary>
    public sealed class ChangeOwnerException : Exception
    {
        internal static string FixName(string name)
        {
            string objName = "";
            int pos = name.LastIndexOf(".");
            objName = name.Substring(pos + 1);
            objName = objName.TrimStart(new char[] { 'v', 'd' });
            return objName;
        }
        public ChangeOwnerException(vdBaseObject obj)
            : base(GlobalizedDictionary.Dictionary["Object "] + FixName(obj.GetType().FullName) + " " + GlobalizedDictionary.Dictionary["cannot change owner."])
        {
        }
    }

    /// <summary>
    /// Thrown when a dublicate item is found in a table or collection.
    /// </summary>
    public sealed class DublicateItemInCollection : Exception
    {
        internal static string FixName(string name)
        {
            string objName = "";
            int pos = name.LastIndexOf(".");
            objName = name.Substring(pos + 1);
            objName = objName.TrimStart(new char[] { 'v', 'd' });
            return objName;
        }
        /// <summary>
        /// The message includes the object's handle, so duplicates of the same type can be told
        /// apart.
        /// </summary>
        public DublicateItemInCollection(vdObject obj)
            : base(GlobalizedDictionary.Dictionary["Object "] + FixName(obj.GetType().FullName) + " " + GlobalizedDictionary.Dictionary["with handle"] + " " + obj.Handle.ToString() + " " + GlobalizedDictionary.Dictionary["has already been added in collection."])
        {
        }

        /// <summary>
        /// Used for duplicates that are not vdObject instances, which have no handle to report.
        /// </summary>
        public DublicateItemInCollection(Type TypeOfObject)
            : base("Object " + FixName(TypeOfObject.FullName)+ " " + GlobalizedDictionary.Dictionary["has already been added in collection."])
        {
        }

        /// <summary>
        /// The document is taken from the argument, else from a vdBaseObject's own Document, else
        /// from glob_ActiveDeserializedDocument. Without a document, or when IgnoreDublicateItems
        /// is not set, the call throws. Otherwise the same message goes to RaiseGenericError and
        /// the method returns normally, so the caller carries on past the duplicate.
        /// </summary>
        internal static void Execute(object obj, vdDocument document)
        {
            if (document == null && obj is vdBaseObject)
                document = ((vdBaseObject)obj).Document;

            if (document == null)
                document = MiviTro.Professional.vdObjects.vdDocument.glob_ActiveDeserializedDocument;

            if (document == null || (document.Openflags & vdDocument.OpenFlagsEnum.IgnoreDublicateItems) == 0)
            {
                if (obj is vdObject)
                    throw new DublicateItemInCollection((vdObject)obj);
                else
                    throw new DublicateItemInCollection(obj.GetType());
            }

            if (obj is vdObject)
                document.RaiseGenericError("DublicateItemInCollection", GlobalizedDictionary.Dictionary["Object "] + FixName(obj.GetType().FullName) + " " + GlobalizedDictionary.Dictionary["with handle"] + " " + ((vdObject)obj).Handle.ToString() + " " + GlobalizedDictionary.Dictionary["has already been added in collection."]);
            else
                document.RaiseGenericError("DublicateItemInCollection", "Object " + FixName(obj.GetType().FullName) + " " + GlobalizedDictionary.Dictionary["has already been added in collection."]);
        }
    }
}
