using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Base change Interface
    /// </summary>
    [ComVisibleAttribute(true), Guid("FC223D5F-3064-47F7-8572-D3625633A714")]
    public interface IvdXProperty : IvdBaseObject, IBaseObject
    {
        /// <summary>
        /// Gets or sets a value indicating whether [deleted].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [deleted]; otherwise, <c>false</c>.
        /// </value>
        bool Deleted { get; set; }
        /// <summary>
        /// Gets or sets an identifier of XProperty.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the object value.
        /// </summary>
        /// <value>
        /// The prop value.
        /// </value>
        object PropValue { get; set; }
        /// <summary>
        /// <see cref="MiviTro.Geometry.Matrix"/>
        /// </summary>
        /// <param name="mat">One of <see cref="MiviTro.Geometry.Matrix"/> generators</param>
        void Transformby(Matrix mat);
        /// <summary>
        /// Gets or sets the transformation type.
        /// </summary>
        /// <value>
        /// The type of the transformation.
        /// </value>
        vdXProperty.TransformationType TransformID { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [visible on forms].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible on forms]; otherwise, <c>false</c>.
        /// </value>
        bool VisibleOnForms { get; set; }
    }
}
