using System;
using System.Linq;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Actions;
using MiviTro.WinMessages;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.DrawElements;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// An action for trim a curve by others active curves.
    /// </summary>
    internal class ActionTrim : ActionGetSingleEntity
    {
        internal vdSelection mSelset = new vdSelection();

        /// <summary>
        /// Creates an instance of class 
        /// </summary>
        /// <param name="selset">A selection of curves to trim with</param>
        /// <param name="layout">The parent layout.</param>
        public ActionTrim(vdSelection selset, vdLayout layout, vdDocument.LockLayerMethodEnum locklayerMethod = vdDocument.LockLayerMethodEnum.DisableAll)
            : base(layout, locklayerMethod)

        {
            mSelset = selset;
        }

        /// <summary>
        /// Called on the mouse move for visualizing the trimmed entity
        /// </summary>
        /// <param name="fig">The visualized curve</param>
        /// <param name="worldpt">The world location of the mouse</param>
        protected override void OnDrawVisualize(MiviTro.Professional.vdPrimaries.vdFigure fig, MiviTro.Geometry.gPoint worldpt)
        {
            // Non-curve figures get no preview.
            vdCurve input = fig as vdCurve;
            if (input == null) return;
            vdCurve newFigure;
            vdEntities entitiesToTrim = Trim(mlayout.Document, mSelset, fig as vdCurve, worldpt, out newFigure);
            // When nothing would be trimmed, a red circle with a diagonal line is drawn just up
            // and right of the cursor instead.
            if (entitiesToTrim.Count == 0)
            {
                //draw cross at the mouse location
                gPoint center = OsnapOrthoMouseLocation;
                center.x += Render.PixelSize * 12;
                center.y += Render.PixelSize * 12;

                Render.PushPenstyle(new vdGdiPenStyle(Color.Red, 255, false, 100));
                grCircle cir = new grCircle();
                cir.Center = center;
                cir.Radius = Render.PixelSize * 8;
                cir.Draw(this.Render);
                Render.DrawLine(null, cir.Center.Polar(System.Math.PI / 4, cir.Radius), cir.Center.Polar(System.Math.PI / 4, -cir.Radius));
                Render.PopPenstyle();
                return;
            }
            vdGdiPenStyle orignPenStyle = fig.GetRenderPenStyle(Render);
            double paintwidth = orignPenStyle.GetPixelWidth(Render) / Render.DpiY * 25.4 * 100;

            vdGdiPenStyle pen = new vdGdiPenStyle(Color.Green, 255);
            pen.SetLwWidth(paintwidth + 150);
            Render.LockPenStyle = pen;
            foreach (vdFigure fig2 in entitiesToTrim)
                if (fig2.Deleted == false)
                    fig2.Draw(this.Render);
            if (newFigure != null)
            {
                newFigure.Update();
                newFigure.Draw(this.Render);
            }
            Render.LockPenStyle = null;
        }

        //internal helper functions

        /// <summary>
        /// Trims a figure by other selected entities
        /// </summary>
        /// <param name="Document">The parent document</param>
        /// <param name="seleset">The selection of curves used for trim</param>
        /// <param name="fig">The curve to trim</param>
        /// <param name="figpt">The point in the world coordinate system to trim the figure</param>
        /// <param name="NewFig">The additional curve</param>
        /// <returns></returns>
        static vdEntities Trim(vdDocument Document, vdSelection selset, vdCurve fig, gPoint figpt, out vdCurve NewFig)
        {
            // An empty collection is returned for an empty selection, a null figure or no nearest
            // point.
            vdEntities tempEnts = new vdEntities();
            NewFig = null;

            if (selset == null || selset.Count < 1)
                return tempEnts;
            if (fig == null)
                return tempEnts;
            vdCurve curve = fig;
            gPoint ptTrim = curve.getUserPointNearest(Document, figpt);
            if (ptTrim == null)
                return tempEnts;

            ptTrim = Document.User2WorldMatrix.Transform(ptTrim);

            //trims a curve
            vdCurve tempCurve = curve.Clone(Document) as vdCurve;
            // The picked curve is taken out of the cutting edges so it does not trim itself, and
            // added back afterwards so the caller's selection is restored.
            bool wasEdge = selset.RemoveItem(curve);
            // A polyline clone is added as a cutting edge, so it can also be cut by its own
            // segments.
            if (tempCurve is vdPolyline)
                selset.AddItem(tempCurve);
            // The clone is trimmed, so the document figure stays unchanged while previewing.
            bool breakvisual = tempCurve.Trim(selset, ptTrim, out NewFig, Document.EdgeExtendTrim);

            if (tempCurve is vdPolyline)
                selset.RemoveItem(tempCurve);
            if (wasEdge)
                selset.AddItem(curve);
            if (breakvisual)
                tempEnts.AddItem(tempCurve);
            return tempEnts;
        }

        /// <summary>
        /// Gets a user entity in one-click.
        /// </summary>
        /// <param name="OneClick">Identify one click or lock mode.</param>
        /// <param name="selset">A selection of curves to trim with</param>
        /// <param name="Layout">The parent layout</param>
        /// <param name="retfig">The returned curve.</param>
        /// <param name="retpt">The returned world point on the curve.</param>
        /// <returns>The execution status code.</returns>
        public static StatusCode getUserEntityOneClick(bool OneClick, vdSelection selset, vdLayout Layout, out vdFigure retfig, out gPoint retpt, MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum locklayerMethod = MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
        {
            // Repeats the pick until a figure is found; with OneClick set the loop runs once even
            // if nothing is hit. Any status other than success ends at once with null outputs.
            StatusCode scode = StatusCode.Failed;
            retfig = null;
            retpt = null;
            bool bOneClick = false;
            while ((retfig == null) && (!bOneClick))
            {
                bOneClick = OneClick;
                ActionTrim trim = new ActionTrim(selset, Layout, locklayerMethod);
                Layout.ActionAdd(trim);
                scode = Layout.Document.ActionWaitToFinish(trim, true);
                if (scode == StatusCode.Succeeded)
                {
                    retfig = trim.getMouseOverEntity();
                    // Falls back to picking at the mouse position within the scaled pick size when
                    // no entity is under hover.
                    if (retfig == null)
                        retfig = Layout.GetEntityFromPoint(trim.GdiMousePos, Layout.ActiveActionRender.GlobalProperties.PickSizeScaled, false, locklayerMethod);
                    retpt = trim.Value as gPoint;
                }
                else
                {
                    retfig = null;
                    retpt = null;
                    break;
                }
            }

            return scode;
        }
        /// <summary>
        /// Gets a userentity.
        /// </summary>
        /// <param name="OneClick">Identify if we are in one-click.</param>
        /// <param name="selset">A selection of curves to trim with</param>
        /// <param name="Layout">The parent layout</param>
        /// <param name="retfig">A reference to the selected curve.</param>
        /// <param name="retpt">A reference to the world location of the curve location for trim.</param>
        /// <returns></returns>
        public static String getUserEntityWithStringValuesOneClick(bool OneClick, vdSelection selset, vdLayout Layout, out vdFigure retfig, out gPoint retpt, MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum locklayerMethod = MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
        {

            // Like getUserEntityOneClick, but the user may instead type one of the accepted
            // strings; a string ends the loop and is returned with null figure and point.
            StatusCode scode = StatusCode.Succeeded;
            String retstring = "";
            retfig = null;
            retpt = null;
            bool bOneClick = false;

            while ((retfig == null) && (!bOneClick))
            {
                bOneClick = OneClick;
                ActionTrim trim = new ActionTrim(selset, Layout, locklayerMethod);
                trim.SetAcceptedStringValues(Layout.Document.ActionUtility.mUserStrings, Layout.Document.ActionUtility.mDefaultValue);
                trim.ValueTypeProp |= valueType.userData | valueType.String;
                trim.ValuePointCS = ValuePointCoordinateSystem.ECS;

                Layout.ActionAdd(trim);
                scode = Layout.Document.ActionWaitToFinish(trim, true);
                if (scode == StatusCode.Succeeded)
                {
                    object val = trim.Value;
                    if (val is gPoint)
                    {
                        retfig = Layout.getFilterSelect(trim, locklayerMethod, VdConstFilterFig.FILTERFIG_GETEPOINTNTITY);
                        if (retfig == null)
                            retfig = Layout.GetEntityFromPoint(trim.GdiMousePos, Layout.ActiveActionRender.GlobalProperties.PickSizeScaled, false, locklayerMethod);
                        retpt = trim.Value as gPoint;
                        retstring = "";
                    }
                    else if (val is string)
                    {
                        retstring = (string)trim.Value;
                        retfig = null;
                        retpt = null;
                        break;
                    }
                    else
                    {
                        retfig = null;
                        retpt = null;
                        break;
                    }
                }
                else
                {
                    retfig = null;
                    retpt = null;
                    break;
                }
            }

            // An empty string is returned whenever a point or no value was given.
            return retstring;
        }
    }
}
