namespace MiviTro.Render
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using MiviTro.Geometry;

    #region public interface IRenderViewProperties
    /// <summary>
    /// Please refer to the IntelliCAD SDK for additional documentation.
    /// </summary>
    [Guid("9D59982C-BE37-4e57-B86D-FFBBECA9C9E6")]
    [ComVisible(true)]
    public interface IvdRenderViewProperties
    {
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Matrix CurrentMatrix { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Matrix View2Worldmatrix { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Matrix Pixel2ViewMatrix { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Matrix View2PixelMatrix { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Matrix World2Pixelmatrix { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Point UpperLeft { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        int Height { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        int Width { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        gPoint ViewCenter { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        Vector ViewDir { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        double ViewSize { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        double PixelSize { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        double LensAngle { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        double FocalLength { get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        bool IsPerspectiveModeOn{ get;}
        /// <summary>
        /// Please refer to the IntelliCAD SDK for additional documentation.
        /// </summary>
        double TwistAngle{ get;}
        /// <summary>
        /// The clip bounds that go with the view matrices above, as an object whose Xmin, Xmax,
        /// Ymin and Ymax give the limits of the clipping planes.
        /// </summary>
        ClipLineObj ClipBounds { get;}
    }
    #endregion
}
