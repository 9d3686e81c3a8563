namespace MiviTro.Render
{
    /// <summary>The render of a viewport of a layout: a MultiRender that draws only while IsDrawable.</summary>
    public class VportMultiRender : MultiRender
    {
        public VportMultiRender()
        {
            IsDrawable = true;
        }

        /// <summary>False while the actions borrow the viewport (its figures are then drawn by the action render).</summary>
        public bool IsDrawable { get; set; }
    }
}
