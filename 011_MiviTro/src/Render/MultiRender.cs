using MiviTro.Actions;

namespace MiviTro.Render
{
    /// <summary>
    /// The render of a layout: it draws the layout with GDI+ and keeps the render the actions
    /// (rubber lines, grips, osnaps) draw through, made from it so they share its view.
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

        /// <summary>The type of the render that draws the figures; null for this GDI+ render itself.</summary>
        public System.Type RenderType { get; private set; }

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
            base.Destroy(bFinalized);
        }
    }
}
