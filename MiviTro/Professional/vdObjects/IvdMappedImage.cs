using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Interface for vdMappedImage
    /// </summary>
    [ComVisibleAttribute(true), Guid("21658D84-E443-4f1c-99D1-CD0C72AD6F1C")]
    public interface IvdMappedImage : IvdBaseObject, IBaseObject, IvdDeleted
    {
        /// <summary>
        /// Gets or sets the source <see cref="vdRectangle"/> of the <see cref="vdImageDef"/>, aka MaterialImage.
        /// </summary>
        /// <value>
        /// The source rectangle.
        /// </value>
        vdRectangle SourceRectangle { get; set; }

        /// <summary>
        /// Gets or sets the MaterialImage of the vdMappedImage.
        /// </summary>
        /// <value>
        /// The material image.
        /// </value>
        vdImageDef MaterialImage { get; set; }

        /// <summary>
        /// Gets or sets the matrix that describes the MaterialImage size and position.
        /// </summary>
        /// <value>
        /// The material matrix.
        /// </value>
        Matrix MaterialMatrix { get; set; }

        /// <summary>
        /// Copies the specified object.
        /// </summary>
        /// <param name="obj">The object to be copied.</param>
        void CopyFrom(vdMappedImage obj);

        /// <summary>
        /// Transformby the specified matrix.
        /// </summary>
        /// <param name="mat">The mat.</param>
        void Transformby(Matrix mat);

        /// <summary>
        /// Gets the aspect ratio between the MaterialImage and the image transform.
        /// </summary>
        /// <value>
        /// The aspect.
        /// </value>
        double Aspect { get; }

        /// <summary>
        /// Tests the mapped image against the given bounding box and returns whether it is clipped
        /// by that bound. The box is passed through the IBoundingBox interface, so any object that
        /// supplies one can be used as the clip boundary.
        /// </summary>
        bool clipbound(IBoundingBox iBound);

        /// <summary>
        /// Gets or sets a value indicating whether mapped image is visible or not.
        /// </summary>
        /// <value> true if vdMappedImage is visible, otherwise false</value>
        bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the rendering offset.
        /// </summary>
        /// <value>
        /// The rendering offset.
        /// </value>
        double RenderingOffset { get; set; }
    }
}
