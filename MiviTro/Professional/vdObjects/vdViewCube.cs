/*
 * Holds the view cube settings (size, corner, opacity and which parts show) and copies them onto a
 * vdScreenCube3D that does the drawing. The screen cube is created on the first read of screencube
 * once a document is set, and Apply copies all four settings onto it at that point. Each property
 * setter then calls Apply again, so settings made before the cube exists are kept in fields and
 * applied later. ViewRect and ContainsMouse get the cube's pixel area from the screen cube through
 * a render. Serialize and DeSerialize handle only the four settings; the screen cube itself is not
 * saved.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// CubeSide shares the value 0 with Cube, so the two names compare equal; Compass is 1.
    /// </summary>
    [ComVisible(true)]
    public enum CubePickItemTypeFlag : int
    {
        Cube = 0,
        Compass = 1,
        CubeSide = Cube,
    }

    /// <summary>
    /// Click data for the cube: pick id and item type, render view, pick vector and a default
    /// calculated view. Cancel is the only member that can be set.
    /// </summary>
    [ComVisible(true), Guid("1F9CFE35-F24B-48a8-8027-2CDE0EE67071")]
    public interface IViewCubeClickArgs
    {
        vdViewCube sender { get; }
        int PickId { get; }
        CubePickItemTypeFlag PickItemType { get; }
        IvdRenderingView Renderview { get; }
        Vector PickVector { get; }
        vdView DefaultCalculatedView { get; }
        bool Cancel { get; set; }
    }
}

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// The 3D cube and compass in a corner of the view that show the view direction and turn the view when clicked.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D3F7A2C9-1B84-4E56-9F0D-8C2E6A4B7D15"), ComDefaultInterface(typeof(IvdViewCube))]
    public class vdViewCube : vdBaseObject, IvdViewCube
    {
        public enum CubeSize
        {
            Small = 0,
            Normal = 1,
            Large = 2,
        }
        /// <summary>
        /// Apply maps each corner to the matching vdScreenBlock.LocationFlag.
        /// </summary>
        public enum CubeLocationFlag
        {
            RightTop = 0,
            LeftTop = 1,
            RightBottom = 2,
            LeftBottom = 3,
        }
        /// <summary>
        /// CubeAndCompass equals Cube | Compass (1 | 2 = 3); Apply tests each bit separately.
        /// </summary>
        [Flags]
        public enum ViewCubeDisplayFlags
        {
            None = 0,
            Cube = 1,
            Compass = 2,
            CubeAndCompass = 3,
        }

        CubeSize mSize = CubeSize.Normal;
        CubeLocationFlag mLocation = CubeLocationFlag.RightTop;
        /// <summary>
        /// Starts at 127, about half of the 0 to 255 range.
        /// </summary>
        byte mOpacity = 127;
        /// <summary>
        /// Defaults to None, so Apply sets the screen cube to not visible until Display is changed.
        /// </summary>
        ViewCubeDisplayFlags mDisplay = ViewCubeDisplayFlags.None;
        /// <summary>
        /// Stays null until screencube is read with a document set; it is released in Dispose.
        /// </summary>
        vdScreenCube3D mScreenCube = null;

        public vdViewCube()
        {
        }
        /// <summary>
        /// The screen cube is not made here; that waits for the first read of screencube.
        /// </summary>
        public vdViewCube(vdDocument document) : this()
        {
            SetUnRegisterDocument(document);
        }

        /// <summary>The screen block that draws the cube; made for the document when first asked.</summary>
        internal vdScreenCube3D screencube
        {
            get
            {
                // Without a document nothing is created and null is returned, so callers must
                // check for null.
                if (mScreenCube == null && Document != null)
                {
                    mScreenCube = new vdScreenCube3D(Document);
                    // Gives the new screen cube the stored settings; setters called before this
                    // only stored fields.
                    Apply();
                }
                return mScreenCube;
            }
        }
        void Apply()
        {
            // the view is drawn again, so a setting changed (as in the property grid) shows
            if (Document != null) Document.Invalidate();
            // Before the screen cube exists, only the fields hold the settings, although the
            // document is still invalidated above.
            if (mScreenCube == null) return;
            mScreenCube.Size = mSize;
            mScreenCube.AlphaBlending = mOpacity;
            // The whole block is hidden only for None; any other flags make it visible, and the
            // checks below pick the parts.
            mScreenCube.Visible = mDisplay != ViewCubeDisplayFlags.None;
            // Values not listed, including RightTop, fall through to RightTop.
            switch (mLocation)
            {
                case CubeLocationFlag.LeftTop: mScreenCube.Location = vdScreenBlock.LocationFlag.LeftTop; break;
                case CubeLocationFlag.RightBottom: mScreenCube.Location = vdScreenBlock.LocationFlag.RightBottom; break;
                case CubeLocationFlag.LeftBottom: mScreenCube.Location = vdScreenBlock.LocationFlag.LeftBottom; break;
                default: mScreenCube.Location = vdScreenBlock.LocationFlag.RightTop; break;
            }
            // Each part follows its own bit. For example, Display = Compass (2) gives 2 & 1 = 0,
            // so the cube is Invisible, and 2 & 2 = 2, so the compass is Visible. Either part may
            // be null, hence the checks.
            if (mScreenCube.Cube != null)
                mScreenCube.Cube.visibility = (mDisplay & ViewCubeDisplayFlags.Cube) != 0 ? vdFigure.VisibilityEnum.Visible : vdFigure.VisibilityEnum.Invisible;
            if (mScreenCube.Compass != null)
                mScreenCube.Compass.visibility = (mDisplay & ViewCubeDisplayFlags.Compass) != 0 ? vdFigure.VisibilityEnum.Visible : vdFigure.VisibilityEnum.Invisible;
        }

        public CubeSize Size
        {
            get { return mSize; }
            // Each setter stores the value and then calls Apply, which also invalidates the
            // document; an unchanged value is not skipped.
            set { mSize = value; Apply(); }
        }
        public CubeLocationFlag Location
        {
            get { return mLocation; }
            set { mLocation = value; Apply(); }
        }
        /// <summary>0 transparent to 255 opaque.</summary>
        public byte Opacity
        {
            get { return mOpacity; }
            set { mOpacity = value; Apply(); }
        }
        /// <summary>Which parts are shown; None hides the cube.</summary>
        public ViewCubeDisplayFlags Display
        {
            get { return mDisplay; }
            set { mDisplay = value; Apply(); }
        }
        /// <summary>The pixel area of the cube in the active view, from the view's upper left corner; empty when the cube is not shown.</summary>
        public System.Drawing.Rectangle ViewRect
        {
            get
            {
                // Reading screencube may create the screen cube and run Apply.
                vdScreenCube3D sc = screencube;
                if (sc == null || !sc.IsBlockVisible()) return System.Drawing.Rectangle.Empty;
                vdRender r = sc.GetRender();
                // Prefers the screen cube's own render, and falls back to the document's active
                // render.
                if (r == null && Document != null) r = Document.ActiveRender;
                if (r == null) return System.Drawing.Rectangle.Empty;
                System.Drawing.Rectangle a = sc.GetArea(r);
                // Shifts the area by minus UpperLeft so it is relative to the view's corner. For
                // example, (410, 20) with UpperLeft (10, 0) becomes (400, 20).
                a.Offset(-r.UpperLeft.X, -r.UpperLeft.Y);
                return a;
            }
        }
        /// <summary>True when the pixel x, y of the active view lies on the cube.</summary>
        public bool ContainsMouse(int x, int y)
        {
            vdScreenCube3D sc = screencube;
            if (sc == null || !sc.IsBlockVisible()) return false;
            vdRender r = sc.GetRender();
            // Unlike ViewRect, the fallback here also requires an active layout.
            if (r == null && Document != null && Document.ActiveLayOut != null) r = Document.ActiveRender;
            if (r == null) return false;
            // The point is tested directly against GetArea's rectangle, without the UpperLeft
            // shift that ViewRect applies.
            return sc.GetArea(r).Contains(x, y);
        }

        public override void Dispose()
        {
            // Clearing the field means a later read of screencube makes a new screen cube if a
            // document is still set.
            if (mScreenCube != null) mScreenCube.Dispose();
            mScreenCube = null;
            base.Dispose();
        }

        public override void Serialize(Serializer serializer)
        {
            // Writes only the four settings, each under the name that DeSerialize matches.
            base.Serialize(serializer);
            serializer.Serialize(mSize, "Size");
            serializer.Serialize(mLocation, "Location");
            serializer.Serialize(mOpacity, "Opacity");
            serializer.Serialize(mDisplay, "Display");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base gets each field first.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            // Fields are set directly without Apply; a screen cube made later takes them when
            // screencube runs Apply. Names not handled here return false.
            if (fieldname == "Size") mSize = (CubeSize)value;
            else if (fieldname == "Location") mLocation = (CubeLocationFlag)value;
            else if (fieldname == "Opacity") mOpacity = (byte)value;
            else if (fieldname == "Display") mDisplay = (ViewCubeDisplayFlags)value;
            else return false;
            return true;
        }
    }
}
