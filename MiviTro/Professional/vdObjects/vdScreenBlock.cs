using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// A block drawn in a fixed pixel area of the screen (a corner of the view), over the drawing, and an action that takes the mouse over that area.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.Guid("A4C1E8B2-6F37-4D09-8E5A-2B7D9C3F1E64"),
    System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdScreenBlock))]
    public class vdScreenBlock : BaseAction, IvdScreenBlock
    {
        public enum LocationFlag
        {
            Fixed = 0,
            LeftTop = 1,
            RightTop = 2,
            LeftBottom = 3,
            RightBottom = 4,
            FollowAxisOrigin = 5,
        }
        public enum TranformationFlag
        {
            WorldCS = 0,
            UserCS = 1,
            ViewCS = 2,
        }

        int mWidth = 100;
        int mHeight = 100;
        int mLeft = 0;
        int mTop = 0;
        vdBlock mBlock = null;
        LocationFlag mLocation = LocationFlag.RightTop;
        TranformationFlag mTranformation = TranformationFlag.WorldCS;
        vdRender.Mode mRendermode = vdRender.Mode.Wire2d;
        byte mAlphaBlending = 255;
        bool mVisible = true;
        vdRender.VdConstPerspectiveMod mPerspectiveMod = vdRender.VdConstPerspectiveMod.PerspectOFF;
        double mLensAngle = 20.0;
        bool mUseAction = false;
        object mOwnerObject = null;

        public vdScreenBlock()
        {
        }

        public virtual int Width { get { return mWidth; } set { mWidth = value; } }
        public virtual int Height { get { return mHeight; } set { mHeight = value; } }
        /// <summary>Pixel position of the area for the Fixed location.</summary>
        public int Left { get { return mLeft; } set { mLeft = value; } }
        public int Top { get { return mTop; } set { mTop = value; } }
        public virtual vdBlock Block { get { return mBlock; } set { mBlock = value; } }
        public virtual LocationFlag Location { get { return mLocation; } set { mLocation = value; } }
        public virtual TranformationFlag Tranformation { get { return mTranformation; } set { mTranformation = value; } }
        public virtual vdRender.Mode Rendermode { get { return mRendermode; } set { mRendermode = value; } }
        public byte AlphaBlending { get { return mAlphaBlending; } set { mAlphaBlending = value; } }
        public bool Visible { get { return mVisible; } set { mVisible = value; } }
        public vdRender.VdConstPerspectiveMod PerspectiveMod { get { return mPerspectiveMod; } set { mPerspectiveMod = value; } }
        /// <summary>Lens angle in degrees of the camera the block is seen with.</summary>
        public double LensAngle { get { return mLensAngle; } set { mLensAngle = value; } }
        /// <summary>The block takes the mouse when it is over its area.</summary>
        public bool UseAction { get { return mUseAction; } set { mUseAction = value; } }

        /// <summary>The document (or an object of it) the block belongs to.</summary>
        internal virtual object OwnerObject
        {
            get { return mOwnerObject; }
            set { mOwnerObject = value; }
        }
        public vdDocument Document
        {
            get
            {
                if (mOwnerObject is vdDocument) return (vdDocument)mOwnerObject;
                vdBaseObject obj = mOwnerObject as vdBaseObject;
                return obj != null ? obj.Document : null;
            }
        }
        /// <summary>The view the block follows: the active viewport or the active layout.</summary>
        public IvdRenderingView Renderview
        {
            get
            {
                vdDocument doc = Document;
                if (doc == null || doc.ActiveLayOut == null) return null;
                if (doc.ActiveLayOut.ActiveViewPort != null) return doc.ActiveLayOut.ActiveViewPort;
                return doc.ActiveLayOut;
            }
        }

        internal virtual bool IsBlockVisible()
        {
            return mVisible && mBlock != null && Document != null && Renderview != null;
        }
        public bool IsActionValid()
        {
            return mUseAction && IsBlockVisible();
        }
        public new virtual void Hide()
        {
            base.Hide();
        }
        /// <summary>Draws the view again, so the block shows its new state.</summary>
        public void Invalidate()
        {
            IvdRenderingView view = Renderview;
            if (view != null) view.Refresh();
        }

        /// <summary>Camera distance and view size that show the whole block.</summary>
        internal virtual void getViewSize(Box entitiesBox, Matrix world2view, out gPoint CameraPosition, out double viewsize)
        {
            Box b = new Box(entitiesBox);
            b.TransformBy(world2view);
            viewsize = Math.Max(b.Width, b.Height);
            if (viewsize <= 0.0) viewsize = 1.0;
            CameraPosition = new gPoint(0.0, 0.0, viewsize / 2.0 / Math.Tan(Globals.DegreesToRadians(mLensAngle) / 2.0) + viewsize / 2.0);
        }
        internal virtual void DrawBlockEntities(vdRender render, Matrix user2world)
        {
            render.PushMatrix(user2world);
            foreach (vdFigure fig in mBlock.Entities)
                if (fig != null && fig.IsVisible()) fig.Draw(render);
            render.PopMatrix();
        }

        /// <summary>The pixel area of the block inside the area of a render.</summary>
        internal Rectangle GetArea(vdRender layoutRender)
        {
            Rectangle r = layoutRender.ClientRectangle;
            int w = Width, h = Height;
            switch (Location)
            {
                case LocationFlag.LeftTop: return new Rectangle(r.Left, r.Top, w, h);
                case LocationFlag.LeftBottom: return new Rectangle(r.Left, r.Bottom - h, w, h);
                case LocationFlag.RightBottom: return new Rectangle(r.Right - w, r.Bottom - h, w, h);
                case LocationFlag.RightTop: return new Rectangle(r.Right - w, r.Top, w, h);
                default: return new Rectangle(r.Left + mLeft, r.Top + mTop, w, h);
            }
        }
        /// <summary>The rotation of the view (without its move), turned by the user system for UserCS.</summary>
        internal Matrix GetBlockMatrix()
        {
            IvdRenderingView view = Renderview;
            Matrix m = new Matrix();
            if (view == null || Tranformation == TranformationFlag.ViewCS) return m;
            Matrix w2v = view.World2ViewMatrix;
            gPoint o = w2v.Transform(new gPoint());
            m = new Matrix(w2v);
            Matrix t = new Matrix();
            t.TranslateMatrix(-o.x, -o.y, -o.z);
            m.Multiply(t);
            if (Tranformation == TranformationFlag.UserCS && Document != null)
            {
                Matrix u = new Matrix(Document.World2UserMatrix);
                u.Multiply(m);
                m = u;
            }
            return m;
        }
        /// <summary>A render over the area of the block in layoutRender, looking at the block with the view's rotation.</summary>
        internal vdRender CreateBlockRender(vdRender layoutRender)
        {
            vdRender r = new vdRender(layoutRender);
            Rectangle area = GetArea(layoutRender);
            r.UpperLeft = area.Location;
            r.Width = area.Width;
            r.Height = area.Height;
            Matrix rot = GetBlockMatrix();
            gPoint cam;
            double size;
            Box b = mBlock != null ? mBlock.Entities.GetBoundingBox(true, true) : new Box(new gPoint(-1, -1, -1), new gPoint(1, 1, 1));
            getViewSize(b, rot, out cam, out size);
            Box vb = new Box(b);
            vb.TransformBy(rot);
            r.CurrentMatrix = rot;
            r.ViewCenter = vb.IsEmpty ? new gPoint() : vb.MidPoint;
            r.ViewSize = size;
            return r;
        }
        /// <summary>Draws the block over the view, in the pixels of its area as its own view shows it.</summary>
        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (render == null || !IsBlockVisible()) return;
            vdRender r = CreateBlockRender(render);
            render.LockToPixelMatrix();
            render.PushMatrix(r.World2Pixelmatrix);
            DrawBlockEntities(render, new Matrix());
            render.PopMatrix();
            render.UnLockToPixelMatrix();
        }
        /// <summary>The parts of the block under the pixel pt (the id of each is that of its face nearest to the eye), or null when none.</summary>
        internal RenderSelect.RenterSelectObjectArray HitTestEx2(vdDocument doc, Point pt)
        {
            vdRender layoutRender = GetRender();
            if (layoutRender == null || !IsBlockVisible()) return null;
            vdRender r = CreateBlockRender(layoutRender);
            if (!r.ClientRectangle.Contains(pt)) return null;
            RenderSelect sel = new RenderSelect(r);
            gPoints poly = new gPoints();
            poly.Add(r.View2PixelMatrix.GetInvertion().Transform(new gPoint(pt.X, pt.Y, 0.0)));
            sel.SetSelectionProperties(true, RenderSelect.SelectingMode.Pick, PickEntityMode.Auto, poly, vdglTypes.ScanFlag.SCAN_MODEL_FACES, false);
            sel.StartDraw(true);
            DrawBlockEntities(sel, new Matrix());
            sel.EndDraw();
            sel.Finish();
            return sel.SelectedObjects.Count == 0 ? null : sel.SelectedObjects;
        }
        /// <summary>The action that takes the next message of the layout: this block when the mouse is over it.</summary>
        internal virtual BaseAction SetLayoutAction(vdLayout layout, BaseAction activeAction, vdLayout.MessageType msgType, System.EventArgs args)
        {
            return activeAction;
        }
    }
}
