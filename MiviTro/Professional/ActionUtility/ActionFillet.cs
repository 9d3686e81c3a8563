/*
 * Defines the shared base for single-entity picking actions, and the fillet action built on it.
 * While the cursor moves, the base finds the entity under the mouse and passes it, with the
 * snapped cursor point, to OnDrawVisualize. The fillet action tries to fillet a first curve and
 * point given at construction with the hovered curve. It then draws the result highlighted, or a
 * red crossed circle when no fillet is possible. The static Fillet works on clones or new
 * polylines, sets the global equality tolerances to 0.0001 while it runs and restores them before
 * returning. getUserEntityOneClick runs the same pick loop as the extend action.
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
    #region ActionGetSingleEntity
    /// <summary>
    /// Subclasses supply only OnDrawVisualize; the base handles point input in UCS and finds the
    /// hovered entity.
    /// </summary>
    abstract class ActionGetSingleEntity : ActionGetPoint
    {
	    #region Variables
        protected vdLayout mlayout;
		protected vdDocument.LockLayerMethodEnum mlocklayerMethod;
		#endregion

        #region Constructors

	    public ActionGetSingleEntity(vdLayout layout,vdDocument.LockLayerMethodEnum locklayerMethod=vdDocument.LockLayerMethodEnum.DisableAll)
	    {
            // Adds to the value types already set by ActionGetPoint instead of replacing them, so
            // its own point, continuous and custom input stay on.
            ValueTypeProp |= valueType.Point | valueType.MModePoint | valueType.Continuous | valueType.Custom;
			ValuePointCS=MiviTro.Actions.ValuePointCoordinateSystem.UCS;
			mlayout=layout;
			mlocklayerMethod=locklayerMethod;
	    }

        #endregion

	    #region Methods

		public vdFigure getMouseOverEntity()
		{
			if(this.SelectedEntities==null||this.SelectedEntities.Count==0)
	        {
		        return null;
	        }
			
			// The lock-layer mode is the bitwise AND of the document's mode and the mode given to
			// this action, so a flag counts only if both set it.
			vdDocument.LockLayerMethodEnum locklayerMethod =(mlayout.Document.LockLayerMethod & mlocklayerMethod);
            // Filters the entity tree under the mouse down to one pickable figure; returns null
            // when nothing is selected under the cursor.
            vdFigure retfig = mlayout.FilterSelectedObject(this.MouseArgs.InnerEntityTree, locklayerMethod, VdConstFilterFig.FILTERFIG_GETEPOINTNTITY);
			return retfig;
		}
		/// <summary>
		/// The base drawing runs first, so the preview is drawn on top of it; no preview is drawn
		/// when nothing is hovered.
		/// </summary>
		protected override void PureDraw()
		{
			base.PureDraw();
			vdFigure dfig = getMouseOverEntity();
			if(dfig!=null)
            {
				OnDrawVisualize(dfig,OsnapOrthoMouseLocation);
            }
		}

		protected abstract void OnDrawVisualize(vdFigure fig, gPoint worldpt);

        #endregion
    }
    #endregion

    #region ActionFillet

    /// <summary>
    /// Picks the second curve of a fillet and previews the fillet with the first curve and point
    /// given at construction.
    /// </summary>
    class ActionFillet : ActionGetSingleEntity
    {
        #region Variables

        vdCurve mFilletFirstObject;
        gPoint mFilletFirstPoint;
        double mradius;
        #endregion

        #region Constructors

        public ActionFillet(double radius, gPoint FilletFirstPoint, vdCurve FilletFirstObject, vdLayout layout,vdDocument.LockLayerMethodEnum locklayerMethod=Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
            : base(layout,locklayerMethod)
        {
            this.mFilletFirstObject = FilletFirstObject;
            this.mFilletFirstPoint = FilletFirstPoint;
            this.mradius = radius;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A hovered figure that does not implement IvdFillet leaves the collection empty, so the
        /// red "cannot fillet" marker is drawn instead.
        /// </summary>
        protected override void OnDrawVisualize(vdFigure fig, gPoint worldpt)
        {
			IvdFillet ifig = fig as IvdFillet;
			vdEntities entities = new vdEntities();

			if (ifig != null)
            {
				// mFilletFirstPoint and worldpt tell Fillet which side of each curve to keep.
				entities = Fillet(mlayout.Document, mFilletFirstObject, mFilletFirstPoint, fig as vdCurve, worldpt, mradius);                                
            }

			if (entities.Count == 0)
			{							
                gPoint pt = OsnapOrthoMouseLocation;
                pt.x = pt.x + Render.PixelSize * 12;
                pt.y = pt.y + Render.PixelSize * 12;

                
                Render.PushPenstyle(new vdGdiPenStyle(System.Drawing.Color.Red, (byte)255, false, 100));
                
                grCircle cir = new grCircle();
                cir.Center = pt;
                cir.Radius = Render.PixelSize * 8;
                cir.Draw(Render);                
                
                Render.DrawLine(null, cir.Center.Polar(Globals.HalfPI / 2, cir.Radius), cir.Center.Polar(Globals.HalfPI / 2, -cir.Radius));
                
                Render.PopPenstyle();              

				return;
			}
            this.Render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.Select);
            foreach(vdFigure xf in entities)
            {
                if(!xf.Deleted)
                {
                    xf.Draw(Render);
                }
        	}  
            this.Render.PopHighLightFilter();          
        }

        /// <summary>
        /// Returns the entities that would result from filleting curve1 at ptOn1 with curve2 at
        /// ptOn2, or an empty collection when the case is not handled or the fillet fails. There
        /// are three cases: both points on the same polyline, a polyline mixed with another curve,
        /// and two separate curves.
        /// </summary>
        internal static vdEntities Fillet(vdDocument Document, vdCurve curve1, gPoint ptOn1, vdCurve curve2, gPoint ptOn2, double radius)
        {
            vdArc arcStroke = null;

			vdEntities retEntities = new vdEntities();

            double ppeq = Globals.DefaultPointEquality;
            double linear = Globals.DefaultLinearEquality;

            Globals.DefaultPointEquality = 0.0001;
            Globals.DefaultLinearEquality = 0.0001;

			// Same polyline picked twice: the fillet applies to the vertex between the two picked
			// segments, so the segments must be adjacent.
			if (curve1 == curve2 && curve1 is vdPolyline)
			{
				vdPolyline cc = curve1.Clone(Document) as vdPolyline;
                int index1=cc.SegmentIndexFromPoint(ptOn1,0.0001);
				if(index1>=0)
                {
                    int index2 = cc.SegmentIndexFromPoint(ptOn2,0.0001);
					if(index2>=0)
                    {
						int index=-1;
 						// A polyline counts as closed by its flag or by its vertex list, so the
 						// wrap-around pair below also works when the first and last vertices
 						// coincide.
 						bool isclosed=cc.Flag==VdConstPlineFlag.PlFlagCLOSE || cc.VertexList.IsClosed();
                        int num = cc.GetNumOfSubEntities(true);
						if(isclosed)
                        {
							// Example: a closed polyline with num = 5 and picks on segments 4 and
							// 0 gives index 0, the vertex where the last segment joins the first.
							if(index1==num-1 && index2==0 || index1==0 && index2==num-1)
                            {
								index=0;
                            }
                        }
						// Example: picks on segments 2 and 3 give index 3, the vertex shared by
						// those two segments. Picks two or more segments apart leave index at -1,
						// and nothing is returned.
						if(index<0 && Math.Abs(index2-index1)==1)
                        {
							index=Math.Max(index1,index2);
                        }
						if(index>=0)
                        {
							if(cc.FilletRadiusAtIndex(radius, index))
                            {
								retEntities.AddItem(cc);
                            }
                        }
                    }
                }
			}
			else if (curve1 is vdPolyline ||  curve2 is vdPolyline)
            {
				vdPolyline polyline = null;
                if (curve1 is vdLine)
                {
                    polyline = (curve1 as vdLine).AsPolyline();
					polyline.MatchProperties(curve1, Document);
                }
                else if (curve1 is vdArc)
                {
                    polyline = (curve1 as vdArc).AsPolyline();
					polyline.MatchProperties(curve1, Document);
                }
                else if (curve1 is vdPolyline)
                {
                    polyline = new vdPolyline();
					polyline.MatchProperties(curve1, Document);
                }

                // Only the polyline goes into the result; curve2 is passed by reference, and any
                // arcStroke from this call is not added.
                if (polyline!=null && polyline.Fillet(radius, ref curve2, ptOn1, ptOn2, out arcStroke))
                {
					retEntities.AddItem(polyline);
                }
            }
			else
            {
				// Both curves are cloned so the fillet can trim them without touching the
				// document's figures.
				vdCurve ent1 = curve1.Clone(Document) as vdCurve;
				vdCurve ent2 = curve2.Clone(Document) as vdCurve;

				if (ent1 is IvdFillet && ent2 is IvdFillet)
                {
					// A fillet can delete a trimmed entity, so each clone is added only if it is
					// not deleted, then the arc if one was made.
					if (ent1 as IvdFillet != null && (ent1 as IvdFillet).Fillet(radius, ref ent2, ptOn1, ptOn2, out arcStroke))
                    {
						if (ent1!=null && (ent1.Deleted == false)) 
                        {
							retEntities.AddItem(ent1);
                        }     
                        if (ent2 != null && (ent2.Deleted == false)) 
                        {
                            retEntities.AddItem(ent2);
                        }
                        if (arcStroke != null)
                        {
                            retEntities.AddItem(arcStroke);
                        }
                    }
                }
            }
			
			Globals.DefaultPointEquality =ppeq;
            Globals.DefaultLinearEquality = linear;
			return retEntities;
        }

        #endregion

        #region GetUserEntity

        /// <summary>
        /// Same loop as in ActionExtend: it runs once when OneClick is true, repeats on clicks that
        /// hit no figure when OneClick is false, and on a result other than Success returns that
        /// status with null outputs.
        /// </summary>
        public static StatusCode getUserEntityOneClick(bool OneClick, double radius, gPoint FilletFirstPoint, vdCurve FilletFirstObject, vdLayout Layout, out vdFigure retfig, out gPoint retpt, vdDocument.LockLayerMethodEnum locklayerMethod=Professional.vdObjects.vdDocument.LockLayerMethodEnum.DisableAll)
        {
            StatusCode StatResult;

            StatResult = StatusCode.Cancel;
            retfig = null;
            retpt = null;
            bool brk = false;
            while ((retfig == null) && (brk == false))
            {
                brk = OneClick;
                ActionFillet getPoint = new ActionFillet(radius, FilletFirstPoint, FilletFirstObject, Layout, locklayerMethod);
                Layout.ActionAdd(getPoint);
                StatResult = Layout.Document.ActionWaitToFinish(getPoint, true);
                if (StatResult == StatusCode.Success)
                {
                    retfig = getPoint.getMouseOverEntity();
                    if (retfig == null)
                    {
						retfig=Layout.GetEntityFromPoint(getPoint.GdiMousePos, Layout.ActiveActionRender.GlobalProperties.PickSizeScaled, false, locklayerMethod);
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
        #endregion

    }
    #endregion
}
