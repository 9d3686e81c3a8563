/*
 * Holds a collection of image placements and the placement itself. Each vdMappedImage ties a
 * vdImageDef to a matrix that maps the unit image rectangle, optionally cropped by a source
 * rectangle, into drawing space. The collection passes ownership, document moves, transforms,
 * dependency searches and bind refreshes on to its items. It skips items flagged Deleted when
 * counting for ToString, copying, cloning and serializing. Each item keeps a native bound-image
 * handle that GetBindPtr creates when first needed for a render context. UpdateBinds(false) marks
 * that handle stale, and UpdateBinds(true) releases it on dispose or when the item loses its
 * owner.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Render;
using System.ComponentModel;
using System.Drawing.Design;

namespace MiviTro.Professional.vdObjects
{
	[ComDefaultInterface(typeof(IvdMappedImages))]
	[ClassInterface(ClassInterfaceType.None)]
    [Guid("89E1CC25-7D49-4682-876E-8BAE489C00B5")]
	[ComVisible(true)]
    [Editor(typeof(vdCollectionDialogEditorNOSorted), typeof(UITypeEditor))]
    [GlobalizedCategory("Collections")]
    public sealed class vdMappedImages : vdBaseObject, IvdMappedImages, ICloneable
	{
		#region vdMappedImages Memebers
        /// <summary>
        /// Deleted items stay in this list; only the members that test Deleted filter them out.
        /// </summary>
        private vdArray<vdMappedImage> m_items = new vdArray<vdMappedImage>();
		/// <summary>
		/// Returns the stored item even when it is flagged Deleted.
		/// </summary>
		public vdMappedImage this[int index]
		{
			get
			{
                vdMappedImage res = m_items[index] as vdMappedImage;
				return res;
			}
		}
        /// <summary>
        /// Counts every stored item, deleted ones included, so it can be larger than the number
        /// ToString reports.
        /// </summary>
        [Browsable(false)]
		public int Count
		{
			get
			{
                return m_items.Count;
			}
		}

        /// <summary>
        /// Stops as soon as args reports the sought object found, first after the base check and
        /// then after each item.
        /// </summary>
        public override void GetTableDependecies(MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            if (args.IsObjectFound) return;
            foreach (vdMappedImage curr in m_items)
            {
                curr.GetTableDependecies(args);
                if (args.IsObjectFound) return;
            }
        }

        /// <summary>
        /// Items are moved to the document only when the base call accepts it; a false result is
        /// passed on and leaves the items as they were.
        /// </summary>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            foreach (vdMappedImage curr in m_items)
                curr.SetDocument(document, isDocumentUnregister);
            return true;
        }

        /// <summary>
        /// Counts only items not flagged Deleted; for example, three items with one deleted give "2
        /// Items".
        /// </summary>
        public override string ToString()
        {
            int counter = 0;
            foreach (vdMappedImage curr in this)
            {
                if (!curr.Deleted) counter++;

            }
            return counter.ToString() + " Items";
        }

        /// <summary>
        /// Each item, deleted ones included, applies mat to its own MaterialMatrix.
        /// </summary>
        public void Transformby(Matrix mat)
        {
            foreach (vdMappedImage curr in this)
            {
                curr.Transformby(mat);
            }
        }
        /// <summary>
        /// Replaces the contents with new copies of the source's non-deleted items; the source
        /// items themselves are never added here.
        /// </summary>
        public void CopyFrom(vdMappedImages from)
        {
            this.RemoveAll();
            foreach (vdMappedImage curr in from)
            {
                if (!curr.Deleted)
                {
                    vdMappedImage o = new vdMappedImage();
                    // The copy gets this collection's document before CopyFrom, so an image from
                    // another document is inserted into this document instead of being shared.
                    o.SetUnRegisterDocument(this.Document);
                    o.CopyFrom(curr);
                    this.AddItem(o);
                }
            }
        }

        /// <summary>
        /// Null is ignored, and nothing checks for duplicates. When a document is attached, the
        /// item is moved to it, registered or unregistered to match this collection, and a history
        /// entry for Deleted with value true is recorded.
        /// </summary>
        public void AddItem(vdMappedImage item)
		{		
			if (item == null ) return;
            m_items.AddItem(item);
            // The item is owned by this collection only when the collection itself has an owner.
            if (this.Owner != null) item.InternalSetOwner(this);
            if (this.Document != null)
            {
                ((vdMappedImage)item).SetDocument(this.Document, !this.IsDocumentRegister);
                ((vdMappedImage)item).AddHistoryEx("Deleted", true);
                // The after-add event fires only for a registered document.
                if (this.IsDocumentRegister)
                    this.Document.RaiseOnAfterAddItem((vdMappedImage)item);
            }
		}
        /// <summary>
        /// Objects that are not vdMappedImage become null through the as cast and are dropped by
        /// AddItem.
        /// </summary>
        public void Add(object item)
        {
            AddItem(item as vdMappedImage);
        }
        /// <summary>
        /// An owned collection keeps its items; only an unowned one detaches and clears them.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (Owner != null) return;
            RemoveAll();
        }
		/// <summary>
		/// Clears the owner only of items that point back to this collection, so items owned
		/// elsewhere keep their owner; then the list is emptied.
		/// </summary>
		public void RemoveAll()
		{
            foreach (vdMappedImage curr in this)
            {
                if (curr.Owner == this) curr.InternalSetOwner(null);
            }
            m_items.RemoveAll();
		}

        /// <summary>
        /// Items are owned by this collection while it has an owner and become unowned together
        /// with it.
        /// </summary>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject othis = (owner == null) ? null : this;
            foreach (vdBaseObject curr in this)
                curr.InternalSetOwner(othis);
        }

        /// <summary>
        /// Marks every item's bound image stale, so the next GetBindPtr on each item rebinds it.
        /// </summary>
        public void Update()
        {
            foreach (vdMappedImage curr in this)
                curr.UpdateBinds(false);
        }

        /// <summary>
        /// Enumerates the stored items, deleted ones included.
        /// </summary>
        public IEnumerator GetEnumerator()
		{
            return m_items.GetEnumerator();
		}

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            // The count is taken over non-deleted items first, so the _Count written matches the
            // number of _Item entries that follow.
            int counter = 0;
            foreach (vdMappedImage curr in this)
            {
                if (!curr.Deleted)
                    counter++;
            }

            serializer.Serialize(counter, "_Count");
            foreach (vdMappedImage curr in this)
            {
                if (!curr.Deleted)
                    serializer.Serialize(curr, "_Item");
            }
        }

        /// <summary>
        /// _Item values go through AddItem so they get owner and document; any other field, and a
        /// null _Item, is handed to the backing array.
        /// </summary>
        public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "_Item" && value != null)
            {
                AddItem((vdMappedImage)value);
            }
            else return m_items.DeSerialize(deserializer, fieldname, value);

            return true;
        }


        /// <summary>
        /// The new collection has no owner; it holds clones of the non-deleted items only.
        /// </summary>
        public object Clone()
        {
            vdMappedImages img = new vdMappedImages();
            foreach (vdMappedImage curr in this)
            {
                if (!curr.Deleted)
                    img.Add(curr.Clone());
            }
            return img;
        }
		#endregion
	}

    /// <summary>
    /// One image placement. It stores the image definition, the placement matrix, an optional crop,
    /// visibility and a rendering offset, and it owns a native bound-image handle used by the
    /// renderer.
    /// </summary>
    [ComDefaultInterface(typeof(IvdMappedImage))]
	[ClassInterface(ClassInterfaceType.None)]
    [Guid("74C2BDBA-704A-447f-8B54-4E803BB06A98")]
	[ComVisible(true)]
    public sealed class vdMappedImage :vdBaseObject, IVDSerialise, ICloneable, IvdMappedImage, IBindMappedImage, IvdDeleted
	{
        #region Auto Cleanup
        /// <summary>
        /// The native bind is always released; the matrix and image references are dropped only
        /// when there is no owner.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            UpdateBinds(true);
            if (this.Owner != null) return;
            mMaterialMatrix = null;
            mMaterialImage = null;
        }
        /// <summary>
        /// The finalizer runs the same Dispose, so an item that was never disposed still releases
        /// its native bound image.
        /// </summary>
        ~vdMappedImage()
        {
            Dispose();
        }
        
        /// <summary>
        /// Losing the owner releases the native bound image.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            if (this.Owner == null)
            {
                UpdateBinds(true);
            }
        }

        /// <summary>
        /// This method returns the destination box of the image when applied to objects.
        /// eg Raster images ,section views etc
        /// </summary>
        public Box DestinationBox
        {
            get
            {
                // Without an image there is no placed extent, so an empty Box is returned.
                if (this.MaterialImage == null) return new Box();
                // The rectangle from (0,0) to (1,1/Aspect) mapped through MaterialMatrix gives the
                // placed extent; for example with a square image a matrix scaling by 2 and moving
                // by (10,5) gives (10,5)-(12,7).
                Box res = new Box(new gPoint(0, 0, 0), new gPoint(1, 1 / this.Aspect, 0));
                res.TransformBy(MaterialMatrix);
                return res;
            }
        }
        #endregion

        #region vdImageMaterial Members
        /// <summary>
        /// Starts with no image, an empty source rectangle, visible, with rendering offset 1; the
        /// matrix is created on first read.
        /// </summary>
        public vdMappedImage()
		{
		}
        /// <summary>
        /// Both values go through the property setters, so the matrix contents are taken in through
        /// CopyFrom.
        /// </summary>
        public vdMappedImage(vdImageDef materialimage, Matrix materialmatrix)
		{
			MaterialImage = materialimage;
			MaterialMatrix = materialmatrix;
		}
        public vdMappedImage(vdImageDef materialimage, Matrix materialmatrix,vdRectangle sourceRect )
        {
            MaterialImage = materialimage;
            MaterialMatrix = materialmatrix;
            SourceRectangle = sourceRect;
        }

        /// <summary>
        /// Creates a new vdMappedImage object (raster image on the table)
        /// </summary>
        /// <param name="materialimage">Reference to a vdImageDef object</param>
        /// <param name="origin">The origin of the image</param>
        /// <param name="rotation">The rotation of the image</param>
        /// <param name="scale">The image scale</param>
        /// <param name="sourceRect">The sub rectangle of the image</param>
        public vdMappedImage(vdImageDef materialimage, gPoint origin, double rotation, double scale, vdRectangle sourceRect)
        {
            // With a null image the constructor returns early, and the object keeps its defaults,
            // identity matrix included.
            if (materialimage == null) return;
            MaterialImage = materialimage;
            SourceRectangle = sourceRect;

            // Scales, then rotates, then moves to origin; for example, scale 2, rotation 0 and
            // origin (10,5) place the unit corner (1,0) at (12,5).
            Matrix mat = new Matrix();
            mat.ScaleMatrix(scale, scale, 1);
            mat.RotateZMatrix(rotation);
            mat.TranslateMatrix(origin);

            MaterialMatrix = mat;
        }

        /// <summary>
        /// Creates a new vdMappedImage object (raster image on the table)
        /// </summary>
        /// <param name="materialimage">Reference to a vdImageDef object</param>
        /// <param name="destRect">The destination rectangle of the object on Table</param>
        /// <param name="sourceRect">The sub rectangle of the image</param>
        public vdMappedImage(vdImageDef materialimage, Box destRect, vdRectangle sourceRect)
        {
            if (materialimage == null) return;
            MaterialImage = materialimage;
            SourceRectangle = sourceRect;

            Matrix mat = new Matrix();
            // Aspect is read after MaterialImage and SourceRectangle are set. Height is multiplied
            // by Aspect because the image spans y only up to 1/Aspect. For example, a 200x100
            // image (Aspect 2) in a 10x5 box gets scale (10,10), and its y extent 0.5 maps to 5.
            gPoint min = new gPoint(destRect.Min);
            double w = destRect.Width;
            double h = destRect.Height * this.Aspect;

            mat.ScaleMatrix(w, h, 1);
            mat.TranslateMatrix(min);

            MaterialMatrix = mat;
        }

        /// <summary>
        /// Creates a new vdMappedImage object (raster image on the table)
        /// </summary>
        /// <param name="materialimage">Reference to a vdImageDef object</param>
        /// <param name="origin">The origin of the image</param>
        /// <param name="rotation">The rotation of the image</param>
        /// <param name="scaleX">The image scale in x</param>
        /// <param name="scaleY">The image scale in y</param>
        /// <param name="sourceRect">The sub rectangle of the image</param>
        public vdMappedImage(vdImageDef materialimage, gPoint origin, double rotation, double scaleX, double scaleY, vdRectangle sourceRect)
        {
            if (materialimage == null) return;
            MaterialImage = materialimage;
            SourceRectangle = sourceRect;

            // The same composition as the uniform-scale constructor, but x and y scale
            // independently.
            Matrix mat = new Matrix();
            mat.ScaleMatrix(scaleX, scaleY, 1);
            mat.RotateZMatrix(rotation);
            mat.TranslateMatrix(origin);

            MaterialMatrix = mat;
        }


        /// <summary>
        /// Setting the same value does nothing. When RaiseOnBeforeModify returns false, the change
        /// is dropped; otherwise history is recorded before the field changes.
        /// </summary>
        [Browsable(false)]
        public bool Deleted
        {
            get { return mDeleted; }
            set
            {
                if (mDeleted == value) return;
                if (!RaiseOnBeforeModify("Deleted", value)) return;
                AddHistory("Deleted", value);
                mDeleted = value;
                RaiseOnAfterModify("Deleted");
            }
        }

        private bool mDeleted;
        private Matrix mMaterialMatrix;
        /// <summary>
        /// This property sets a Matrix which is used as a transformation matrix to transform
        /// the the image.
        /// </summary>
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("MaterialMatrix")]
        [GlobalizedDescription("Get/Set a Matrix used for transformations for the material(image) of the object.")]
        [ScriptSerialize]
        public Matrix MaterialMatrix
        {
            // Never returns null; a missing matrix is created as a new Matrix on read.
            get
            {
                if (mMaterialMatrix == null) mMaterialMatrix = new Matrix();
                return mMaterialMatrix;
            }
            // Unlike the other setters, it does not skip equal values. The value's contents are
            // taken into the held matrix through CopyFrom instead of storing the reference.
            set
            {
                if (!RaiseOnBeforeModify("MaterialMatrix", value)) return;
                AddHistory("MaterialMatrix", value);
                if (mMaterialMatrix == null)
                {
                    mMaterialMatrix = new Matrix();
                }
                mMaterialMatrix.CopyFrom(value);
                RaiseOnAfterModify("MaterialMatrix");
            }
        }

        private vdImageDef mMaterialImage;
        [TypeConverter(typeof(ImageDefTypeConverterNoExpand))]
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("MaterialImage")]
        [GlobalizedDescription("Get/Set a vdImageDef object(image) to be applied as material for this object.")]
        [ScriptSerialize]
        public vdImageDef MaterialImage
        {
            get { return mMaterialImage; }
            set
            {
                // The same-reference check keeps a repeated assignment from raising events or
                // recording history.
                if (mMaterialImage == value) return;
                if (!RaiseOnBeforeModify("MaterialImage", value)) return;
                AddHistory("MaterialImage", value);
                mMaterialImage = value;
                RaiseOnAfterModify("MaterialImage");
            }
        }

        /// <summary>
        /// Empty means the whole image is used, and Aspect then comes from the image size.
        /// </summary>
        private vdRectangle mImageSourceRectangle = vdRectangle.Empty;
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("SourceRectangle")]
        [GlobalizedDescription("Get/Set the sub rectangle that is used to map the image over a surface.")]
        [ScriptSerialize]
        public vdRectangle SourceRectangle
        {
            get { return mImageSourceRectangle; }
            set
            {
                // Has no equality check, so assigning the same rectangle still raises events and
                // records history.
                if (!RaiseOnBeforeModify("SourceRectangle", value)) return;
                AddHistory("SourceRectangle", value);
                mImageSourceRectangle = value;
                RaiseOnAfterModify("SourceRectangle");
            }
        }

        private double mRenderingOffset = 1;
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("RenderingOffset")]
        [GlobalizedDescription("Get/Set the rendering offset of the object in pixels.")]
        [ScriptSerialize(true)]
        public double RenderingOffset
        {
            get { return mRenderingOffset; }
            set
            {
                if (mRenderingOffset == value) return;
                if (!RaiseOnBeforeModify("RenderingOffset", value)) return;
                AddHistory("RenderingOffset", value);
                mRenderingOffset = value;
                RaiseOnAfterModify("RenderingOffset");
            }
        }

        private bool mVisible = true;
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("visibility")]
        [GlobalizedDescription("Get/Set the Visibility of the object.")]
        [ScriptSerialize(true)]
        public bool Visible
        {
            get { return mVisible; }
            set
            {
                if (mVisible == value) return;
                if (!RaiseOnBeforeModify("Visible", value)) return;
                AddHistory("Visible", value);
                mVisible = value;
                RaiseOnAfterModify("Visible");
            }
        }

        /// <summary>
        /// Null when no image is set; otherwise it is the image definition's Image.
        /// </summary>
        [Browsable(false)]
        public ImageBind ImageBind
        {
            get
            {
                if (MaterialImage == null) return null;
                return MaterialImage.Image;
            }
        }

        /// <summary>
        /// Returns false when there is no image, or when the bound lies wholly outside the placed
        /// image; a null or non-normal bound counts as overlapping.
        /// </summary>
        public bool clipbound(IBoundingBox iBound)
        {
            if (MaterialImage == null) return false;
            if (iBound == null) return true;
            Box bound = iBound.BoundingBox;
            if (!bound.IsNormal) return true;

            Box b = new Box(bound);
            Matrix mat1 = new Matrix();
            // Undoing the 1/Aspect y scale and then MaterialMatrix brings the bound into image
            // space, where the image fills (0,0)-(1,1).
            mat1.ScaleMatrix(1, 1 / this.Aspect, 1);
            mat1.Multiply(this.MaterialMatrix);
            mat1.Invert();
            b.TransformBy(mat1);

            // The 0.0001 margins treat a bound that only touches an edge of the image as outside.
            if (b.Min.x >= 0.9999 || b.Max.x <= 0.0001 || b.Max.y <= 0.0001 || b.Min.y >= 0.9999)
                return false;
            return true;
        }

        [Browsable(false)]
        public double Aspect
        {
            // Width over height of the crop, or of the whole image when the crop is empty, and 1
            // without an image; for example, a 300x150 crop gives 2.
            get
            {
                if (MaterialImage == null)
                    return 1;
                if (SourceRectangle.IsEmpty)
                    return (double)MaterialImage.Width / (double)MaterialImage.Height;
                else
                    return (double)SourceRectangle.Width / (double)SourceRectangle.Height;
            }
        }

        /// <summary>
        /// With true, the native image is deleted and the handle cleared; with false, the handle is
        /// only marked stale for GetBindPtr to rebind.
        /// </summary>
        public void UpdateBinds(bool isDisposing)
        {
            if (isDisposing)
            {
                if (BindPtr != IntPtr.Zero)
                {
                    vdgl.DeleteImage(this.BindPtr);
                }
                BindPtr = IntPtr.Zero;
                BindNeedUpdate = false;
            }
            else BindNeedUpdate = true;
        }

        private bool BindNeedUpdate = false;
        /// <summary>
        /// Only renders that implement IRenderList can bind; others get IntPtr.Zero. A live,
        /// non-stale handle is reused. Otherwise the current handle is passed to BindImage, and the
        /// handle it returns is kept.
        /// </summary>
        public IntPtr GetBindPtr(vdRender render)
        {
            IRenderList irender = (render as IRenderList);
            if (irender == null) return IntPtr.Zero;

            if (BindPtr != IntPtr.Zero && !BindNeedUpdate) return BindPtr;
            BindNeedUpdate = false;
            if (ImageBind == null)
            {
                // Without an image the bind is made with no pixel data and zero sizes.
                BindPtr = vdgl.BindImage(irender.vdContext, BindPtr, IntPtr.Zero, 0, 0, 0, 0, 0);
                return BindPtr;
            }
            Bitmap b = GetBitmap();
            if (b != null)
            {
                // Pixels are locked in the wrapper's default format for the BindImage call. The
                // byte size passed is Stride times Height, for example 4096 bytes by 100 rows
                // gives 409600. The bitmap is unlocked and disposed once bound.
                System.Drawing.Imaging.BitmapData imgData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, BitmapWrapper.DefaultPixelFormat);
                BindPtr = vdgl.BindImage(irender.vdContext, BindPtr, imgData.Scan0, imgData.Stride * imgData.Height, b.Width, b.Height,(int)ImageBind.InterpolationMode, 0);

                b.UnlockBits(imgData);
                b.Dispose();
            }
            else
            {
                // When no bitmap is obtained, the bind still keeps the image's interpolation mode
                // but carries no pixels.
                BindPtr = vdgl.BindImage(irender.vdContext, BindPtr, IntPtr.Zero, 0, 0, 0, (int)(ImageBind.InterpolationMode), 0);
            }
            return BindPtr;
        }

        /// <summary>
        /// Native handle held by this object; zero while unbound.
        /// </summary>
        private IntPtr BindPtr = IntPtr.Zero;

        /// <summary>
        /// The aspect reported by ImageBind.GetBitmap is not used here, and null is returned when
        /// there is no image.
        /// </summary>
        public Bitmap GetBitmap()
        {
            double aspect = 1;
            if (this.ImageBind == null) return null;
            Bitmap res = ImageBind.GetBitmap(this.SourceRectangle, out aspect);
            return res;
        }

		#endregion

		#region IVdTransform Members
        
        
		public void Transformby(Matrix mat)
		{
            // An identity matrix is skipped, so no modify events or history are raised for a
            // no-op.
            if (mat.IsUnitMatrix()) return;
            MaterialMatrix *= mat;
		}

		#endregion

        public bool IsTableObjectDependOn(vdPrimary table)
        {
            // True only when table is a vdImageDef and is the very image this placement uses.
            if ((table as vdImageDef) != null && MaterialImage == table) return true;
            
            return false;
        }
        /// <summary>
        /// Deleted items add nothing; otherwise the image is added, and its own dependencies are
        /// searched.
        /// </summary>
        public override void GetTableDependecies(MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            if (args.IsObjectFound) return;
            if (this.Deleted) return;
            args.AddItem(MaterialImage);
            if (MaterialImage != null) MaterialImage.GetTableDependecies(args);
        }
		#region IVDSerialise Members

        /// <summary>
        /// The clone takes this object's document, unregistered, through CopyFrom.
        /// </summary>
        public object Clone()
        {
            vdMappedImage o = new vdMappedImage();
            o.CopyFrom(this);
            return o;
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // An image from another document is replaced by a copy inserted into this document's
            // images, so the placement refers to an image of its own document.
            if (MaterialImage != null && MaterialImage.Document != Document)
            {
                MaterialImage = Document.Images.InsertCopyOf(MaterialImage);
            }
            if (MaterialImage != null)
                MaterialImage.SetDocument(document, isDocumentUnregister);
            return true;
        }
        /// <summary>
        /// Adopts the source document, unregistered, when this object has none. The image is shared
        /// unless this object has a document and the source image belongs to a different one.
        /// Matrix, crop, visibility and offset go through the setters.
        /// </summary>
        public void CopyFrom(vdMappedImage obj)
        {
            if (obj == null) return;
            if (Document == null) this.SetUnRegisterDocument(obj.Document);
            if (Document != null && obj.MaterialImage != null && obj.MaterialImage.Document != Document)
            {
                MaterialImage = Document.Images.InsertCopyOf(obj.MaterialImage);
            }
            else MaterialImage = obj.MaterialImage;
            MaterialMatrix = obj.MaterialMatrix;
            SourceRectangle = obj.SourceRectangle;
            Visible = obj.Visible;
            RenderingOffset = obj.RenderingOffset;
        }
        public override string ToString()
        {
            if (this.MaterialImage != null) return MaterialImage.ToString();
            return base.ToString();
        }
        public override void Serialize(Serializer serializer)
        {
            // Writes backing fields, so a matrix that was never read is written as null rather
            // than as an identity.
            serializer.Serialize(mMaterialMatrix, "MaterialMatrix");
            serializer.Serialize(mMaterialImage, "MaterialImage");
            serializer.Serialize(mImageSourceRectangle, "SourceRectangle");
            serializer.Serialize(Visible, "Visible");
            serializer.Serialize(mRenderingOffset, "RenderingOffset");
        }
        /// <summary>
        /// Values go straight into the backing fields, bypassing modify events and history; unknown
        /// field names return false.
        /// </summary>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "MaterialMatrix")
                mMaterialMatrix = (Matrix)value;
            else if (fieldname == "MaterialImage")
                mMaterialImage = (vdImageDef)value;
            else if (fieldname == "SourceRectangle")
                mImageSourceRectangle = (vdRectangle)value;
            else if (fieldname == "Visible")
                mVisible = (bool)value;
            else if (fieldname == "RenderingOffset")
                mRenderingOffset = (double)value;
            else return false;
            return true;
        }
		#endregion
	}
}
