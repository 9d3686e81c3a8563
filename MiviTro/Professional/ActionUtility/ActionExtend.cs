/*
 * Previews and runs an interactive pick for extending a curve up to the boundary curves in a
 * selection. While the action runs, the hovered curve is cloned, the nearest point on it is moved
 * from user to world coordinates, and the clone is extended against the selection. The result is
 * drawn highlighted, or a red crossed circle appears next to the cursor when nothing can be
 * extended. The static helpers create the action, add it to the layout and wait for it to finish.
 * They then return the picked figure and point, or a typed string in the string variant.
 */
#region Imports

using System;

using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.DrawElements;

#endregion
namespace MiviTro.Professional.ActionUtility
{
    #region ActionExtend

    /// <summary>
    /// Picking action whose preview extends the hovered curve toward the boundary figures kept in
    /// mSelset.
    /// </summary>
    class ActionExtend : ActionGetSingleEntity
    {
        #region Variables
		/// <summary>
		/// Boundary set for the extension; the constructor replaces this default with the caller's
		/// selection, which may be null.
		/// </summary>
		internal vdSelection mSelset=new vdSelection();
        #endregion

        #region Constructors

		public ActionExtend(vdSelection selset,vdLayout layout, vdDocument.LockLayerMethodEnum locklayerMethod=Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
            : base(layout,locklayerMethod)
        {
			mSelset=selset;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs from the base PureDraw for the hovered figure; anything that is not a vdCurve gets
        /// no preview at all.
        /// </summary>
        protected override void OnDrawVisualize(vdFigure fig, gPoint worldpt)
        {
            if (!(fig is vdCurve)) return;

			// Extend works on a clone, so drawing the preview never changes the document's curve.
			vdEntities entities = Extend(mlayout.Document,mSelset,fig as vdCurve,worldpt);

			// An empty result means the extension failed or there was nothing to extend against.
			if (entities.Count == 0)
			{							
				// The marker sits 12 pixels right of and above the cursor, with an 8-pixel radius,
				// so its size stays the same at any zoom.
				gPoint pt = OsnapOrthoMouseLocation;
                pt.x = pt.x + Render.PixelSize * 12;
                pt.y = pt.y + Render.PixelSize * 12;
                

                // Every PushPenstyle here is matched by the PopPenstyle below, so the pen the rest
                // of the drawing uses is left unchanged.
                Render.PushPenstyle(new vdGdiPenStyle(System.Drawing.Color.Red, (byte)255, false, 100));
                
                grCircle cir = new grCircle();
                cir.Center = pt;
                cir.Radius = Render.PixelSize * 8;
                cir.Draw(Render);                
                
                // Draws a line through the circle's centre at angle Globals.HalfPI / 2, from one
                // side of the circle to the other, to complete the "cannot extend" sign.
                Render.DrawLine(null, cir.Center.Polar(Globals.HalfPI / 2, cir.Radius), cir.Center.Polar(Globals.HalfPI / 2, -cir.Radius));
                
                Render.PopPenstyle();

				return;
			}
            // Draws the extended clone with the selection highlight, and skips any clone the
            // extend marked as deleted.
            this.Render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.Select);
            foreach (vdFigure xf in entities)
            {
                if (!xf.Deleted)
                {
                    xf.Draw(Render);
                }
            }
            this.Render.PopHighLightFilter();          
        }

        /// <summary>
        /// Returns a collection with the extended clone, or an empty collection if there is no
        /// selection, no curve, no nearest point, or the extend fails.
        /// </summary>
        static vdEntities Extend(vdDocument Document,vdSelection selset, vdCurve fig, gPoint figpt)
        {
			vdEntities ret=new vdEntities();

			if (selset == null || selset.Count < 1) return ret;

			if (fig == null) return ret;

			vdCurve lin = fig;

			gPoint pt;

			pt = lin.getUserPointNearest(Document, figpt);

			if (pt == null) return ret;

			pt = Document.User2WorldMatrix.Transform(pt);
			vdCurve cln = lin.Clone(Document) as vdCurve;
            bool done = cln.Extend(selset, pt);

			if(done)
            {
				ret.AddItem(cln);
            }
            return ret;
        }

        #endregion

        #region GetUserEntity

        /// <summary>
        /// Repeats the pick until a figure is found, one pass is made, or the user cancels. With
        /// OneClick true, brk is set before the first pass, so the loop runs exactly once. With
        /// OneClick false, a successful click on empty space starts a new action. A result other
        /// than Success sets both outputs to null and returns that status.
        /// </summary>
        public static StatusCode getUserEntityOneClick(bool OneClick, vdSelection selset, vdLayout Layout, out vdFigure retfig, out gPoint retpt, vdDocument.LockLayerMethodEnum locklayerMethod=Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
        {
            StatusCode StatResult;

            StatResult = StatusCode.Cancel;
            retfig = null;
            retpt = null;
            bool brk = false;
            while ((retfig == null) && (brk == false))
            {
                brk = OneClick;
                ActionExtend getPoint = new ActionExtend(selset, Layout, locklayerMethod);
                Layout.ActionAdd(getPoint);
                StatResult = Layout.Document.ActionWaitToFinish(getPoint, true);
                if (StatResult == StatusCode.Success)
                {
                    // The entity under the cursor is tried first. If there is none, a hit test at
                    // the mouse position uses the scaled pick size.
                    retfig = getPoint.getMouseOverEntity();
                    if (retfig == null)
                    {
                        retfig = Layout.GetEntityFromPoint(getPoint.GdiMousePos, Layout.ActiveActionRender.GlobalProperties.PickSizeScaled, false, locklayerMethod);
                    }
                    retpt = getPoint.Value as MiviTro.Geometry.gPoint;
                }
                else
                {
                    retfig = null;
                    retpt = null;
                    break;
                }
            }
            return StatResult;
        }


        /// <summary>
        /// Same pick loop, but the action also accepts the document's user strings. A typed string
        /// is returned at once with null outputs. A picked point returns "" with the figure and
        /// point set. Cancel, or any other value, returns "" with both outputs null, so callers
        /// tell cases apart by retfig and the returned string.
        /// </summary>
        public static string getUserEntityWithStringValuesOneClick(bool OneClick, vdSelection selset, vdLayout Layout, out vdFigure retfig, out gPoint retpt, vdDocument.LockLayerMethodEnum locklayerMethod = Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
        {
            StatusCode StatResult;

            StatResult = StatusCode.Success;
            string retstring = "";
            retfig = null;
            retpt = null;
            bool brk = false;
            while ((retfig == null) && (brk == false))
            {
                brk = OneClick;
                ActionExtend getPoint = new ActionExtend(selset, Layout, locklayerMethod);
                // The keywords and default come from the document's ActionUtility, so the accepted
                // strings are whatever was set there before this call.
                getPoint.SetAcceptedStringValues(Layout.Document.ActionUtility.mUserStrings, Layout.Document.ActionUtility.mDefaultValue);
                getPoint.ValueTypeProp |= valueType.Point | valueType.MModePoint | valueType.Continuous | valueType.Custom;
                getPoint.ValuePointCS = MiviTro.Actions.ValuePointCoordinateSystem.UCS;

                Layout.ActionAdd(getPoint);
                StatResult = Layout.Document.ActionWaitToFinish(getPoint, true);
                if (StatResult == StatusCode.Success)
                {
                    object o = getPoint.Value;
                    if (o is gPoint)
                    {
						retfig=Layout.getFilterSelect(getPoint,locklayerMethod,VdConstFilterFig.FILTERFIG_GETEPOINTNTITY);

						if (retfig==null)
                        {
                        	retfig=Layout.GetEntityFromPoint(getPoint.GdiMousePos, Layout.ActiveActionRender.GlobalProperties.PickSizeScaled, false, locklayerMethod);
                        }
                        retpt = getPoint.Value as MiviTro.Geometry.gPoint;
                        retstring = "";
                    }
                    else if (o is string)
                    {
                        retstring = (string)getPoint.Value;
                        retfig = null;
						retpt=null;
                        break;
                    }
                    else
                    {
						retfig=null;
                        retpt = null;
                        break;
                    }
                }
                else
                {
					retfig=null;
                    retpt = null;
                    break;
                }
            }
            return retstring;
        }

        #endregion

    }
    #endregion
}
