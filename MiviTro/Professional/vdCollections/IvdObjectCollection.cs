using System;
using System.Collections;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Interface for virtual collection of vdObjects.
    /// </summary>
    /// <remarks>
    /// Defines a standard interface for collections of vdObjects, supporting
    /// index-based access to collection items.
    /// </remarks>
    public interface IvdObjectCollection : System.Collections.IEnumerable, MiviTro.Generics.IItemTypeCollection, IvdObjectCollectionAddItem
    {
        /// <summary>
        /// Removes an item from the vdObjectCollection by object.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        /// <returns>Returns true if the item was successfully removed.</returns>
        /// <remarks>
        /// The item to remove is searched based on its underlying vdObject.
        /// </remarks>
        /// <example>
        /// This <see langword="C#"/> example removes an entity from the model space using RemoveItem method.
        /// <code lang="cs" title="Example of RemoveItem on collections (C#)">
        ///    
        ///    public void RemoveItem(Command cmd)
        ///    {
        ///      vdFigure current = cmd.BaseControl.ActiveDocument.ActiveLayOut ;
        ///      double x1,y1;
        ///      //Asks the user to define a point in the drawing
        ///      if(!cmd.BaseControl.Prompt.get2DPoint(cmd.WorkingCursor  + "Pick the entity to be removed","Point", out x1,out y1))return;
        ///      vdSelection selSet = current.TransientEntities.InitNewSelSet();
        ///      selSet.GetByPick(x1,y1,cmd.BaseControl.ActiveView.TrueGlobalConvertLenght(5)); //Initialize selection set
        ///      if (selSet.Count == 0) return;
        ///      foreach (vdFigures.vdFigure item in selSet)
        ///      {
        ///        current.Entities.RemoveItem(item); //The entities will be removed from the model space.
        ///      }
        ///      cmd.BaseControl.ActiveDocument.ActiveLayOut.RefreshDrawing();
        ///      current.TransientEntities.RemoveAll(); //Delete the xor drawn entities.
        ///   
        ///    }
        /// </code>
        /// This <see langword="VisualBasic"/> example removes an entity from the model space using RemoveItem method.
        /// <code lang="VB.NET" title="Example of RemoveItem on collections (VisualBasic)">
        ///    
        ///    Public Sub RemoveItem(ByVal cmd As Command)
        ///      Dim current As vdFigures.vdFigure = cmd.BaseControl.ActiveDocument.ActiveLayOut
        ///      Dim x1 As Double
        ///      Dim y1 As Double
        ///      ' Asks the user to define a point in the drawing
        ///      If Not cmd.BaseControl.Prompt.get2DPoint((cmd.WorkingCursor & "Pick the entity to be removed"), "Point", x1, y1) Then
        ///        Return
        ///      End If
        ///      Dim selSet As vdSelection = current.TransientEntities.InitNewSelSet
        ///      selSet.GetByPick(x1, y1, cmd.BaseControl.ActiveView.TrueGlobalConvertLenght(5))
        ///      'Initialize selection set
        ///      If (selSet.Count = 0) Then
        ///        Return
        ///      End If
        ///      Dim item As vdFigure
        ///      For Each item In selSet
        ///        current.Entities.RemoveItem(item)
        ///        'The entities will be removed from the modelspace. item is a vdFigure object
        ///      Next
        ///      cmd.BaseControl.ActiveDocument.ActiveLayOut.RefreshDrawing
        ///      current.TransientEntities.RemoveAll
        ///      'Delete the xor drawn entities.
        ///    
        ///    End Sub
        /// </code>
        /// </example>
        bool RemoveItem(object item);


        /// <summary>
        /// Returns true if a specified object is in the collection.
        /// </summary>
        /// <param name="item">The vdObject to search for.</param>
        /// <returns>True if found.</returns>
        /// <remarks>
        /// The item to search for, is searched based on its underlying vdObject
        /// meaning that we compare the memory objects.
        /// </remarks>
        bool FindItem(object item);

        /// <summary>
        /// Removes all items from the vdObjectCollection.
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// Gets the number of items in the vdObjectCollection.
        /// </summary>
        int Count { get; }


        /// <summary>
        /// Given the item's 0 based index, returns a reference to it.
        /// </summary>
        /// <param name="Index">Item index.</param>
        /// <returns>Reference to the requested item.</returns>
        object Item(int Index);

        /// <summary>
        /// Returns the index of an vdObject
        /// </summary>
        int GetObjectRealPosition(object item);

        /// <summary>
        /// Places an item at a zero based index, the same indexing used by Item, so items at and
        /// after that index are expected to shift up by one.
        /// </summary>
        void InsertAt(int index, object item);

        /// <summary>
        /// Removes the item at a zero based index, the same indexing used by Item and InsertAt, so
        /// later items are expected to shift down by one.
        /// </summary>
        void RemoveAt(int index);

        /// <summary>
        /// Builds a lookup index over the current items, presumably for GetObjectRealPosition and
        /// FindItem, so it reflects only the contents at the time it is built.
        /// </summary>
        void MakeIndexDictionary();

        /// <summary>
        /// Drops the lookup index built by MakeIndexDictionary, which leaves later lookups without
        /// the prebuilt index.
        /// </summary>
        void ClearIndexDictionary();
    }
}
