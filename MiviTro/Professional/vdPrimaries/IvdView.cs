using System;
using MiviTro.Serialize;
using gi = MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using System.ComponentModel;
using MiviTro.Render;
using MiviTro.Actions;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// COM-visible contract for a saved named view that can be restored to a layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("D95EF1F2-B312-4453-B850-A69057134D61")]
    public interface IvdView
    {
        /// <summary>
        /// Gets or sets the Name of this view
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Description of this View
        /// </summary>
        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView perspective mode
        /// </summary>
        MiviTro.Render.vdRender.VdConstPerspectiveMod ViewPerspectiveMod
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView Layout
        /// </summary>
        vdLayout ViewLayout
        {
            // The layout this view belongs to.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView RenderMode
        /// </summary>
        MiviTro.Render.vdRender.Mode ViewRenderMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView LensAngle
        /// </summary>
        double ViewLensAngle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView Focal Length
        /// </summary>
        double ViewFocalLength
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView center point
        /// </summary>
        gPoint ViewCenter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView Size
        /// </summary>
        double ViewSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView NamedUCS
        /// </summary>
        vdNamedUCS ViewNamedUCS
        {
            // A coordinate system stored with the view and restored with it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView World2ViewMatrix
        /// </summary>
        Matrix ViewWorldToViewMatrix
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the current vdView from a vdLyout
        /// </summary>
        /// <param name="lay">vdLayout source</param>
        void SetFromLayout(vdLayout lay);

        /// <summary>
        /// Gets or sets if this View is visible in the ViewManager dialog or to be shown in forms in general.
        /// </summary>
        bool VisibleOnForms
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vdView AspectRatio in the form of integer numbers. x is the first element and 
        /// y is the second. Both dimensions of the ratio are measured in units.
        /// </summary>
        double AspectRatioX
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the layers state
        /// (On, Off, Frozen, Not Frozen) of Current Space are to be applied to this view or not.
        /// </summary>
        bool IgnoreFrozenLayers
        {
            // When true, this view's stored frozen-layer states are not applied when it is
            // restored.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of Frozen Layers for this View
        /// </summary>
        StringArray FrozenLayerList
        {
            // Layers named here are frozen when this view is applied.
            get;
            set;
        }
    }
}
