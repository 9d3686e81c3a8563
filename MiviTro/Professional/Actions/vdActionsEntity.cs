/*
 * Provides a base for interactive actions that preview a figure while points are picked, drawing
 * it in the action's viewport and, when the render flags allow, in other visible viewports of the
 * layout. Picked points arrive in world coordinates and are converted to the user coordinate
 * system before subclasses receive them through OnMyPositionChanged, on each move and once more on
 * finish. Drawing suspends undo recording and modify events, lends the layout's document to the
 * figure and forces wire display, then restores each of these afterwards. MultiViewDraw repeats a
 * draw callback per viewport by retargeting the action render's view and clip, then restores the
 * original view.
 */
using System;

using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;

using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Geometry;
using MiviTro.Actions;
using MiviTro.Render;

namespace MiviTro.Professional.Actions
{
  /// <summary>
  /// Subclasses supply the previewed figure through Entity; while it is null, drawing of the figure
  /// and every Entity.Update call are skipped.
  /// </summary>
  [ComVisible(true),
  ClassInterface(ClassInterfaceType.None),
  ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction)),
  Guid("D59854C6-B5B2-4b8c-80E7-506E15A9B1A8")]
  public abstract class ActionEntity : ActionGetRefPoint
  {
    /// <summary>
    /// Set once by the constructor; its Document provides the coordinate matrices and the undo and
    /// modify-event stacks used below.
    /// </summary>
    vdLayout mLayout;
    public vdLayout Layout { get { return mLayout; } }


    /// <summary>
    /// Called once for the action's own viewport with a null render, then once per other viewport
    /// with that viewport's render.
    /// </summary>
    internal delegate MiviTro.Render.vdRender.DrawStatus ActionMultiViewDrawDelegate(MiviTro.Actions.BaseAction action, MiviTro.Render.vdRender vportrender);

    public ActionEntity(gPoint reference, vdLayout layout)
      : base()
    {
      mLayout = layout;
      // The reference is given in user coordinates and stored in world coordinates; a null
      // reference leaves ReferencePoint as the base set it.
      if ((object)reference != null)
        this.ReferencePoint = mLayout.Document.User2WorldMatrix.Transform(reference);
    }

    public override void Dispose()
    {
      base.Dispose();
      // Refreshes the figure after the base has disposed, so its final state is updated once the
      // action ends.
      if ((object)Entity != null)
        Entity.Update();
    }
    public override ValuePointCoordinateSystem ValuePointCS
    {
      get { return ValuePointCoordinateSystem.UserCS; }
    }

    protected override void OnFinishAction()
    {
      base.OnFinishAction();
      // The final osnap/ortho-adjusted location goes through the same conversion as a move, so
      // subclasses see the last point a second time.
      gPoint newpos = getUserCSPositionChanged(this.OsnapOrthoMouseLocation, true);
      OnMyPositionChanged(newpos);
      if((object)Entity != null && needUpdate)
          Entity.Update();
    }
    protected virtual void OnMyPositionChanged(gPoint newPosition)
    {

    }
    protected override void OnPositionChanged(gPoint newPosition)
    {
      base.OnPositionChanged(newPosition);
      gPoint newpos = getUserCSPositionChanged(newPosition, false);
      OnMyPositionChanged(newpos);
      if (needUpdate && (object)Entity != null)
        Entity.Update();
    }
    /// <summary>
    /// When the figure is not in user coordinates, a copy of the world point is returned unchanged.
    /// </summary>
    private gPoint getUserCSPositionChanged(gPoint pt, bool isFinish)
    {
      if (!IsEntityInUserCS)
        return new gPoint(pt);


      // A point with its own Z, or one that was typed, is fully transformed so its Z is kept;
      // otherwise the layout projects the mouse point with 0 as the second argument.
      if (this.HasPointZValue || this.IsParsed)
        return Layout.Document.World2UserMatrix.Transform(pt);
      else
        return Layout.RealWorldToRealUCSPoint(pt, 0);
    }

    protected virtual vdRender.DrawStatus OnBeforeDrawEntity() { return vdRender.DrawStatus.OKAY; }
    protected virtual vdRender.DrawStatus OnAfterDrawEntity() { return vdRender.DrawStatus.OKAY; }
    protected virtual bool IsEntityInUserCS { get { return true; } }
    protected virtual vdRender.DrawStatus DrawEntity(vdRender vportRender = null)
    {

      vdRender.DrawStatus retCode = vdRender.DrawStatus.OKAY;
      if ((object)Entity == null)
        return retCode;

      // Undo and modify events are suspended so the temporary changes made for the preview are not
      // recorded; both are popped at the end in the same pairing.
      Layout.Document.UndoHistory.PushEnable(false);
      Layout.Document.FreezeModifyEvents.Push(true);
      // Lets the figure resolve the layout's document while drawing; the handler is removed again
      // after the draw.
      Entity.NeedDocument += ent_NeedDocument;
      vdFigure tmpEnt = Entity;

      // User-CS figures hold user coordinates, so the user-to-world matrix is pushed here and
      // popped after drawing.
      if (IsEntityInUserCS)
        Render.PushMatrix(Layout.Document.User2WorldMatrix);

      Draw3DFlagEnum oldflg = Entity.mDraw3DFlag;
      Entity.mDraw3DFlag = Draw3DFlagEnum.AlwaysShoWire;
      // The current extents are kept so SetDrawEntities can be called with them again after the
      // figure is drawn.
      Box tmpBox = Render.DrawingExtents;
      Box entBox = tmpEnt.BoundingBox;
      if (this.Render.SetDrawEntities(true, entBox, vportRender))
        Layout.Document.ActionApplySectionAndLights(this.Render);

      // Each stage runs only if the previous one returned OKAY; any other status skips the rest,
      // but the restore steps below still run.
      retCode = OnBeforeDrawEntity();
      if (retCode == vdRender.DrawStatus.OKAY)
        retCode = tmpEnt.Draw(this.Render);     
      
      if (retCode == vdRender.DrawStatus.OKAY)
        retCode = OnAfterDrawEntity();

      Entity.mDraw3DFlag = oldflg;
      if (IsEntityInUserCS)
        Render.PopMatrix();

      this.Render.SetDrawEntities(false, tmpBox, vportRender);

      tmpEnt.NeedDocument -= ent_NeedDocument;

      Layout.Document.UndoHistory.PopEnable();
      Layout.Document.FreezeModifyEvents.Pop();
      return retCode;

    }
    void ent_NeedDocument(vdBaseObject sender, ref vdDocument document)
    {
      document = Layout.Document;
    }

    public virtual vdFigure Entity
    {
      get { return null; }
    }

    public override bool HideRubberLine
    {
      get { return false; }
    }
    public virtual bool needUpdate
    {
      get { return true; }
    }

    /// <summary>
    /// Base rubber drawing is done only for the action's own viewport (null render), so it is not
    /// repeated in other viewports.
    /// </summary>
    vdRender.DrawStatus DrawItems(BaseAction action, vdRender vportRender = null)
    {
      vdRender.DrawStatus retCode = DrawEntity(vportRender);
      if ((object)vportRender == null)
        base.PureDraw();
      return retCode;
    }
    protected override void PureDraw()
    {
      MultiViewDraw(this, DrawItems);
    }
    internal static vdRender.DrawStatus MultiViewDraw(BaseAction action, ActionMultiViewDrawDelegate callback)
    {
      vdBaseObject owner = null;
      vdViewport viewport = null;
      vdDocument document = null;

      owner = action.Owner as vdBaseObject;
      if ((object)owner != null)
        document = owner.Document;
      // Stays null when the owner is not a viewport; that null is what gets passed to the
      // frozen-layer push.
      viewport = owner as vdViewport;
      if ((object)document != null)
        document.PushLayoutFrozenLayers(viewport);
      vdRender.DrawStatus retCode = callback(action, null);
      if ((object)document != null)
        document.PopLayoutFrozenLayers();
      ActionWrapperRender actRend = action.Render;
      // Extra viewports are drawn only when the action render has both flags set.
      if (retCode == vdRender.DrawStatus.OKAY &&
          (actRend.ActionProperties & (vdRenderGlobalProperties.ActionFlags.CanDrawInAllOpenViewports | vdRenderGlobalProperties.ActionFlags.IgnoreClipping)) == (vdRenderGlobalProperties.ActionFlags.CanDrawInAllOpenViewports | vdRenderGlobalProperties.ActionFlags.IgnoreClipping)
         )
      {
        vdViewport viewportRender = actRend.OwnerObject as vdViewport;
        if ((object)viewportRender != null && (object)viewportRender.LayoutRender != null)
        {
          vdLayout layrend = viewportRender.LayoutRender.OwnerObject as vdLayout;
          vdArray<Iviewport> vprts = layrend.GetVisibleViewports();
          vdArray<Iviewport> Lvprts = new vdArray<Iviewport>();
          foreach (Iviewport item in vprts)
          {
            vdViewport vport = item as vdViewport;
            // A viewport is kept if it has either flag set.
            if ((vport.ActionProperties & (vdRenderGlobalProperties.ActionFlags.CanDrawInAllOpenViewports | vdRenderGlobalProperties.ActionFlags.IgnoreClipping)) != 0)
              Lvprts.AddItem(vport);
          }

          // Tested against all visible viewports, not only the flagged ones collected above.
          if (vprts.Count > 1)
          {
            // The own viewport's clip is removed so other viewports can be drawn; it is pushed
            // back after the loop.
            actRend.PopClipPolygon();
            ((VportMultiRender)viewportRender.Render).IsDrawable = true;

            // View state saved here is overwritten per viewport and restored after the loop.
            System.Drawing.Point oldUL = actRend.UpperLeft;
            int oldW = actRend.Width;
            int oldH = actRend.Height;
            vdRender.VdConstPerspectiveMod oldMod = actRend.PerspectiveMod;
            gPoint oldCent = actRend.ViewCenter.Clone() as gPoint;
            double oldViewSize = actRend.ViewSize;
            gPoints pts;
            foreach (Iviewport ivport in Lvprts)
            {
              vdViewport subvport = ivport as vdViewport;
              if (subvport != viewportRender && subvport != null)
              {
                pts = subvport.ClipBoundaryPoints;
                actRend.UpperLeft = subvport.Render.UpperLeft;
                actRend.Width = subvport.Render.Width;
                actRend.Height = subvport.Render.Height;
                actRend.ViewCenter = subvport.Render.ViewCenter;
                actRend.ViewSize = subvport.Render.ViewSize;
                actRend.PerspectiveMod = subvport.Render.PerspectiveMod;
                (subvport.LayoutRender.World2Pixelmatrix * actRend.Pixel2Worldmatrix).Transform(pts);
                actRend.UpdateProperties();
                actRend.PushClipPolygon(pts);
                // Two pushes here are matched by the two PopMatrix calls after the callback.
                actRend.PushToViewMatrix();
                actRend.PushMatrix(subvport.Render.CurrentMatrix);

                if ((object)document != null)
                  document.PushLayoutFrozenLayers(viewport);
                retCode = callback(action, subvport.Render);
                if ((object)document != null)
                  document.PopLayoutFrozenLayers();

                actRend.PopMatrix();
                actRend.PopMatrix();
                actRend.PopClipPolygon();
                actRend.UpdateProperties();
                // BREAK stops the remaining viewports; the returned status is that of the last
                // callback run.
                if (retCode == vdRender.DrawStatus.BREAK)
                  break;
              }
            }
            actRend.UpperLeft = oldUL;
            actRend.Width = oldW;
            actRend.Height = oldH;
            actRend.PerspectiveMod = oldMod;
            actRend.ViewCenter = oldCent;
            actRend.ViewSize = oldViewSize;
            ((VportMultiRender)viewportRender.Render).IsDrawable = false;
            actRend.UpdateProperties();
            pts = viewportRender.ClipBoundaryPoints;
            (viewportRender.LayoutRender.World2Pixelmatrix * viewportRender.Render.Pixel2Worldmatrix).Transform(pts);
            actRend.PushClipPolygon(pts);
          }
        }
      }
      return retCode;
    }
  }

  /// <summary>
  /// Adds nothing to ActionEntity; Entity stays null, so only the base drawing is done.
  /// </summary>
  public class ActionEntityEx : ActionEntity
  {

    public ActionEntityEx(gPoint reference, vdLayout layout) :
      base(reference, layout)
    { 
    }

  }
}
