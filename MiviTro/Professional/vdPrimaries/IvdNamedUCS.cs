using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// COM-visible contract for a named user coordinate system stored as a matrix.
    /// </summary>
    [ComVisible(true)]
    [Guid("5A9E90E9-2F44-4fa5-BEC2-ADD51A2BEFC1")]
    public interface IvdNamedUCS
    {
        /// <summary>
        /// Gets or sets the Name of this NamedUCS
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Description of this NamedUCS
        /// </summary>
        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the MiviTro.Geometry.Matrix of this NamedUCS
        /// </summary>
        Matrix UCSMatrix
        {
            get;
            set;
        }

        /// <summary>
        /// Builds UCSMatrix from an origin and the X and Y axis directions.
        /// </summary>
        void SetNamedUCS(gPoint origin, MiviTro.Geometry.Vector xdir, MiviTro.Geometry.Vector ydir);

        /// <summary>
        /// Here xdir and ydir are points, so the axes are taken toward those points from origin.
        /// </summary>
        void SetNamedUCS(gPoint origin, gPoint xdir, gPoint ydir);

        /// <summary>
        /// Takes the coordinate system from the given layout's current state.
        /// </summary>
        void SetNamedUCS(vdLayout layout);
    }
}
