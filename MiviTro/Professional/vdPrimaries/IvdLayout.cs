/*
 * Declares the COM-visible contract for a drawing layout. It inherits IvdPrimary and adds view
 * state: center, size, direction, lens angle, focal length, and the world, view, user and pixel
 * matrices. It also adds grid, snap, ortho and polar-tracking settings, background and edge
 * colors, zoom commands, and lookups from a point for figures, grip indexes, object snaps and
 * selections. It holds no state or code itself, so each implementer supplies both storage and
 * behavior.
 */
using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Render;
using Win32Types;
using System.Windows.Forms;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// The fixed Guid is the interface identifier COM clients bind to. COM-visible interfaces
    /// default to a dual layout, so adding, removing or reordering members moves the vtable slots
    /// that early-bound clients built against this Guid depend on.
    /// </summary>
    [ComVisible(true)]
    [Guid("7EA8C93A-2179-4AEE-A8CE-28BE098A500C")]
    public interface IvdLayout : IvdPrimary
    {
        ActionUtility.Utility ActionUtility
        {
              get;
        }

        vdViewport ActiveViewPort
        {
            get;
            set;
        }

        System.Drawing.Color BkColorEx
        {
            get;
            set;
        }

        int CurveResolution
        {
            get;
            set;
        }

        vdEntities Entities
        {
            get;
        }

        double FocalLength
        {
            get;
            set;
        }

        bool FreezeActions
        {
            get;
        }

        /// <summary>
        /// Takes a System.Drawing.Point rather than a gPoint and returns only the figure, unlike
        /// GetInnerEntityFromPoint below, which also hands back a transform matrix and an outermost
        /// figure.
        /// </summary>
        vdFigure GetEntityFromPoint(System.Drawing.Point Pt, int SelectingSize, bool BreakOnMessage);

        Int32Array getGripIndexes(vdFigure fig, Box _box);

        /// <summary>
        /// Both out parameters come before the pick arguments, and by the language rule for out
        /// every implementation must assign them before a normal return, even when it yields no
        /// figure, so callers can always read EcsToWorld and outermost afterwards.
        /// </summary>
        vdFigure GetInnerEntityFromPoint(out MiviTro.Geometry.Matrix EcsToWorld, out vdFigure outermost, System.Drawing.Point Pt, int SelectingSize, bool BreakOnMessage);

        OsnapPoints GetOsnapPoints(Point Pt, int SelectingSize, gPoint pickpoi, gPoint LastPoi, OsnapMode mode,
            OsnapPoint ApparentEntitity, bool BreakOnMessage);

        /// <summary>
        /// AllObjectsAreSearched is an out flag, so every implementation must assign it on each
        /// normal return, whatever figure it yields.
        /// </summary>
        vdFigure GetToolTipFigure(Point Pt, int SelectingSize, bool BreakOnMessage, out bool AllObjectsAreSearched);

        bool GridMode
        {
            get;
            set;
        }

        double GridSpaceX
        {
            get;
            set;
        }

        double GridSpaceY
        {
            get;
            set;
        }

        void Invalidate();
        vdEntities LayoutOrViewPortEntities();

        double LensAngle
        {
            get;
            set;
        }

        Box Limits
        {
            get;
            set;
        }

        void MatchPropertiesWithoutEntities(vdPrimary _from, vdDocument thisdocument);

        string Name
        {
            get;
            set;
        }

        bool OrthoMode
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.OrthoModeAxisEnum OrthoModeAxis
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.VdConstPerspectiveMod PerspectiveMod
        {
            get;
            set;
        }

        Matrix Pixel2ViewMatrix
        {
            get;
        }

        double PixelSize
        {
            get;
        }

        vdPrint Printer
        {
            get;
        }

        MiviTro.Render.vdRender.Mode RenderMode
        {
            get;
            set;
        }

        vdSectionClips Sections
        {
            get;
        }

        bool ShowHidenEdges
        {
            get;
            set;
        }

        double SnapAngle
        {
            get;
            set;
        }

        gPoint SnapBase
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.VdConstSnapIso SnapIso
        {
            get;
            set;
        }

        bool SnapMode
        {
            get;
            set;
        }

        double SnapSpaceX
        {
            get;
            set;
        }

        double SnapSpaceY
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.VdConstSnapStyle SnapStyle
        {
            get;
            set;
        }

        VdConstSpaceMode SpaceMode
        {
            get;
            set;
        }

        double TwistAngle
        {
            get;
        }

        /// <summary>
        /// User2WorldMatrix, View2WorldMatrix, Pixel2ViewMatrix, PixelSize, TwistAngle and ViewDir
        /// are get-only here, whereas World2UserMatrix and World2ViewMatrix have setters. Through
        /// this interface, matrices can be assigned only on the World2 side.
        /// </summary>
        Matrix User2WorldMatrix
        {
            get;
        }

        Matrix View2WorldMatrix
        {
            get;
        }

        gPoint ViewCenter
        {
            get;
            set;
        }

        MiviTro.Geometry.Vector ViewDir
        {
            get;
        }

        double ViewSize
        {
            get;
            set;
        }

        Matrix World2UserMatrix
        {
            get;
            set;
        }

        Matrix World2ViewMatrix
        {
            get;
            set;
        }

        void ZoomAll();

        void ZoomExtents();

        /// <summary>
        /// ZoomPrevious is the only zoom member here that returns a value, a bool, while ZoomAll,
        /// ZoomExtents, ZoomScale and ZoomWindow all return void.
        /// </summary>
        bool ZoomPrevious();

        /// <summary>
        /// ZoomScale(0.5) halves ViewSize, showing the drawing twice as large.
        /// </summary>
        void ZoomScale(double scalefactor);

        /// <summary>
        /// The two corners are gPoint values, not the System.Drawing.Point used by the picking
        /// methods above.
        /// </summary>
        void ZoomWindow(gPoint w1, gPoint w2);

        int DisplayWidth
        {
            get;
        }

        int DisplayHeight
        {
            get;
        }

        bool ShowUCSAxis
        {
            get;
            set;
        }


        MiviTro.Render.vdRender Render
        {
            get;
        }

        bool PolarTrackLock
        {
            get;
            set;
        }

        bool PolarTrackInfinityLineDraw
        {
            get;
            set;
        }

        bool PolarTrack
        {
            get;
            set;
        }

        double PolarTrackAngle
        {
            get;
            set;
        }
        System.Drawing.Color BkGradientColor
        {
            get;
            set;
        }

        double BkGradientAngle
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.GridDrawingStyle GridStyle
        {
            get;
            set;
        }

        bool VisibleOnForms
        {
            get;
            set;
        }

        void SetFromView(vdView view);

        MiviTro.Render.vdRender.ViewportLTScaleFlag ViewportLTScale
        {
            get;
            set;         
        }

        System.Drawing.Color EdgeColor
        {
            get;
            set;
        }

        /// <summary>
        /// The two overloads select either by a Box or by a gPoints polygon. Only the polygon form
        /// takes isCrossing, so how the box form treats crossing objects is left to each
        /// implementation.
        /// </summary>
        SelectedObjectArray GetTransformedSelectedObjects(Box SelectionViewBox);

        SelectedObjectArray GetTransformedSelectedObjects(gPoints SelectionViewPolygon, bool isCrossing);

        double MouseElevation
        {
            get;
            set;
        }

        bool DisableShowPrinterPaper
        {
            get;
            set;
        }

        MiviTro.Render.vdRender.SnapModeFlags SnapModeAffect
        {
            get;
            set;
        }
    }
}
