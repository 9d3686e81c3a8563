using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using System;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Interface for vdBlock
	/// </summary>
    [ComVisibleAttribute(true), Guid("989BBE1D-6E33-4F51-A97D-66B6DA5D0EDF")]
    public interface IvdBlock : IvdPrimary
    {
        /// <summary>
        /// Determines whether [contains] [the specified type].
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if [contains] [the specified type]; otherwise, <c>false</c>.
        /// </returns>
        bool Contains(Type type);

        /// <summary>
        /// Gets the <see cref="MiviTro.Professional.vdCollections.vdEntities"/> of the vdBlock.
        /// </summary>
        /// <value>
        /// The entities.
        /// </value>
        vdEntities Entities { get; }

        /// <summary>
        /// Gets the external reference vdDocument.
        /// </summary>
        /// <value>
        /// The external reference.
        /// </value>
        vdDocument ExternalReference { get; }

        /// <summary>
        /// Gets or sets the external reference path
        /// </summary>
        /// <value>
        /// The external reference path.
        /// </value>
        string ExternalReferencePath { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is a vdBlock is external reference.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is xref; otherwise, <c>false</c>.
        /// </value>
        bool IsXref { get;}

        /// <summary>
        /// Matches the properties, with exception to <see cref="MiviTro.Professional.vdCollections.vdEntities"/>.
        /// </summary>
        /// <param name="_from">From.</param>
        /// <param name="thisdocument">The thisdocument.</param>
        bool MatchPropertiesWithoutEntities(vdPrimary _from, vdDocument thisdocument);
        /// <summary>
        /// Gets or sets the name of the vdBlock.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the origin vdBlock.
        /// </summary>
        /// <value>
        /// The origin.
        /// </value>
        gPoint Origin { get; set; }
        /// <summary>
        /// Converts the vdBlock to a real vdDocument.
        /// </summary>
        vdDocument ToDocument();
        /// <summary>
        /// Controls whether the block is listed in the forms and dialogs that show blocks.
        /// </summary>
        bool VisibleOnForms { get; set; }


        /// <summary>
        /// True while the external reference is attached but its drawing is not loaded. This only
        /// has meaning when IsXref is true, and the block's entities should not be relied on while
        /// it is set.
        /// </summary>
        bool IsXrefUnloaded { get; set; }

        /// <summary>
        /// Attributes the sync.
        /// </summary>
        bool AttributeSync();

        /// <summary>
        /// Binds the Xref into the document. This has effect only for Attached xrefs.
        /// </summary>
        bool Bind();

        /// <summary>
        /// Gets or sets the ins units.
        /// </summary>
        /// <value>
        /// The ins units.
        /// </value>
        vdDocument.InsUnitsEnum InsUnits { get; set; }

        /// <summary>
        /// Gets the ins unit scale.
        /// </summary>
        /// <value>
        /// The ins unit scale.
        /// </value>
        double InsUnitScale { get; }

        /// <summary>
        /// Gets the number of vdFigures references this vdBlock.
        /// </summary>
        /// <param name="ignoreDeleted">if set to <c>true</c> ignores the deleted vdFigures.</param>
        int GetNumReferences(bool ignoreDeleted);
    }
}
