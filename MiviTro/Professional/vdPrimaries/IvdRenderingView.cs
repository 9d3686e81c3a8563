/*
 * Declares a COM-visible rendering-view contract that inherits IgrPrinterProperties. It covers
 * view size and center, world-to-view and world-to-user matrices, zoom commands and zoom history,
 * grid and snap settings, selection-preview and action flags, and the applied section clips.
 */
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Many members here share name and signature with IvdLayout, but neither interface inherits
    /// the other. A class implementing both satisfies each matching pair with one public member, so
    /// changing a signature on only one side splits that pair.
    /// </summary>
    [ComVisible(true)]
    [Guid("C33582E3-B7C1-48c0-ABBF-FC44922FFEC6")]
    public interface IvdRenderingView : IgrPrinterProperties
    {
        vdRender Render { get; }

        Matrix World2UserMatrix { get; set; }

        GridMeasured GridMeasure {
            get; 
        }

        void Refresh();

        vdRenderGlobalProperties.SelectionPreviewFlags SelectionPreview {
            get;
            set;
        }

        double ViewSize
        {
            get;
            set;
        }

        gPoint ViewCenter
        {
            get;
            set;
        }

        Matrix World2ViewMatrix
        {
            get;
            set;
        }

        /// <summary>
        /// Two overloads: the second also takes a commandid string, and the first takes no
        /// arguments.
        /// </summary>
        void AddCurentZoomToHistory();

        void AddCurentZoomToHistory(string commandid);

        vdSectionClips AppliedSections();

        void ZoomAll();

        void ZoomExtents();

        void ZoomScale(double scalefactor);

        void ZoomWindow(gPoint w1, gPoint w2);

        void SetFromView(vdView view);

        bool GridMode { get; set; }

        double GridSpaceX { get; set; }

        double GridSpaceY { get; set; }

        vdRender.GridDrawingStyle GridStyle { get; set; }

        double SnapSpaceX { get; set; }

        double SnapSpaceY { get; set; }

        double SnapAngle { get; set; }

        vdRender.VdConstSnapStyle SnapStyle { get; set; }

        gPoint SnapBase { get; set; }

        vdRender.VdConstSnapIso SnapIso { get; set; }

        vdRenderGlobalProperties.ActionFlags ActionProperties
        {
            get;set;
        }
    }
}
