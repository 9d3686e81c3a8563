/*
 * Shows an image definition's bitmap over a rectangle inherited from vdRect, whose Width and
 * Height are in drawing units. ImageScale links that size to the pixel size of the definition, and
 * GetOrientation and SetOrientation convert between the rectangle fields and an origin with two
 * edge vectors. Draw pushes ECSMatrix so the bitmap and its border are drawn in the figure's own
 * coordinates, choosing what to draw from the Display bits. Serialize and DeSerialize write and
 * read the image fields after the base fields.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A raster image (an image definition of the document) stretched over the rectangle of the figure.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdImage))]
    [Guid("5E7A9C1B-3D5F-4A6B-8C0D-2E4F6A8B0C1D")]
    public class vdImage : vdRect, IvdImage
    {
        /// <summary>
        /// A shared reference: MatchProperties copies the reference, not the definition.
        /// </summary>
        vdImageDef mImageDefinition;
        gPoints mClipBoundary;
        /// <summary>
        /// By default the image is shown, and the border too, because VdImageNoBorder is not set.
        /// </summary>
        VdConstImg mDisplay = VdConstImg.VdImageShowAll;
        bool mKeepAspect = true;
        double mVerticalDeviation;

        public vdImage() { }

        public vdImage(vdDocument doc) : base(doc) { }

        /// <summary>An image of imageDef at insertion, scale drawing units per pixel, rotated by rotation (radians).</summary>
        public vdImage(vdDocument doc, vdImageDef imageDef, gPoint insertion, double scale, double rotation) : base(doc)
        {
            mImageDefinition = imageDef;
            InsertionPoint = insertion;
            Rotation = rotation;
            // Size is taken from the definition only when it has a bitmap and a nonzero width;
            // otherwise the rectangle keeps its default size. An 800×600 pixel definition at scale
            // 0.5 gives 400×300.
            if (imageDef != null && imageDef.Image != null && imageDef.Width > 0)
            {
                // Fields are written directly, so no modify events or history are raised during
                // construction.
                mWidth = imageDef.Width * scale;
                mHeight = imageDef.Height * scale;
            }
        }

        public vdImageDef ImageDefinition
        {
            get { return mImageDefinition; }
            set
            {
                // A refused change leaves the old definition in place, with no history recorded.
                if (!RaiseOnBeforeModify("ImageDefinition", value)) return;
                AddHistory("ImageDefinition", value);
                mImageDefinition = value;
                RaiseOnAfterModify("ImageDefinition");
            }
        }

        /// <summary>
        /// Assigning calls Invalidate but records no history and raises no modify events.
        /// </summary>
        public gPoints ClipBoundary { get { return mClipBoundary; } set { mClipBoundary = value; Invalidate(); } }

        public VdConstImg Display { get { return mDisplay; } set { mDisplay = value; } }

        public bool KeepAspect { get { return mKeepAspect; } set { mKeepAspect = value; } }

        public double VerticalDeviation { get { return mVerticalDeviation; } set { mVerticalDeviation = value; } }

        /// <summary>Drawing units per image pixel (of the width).</summary>
        public double ImageScale
        {
            get
            {
                // Without a usable definition the scale reads as 1.0.
                if (mImageDefinition == null || mImageDefinition.Image == null || mImageDefinition.Width == 0) return 1.0;
                // For example, Width 400 over a definition 800 pixels wide gives 0.5.
                return Width / mImageDefinition.Width;
            }
            set
            {
                if (mImageDefinition == null || mImageDefinition.Image == null || mImageDefinition.Width == 0) return;
                // Both sides are set from the pixel size, so the rectangle takes the bitmap's
                // proportions: a value of 0.5 on 800×600 pixels gives 400×300.
                Width = mImageDefinition.Width * value;
                Height = mImageDefinition.Height * value;
            }
        }

        public void GetOrientation(out gPoint origin, out Vector xdir, out Vector ydir)
        {
            Matrix m = ECSMatrix;
            origin = m.Transform(new gPoint());
            // Subtracting the transformed origin cancels the translation, leaving only the
            // direction and length of each edge.
            xdir = new Vector(m.Transform(new gPoint(Width, 0, 0)) - origin);
            ydir = new Vector(m.Transform(new gPoint(0, Height, 0)) - origin);
        }

        public void SetOrientation(gPoint origin, Vector xdir, Vector ydir)
        {
            InsertionPoint = origin;
            // Only the lengths of the vectors are used for the size, and ydir's direction is not
            // used. An xdir of (3,3,0) gives a Width of about 4.243 and a Rotation of π/4.
            Width = xdir.Length;
            Height = ydir.Length;
            Rotation = Math.Atan2(xdir.y, xdir.x);
            Invalidate();
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = vdFigureDraw(render);
                if (ret == vdRender.DrawStatus.Successed)
                {
                    render.PushMatrix(ECSMatrix);
                    // The bitmap is drawn only when the show bit is set, the definition has a
                    // bitmap, and the render is not in outline display.
                    if ((mDisplay & VdConstImg.VdImageShowAll) != 0 && mImageDefinition != null && mImageDefinition.Image != null && render.Display != vdRender.DisplayMode.Outline)
                    {
                        ImageBind img = mImageDefinition.Image;
                        // the definition's transparent colour is keyed out only with the transparent bit
                        if ((mDisplay & VdConstImg.VdImageTransparent) == 0 && !img.Transparency.IsEmpty) img = new ImageBind(img.Image) { InterpolationMode = img.InterpolationMode };
                        // Width and Height are local sizes here because the figure's matrix is
                        // already pushed.
                        render.DrawImage(this, img, Width, Height);
                    }
                    if ((mDisplay & VdConstImg.VdImageNoBorder) == 0)
                        render.DrawPLine(this, GetSamplePoints(0, 0));
                    // Pops the matrix pushed above before the status is read, keeping the render's
                    // matrix stack balanced.
                    render.PopMatrix();
                    ret = render.StatusDraw;
                }
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdImage from = _from as vdImage;
            if (from == null) return;
            mImageDefinition = from.mImageDefinition;
            // The clip boundary is cloned so the two images do not share one point list.
            mClipBoundary = from.mClipBoundary == null ? null : (gPoints)from.mClipBoundary.Clone();
            mDisplay = from.mDisplay;
            mKeepAspect = from.mKeepAspect;
            mVerticalDeviation = from.mVerticalDeviation;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mImageDefinition, "ImageDefinition");
            // The clip boundary is written only when one is set; on load it stays null when the
            // field is absent.
            if (mClipBoundary != null) serializer.Serialize(mClipBoundary, "ClipBoundary");
            serializer.Serialize((int)mDisplay, "Display");
            serializer.Serialize(mKeepAspect, "KeepAspect");
            serializer.Serialize(mVerticalDeviation, "VerticalDeviation");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "ImageDefinition": mImageDefinition = (vdImageDef)value; return true;
                case "ClipBoundary": mClipBoundary = (gPoints)value; return true;
                case "Display": mDisplay = (VdConstImg)(int)value; return true;
                case "KeepAspect": mKeepAspect = (bool)value; return true;
                case "VerticalDeviation": mVerticalDeviation = (double)value; return true;
            }
            return false;
        }
    }
}
