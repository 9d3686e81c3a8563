using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// A selection hit is the picked figure plus the chain of owners it was reached through.
    /// </summary>
    [ComVisible(true),
    Guid("A69E6ECE-1229-4726-9603-BA331E54D7D9")]
    public interface ISelectedObject 
    {
        /// <summary>
        /// Gets the object itself which is the ivdFigure of this object.
        /// </summary>
        TransformedFigure SelectedEntity { get;}

        /// <summary>
        /// Gets the owner chain for this object.
        /// </summary>
        TransformedFigureArray Owners { get;}


        /// <summary>
        /// Returns a string represention of this class
        /// </summary>
        String ToString();

    }

    /// <summary>
    /// This pairs a figure with the matrix that carries it into world space.
    /// </summary>
    [Guid("57362EE3-C34D-4d3d-B837-11B546D71DD8"), ComVisible(true)]
    public interface ITransformedFigure 
    {
        /// <summary>
        /// Gets the ivdFigure object
        /// </summary>
        vdFigure Entity { get;}


        /// <summary>
        /// Gets the transformation matrix
        /// </summary>
        Matrix ObjectToWorldMatrix { get;}

    }

    /// <summary>
    /// The chain is enumerable as well as indexed, so hosts can walk it with foreach or by Count
    /// and index.
    /// </summary>
    [Guid("BEBB27E1-62AC-4111-96D5-3B3B4E7CA9EA"), ComVisible(true)]
    public interface ITransformedFigureArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Gets the number of transformed objects.
        /// </summary>
        int Count{get;}

        /// <summary>
        /// Gets the i th entity in the chain. The 0th indicates the object itself.
        /// </summary>
        TransformedFigure this[int index]{get;}

    }

    /// <summary>
    /// The indexer returns the concrete SelectedObject class, not ISelectedObject.
    /// </summary>
    [Guid("09CBDB61-8FC7-4571-A541-65F68987CAF6"), ComVisible(true)]
    public interface ISelectedObjectArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Gets the number of selectedobject classes
        /// </summary>
        int Count{get;}

        /// <summary>
        /// Gets the i th SelectedObject .
        /// </summary>
        SelectedObject this[int index]{get;}
    }
}
