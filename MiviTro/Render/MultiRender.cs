using System.Drawing;
using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Render
{
    /// <summary>
    /// The render of a layout: it draws the layout with GDI+, or through the render of its
    /// RenderType (its ActiveRender), and keeps the render the actions (rubber lines, grips,
    /// osnaps) draw through, made from it so they share its view.
    /// </summary>
    public class MultiRender : GDIPlusRender
    {
        ActionWrapperRender mActionRender;

        public MultiRender() : base(null)
        {
        }

        /// <summary>A layout render whose drawing render is of type renderType (a vdRender taking the original render).</summary>
        public MultiRender(System.Type renderType) : this()
        {
            RenderType = renderType;
        }

        System.Type mRenderType;
        vdRender mDrawRender;

        /// <summary>The type of the render that draws the figures; null for this GDI+ render itself. A new type makes that render again.</summary>
        public System.Type RenderType
        {
            get { return mRenderType; }
            set
            {
                if (value == mRenderType) return;
                if (mDrawRender != null) mDrawRender.Destroy(false);
                mDrawRender = null;
                mRenderType = value;
            }
        }

        /// <summary>The render that draws the figures: the one of RenderType made from this render, or this render without a RenderType.</summary>
        public override vdRender ActiveRender
        {
            get
            {
                if (mRenderType == null) return this;
                if (mDrawRender == null)
                {
                    // made for the same owner (the layout, whose grid it draws)
                    mDrawRender = (vdRender)System.Activator.CreateInstance(mRenderType, this);
                    mDrawRender.OwnerObject = OwnerObject;
                }
                return mDrawRender;
            }
        }

        /// <summary>The render the actions of the layout draw through.</summary>
        public ActionWrapperRender ActionRender
        {
            get
            {
                if (mActionRender == null) mActionRender = new ActionWrapperRender(this);
                return mActionRender;
            }
        }

        /// <summary>
        /// Starts the drawing; with a RenderType its render (made from this render, so with its view) starts too, on this
        /// render's graphics and bitmap and with its drawing extents, and the clears, faces and depths below go to it.
        /// </summary>
        public override void StartDraw(bool updateproperties)
        {
            base.StartDraw(updateproperties);
            vdRender r = ActiveRender;
            if (r == this) return;
            r.graphics = graphics;
            r.MemoryBitmap = MemoryBitmap;
            r.DrawingExtents = DrawingExtents;
            r.StartDraw(updateproperties);
        }

        public override void Clear(Color color, bool applyGradient)
        {
            if (ActiveRender != this) ActiveRender.Clear(color, applyGradient);
            else base.Clear(color, applyGradient);
        }

        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            if (ActiveRender != this) ActiveRender.DrawFace4(sender, p1, p2, p3, p4, visible1, visible2, visible3, visible4);
            else base.DrawFace4(sender, p1, p2, p3, p4, visible1, visible2, visible3, visible4);
        }

        public override double GetDepthAtPixel(int x, int y)
        {
            return (ActiveRender != this) ? ActiveRender.GetDepthAtPixel(x, y) : base.GetDepthAtPixel(x, y);
        }

        /// <summary>Ends the drawing of the layout (and of the render of RenderType) with the notice of the render properties over it.</summary>
        public override void EndDraw()
        {
            if (Started)
            {
                if (ActiveRender != this) ActiveRender.EndDraw();
                DrawEvTxt();
            }
            base.EndDraw();
        }

        public override void Destroy(bool bFinalized)
        {
            if (mActionRender != null) mActionRender.Destroy(bFinalized);
            mActionRender = null;
            RenderType = null;
            base.Destroy(bFinalized);
        }
    }
}
