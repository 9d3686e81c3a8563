using MiviTro.Actions;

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
                if (mDrawRender == null) mDrawRender = (vdRender)System.Activator.CreateInstance(mRenderType, this);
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

        /// <summary>Ends the drawing of the layout with the notice of the render properties over it.</summary>
        public override void EndDraw()
        {
            if (Started) DrawEvTxt();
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
