using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using System;


namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// vdPrimary Interface.
    /// </summary>
    [ComVisibleAttribute(true), Guid("B32BFC2F-2528-4c57-8FA4-60534533F860")]
    public interface IvdPrimary : IvdObject
    {
        /// <summary>
        /// Clones the specified thisdocument.
        /// </summary>
        /// <param name="thisdocument">The thisdocument.</param>
        vdPrimary Clone(vdDocument thisdocument);

        /// <summary>
        /// Gets or sets a value indicating whether [deleted].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [deleted]; otherwise, <c>false</c>.
        /// </value>
        bool Deleted { get; set;}

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; set; }

        /// <summary>
        /// Matches the vdPrimary properties. 
        /// </summary>
        /// <param name="from">A vdPrimary object to be matched.</param>
        /// <param name="thisdocument">The document to use when matching e.g. if the vdPrimary and the DimBlock is internal then you should use the same document when setting the document.</param>
        void MatchProperties(vdPrimary from, vdDocument thisdocument);

        /// <summary>
        /// Method is used by the vdDocument when setting the target document.
        /// </summary>
        bool setDocumentDefaults();

        /// <summary>
        /// Updates a this vdPrimary object. 
        /// </summary>
        void Update();

        /// <summary>
        /// Gets an instance of the <see cref="MiviTro.Professional.vdCollections.vdXProperties"/>.
        /// </summary>
        /// <value>
        /// The x properties.
        /// </value>
        vdXProperties XProperties { get; }

        /// <summary>
        /// Gets a Reference of the <see cref="MiviTro.Professional.vdCollections.vdXProperties"/>.
        /// </summary>
        /// <value>
        /// The x properties reference.
        /// </value>
        vdXProperties XPropertiesRef { get; }
    }
}
