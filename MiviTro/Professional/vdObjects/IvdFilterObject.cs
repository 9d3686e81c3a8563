using System.Runtime.InteropServices;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines the LayersFilter properties.
    /// </summary>
    [ComVisibleAttribute(true), Guid("9FD0C8A4-6B2A-4DC9-AC87-35B69AF1B0DD")]
    public interface IvdFilterObject
    {
        /// <summary>
        /// Gets a collection of strings that contains the filtered blocks.
        /// </summary>
        /// <value>
        /// The blocks.
        /// </value>
        StringArray Blocks { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered dimstyles.
        /// </summary>
        /// <value>
        /// The dim styles.
        /// </value>
        StringArray DimStyles { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered texts.
        /// </summary>
        /// <value>
        /// The labels.
        /// </value>
        StringArray Labels { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered layers.
        /// </summary>
        /// <value>
        /// The layers.
        /// </value>
        StringArray Layers { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered layouts.
        /// </summary>
        /// <value>
        /// The lay outs.
        /// </value>
        StringArray LayOuts { get; }
        /// <summary>
        /// Test if the vdFigure matches the current filter.
        /// </summary>
        /// <param name="obj">vdFigure </param>
        /// <returns>True if vdFigure matches the current filter</returns>
        bool Matches(vdFigure obj);

        /// <summary>
        /// Gets or sets a value indicating whether [nested objects].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [nested objects]; otherwise, <c>false</c>.
        /// </value>
        bool NestedObjects { get; set; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered pen colors.
        /// </summary>
        /// <value>
        /// The pen colors.
        /// </value>
        StringArray PenColors { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered line types.
        /// </summary>
        /// <value>
        /// The pen styles.
        /// </value>
        StringArray PenStyles { get; }

        /// <summary>
        /// Gets a collection of strings that contains the filtered text styles.
        /// </summary>
        /// <value>
        /// The text styles.
        /// </value>
        StringArray TextStyles { get; }
        /// <summary>
        /// Gets a collection of strings that contains the types.
        /// </summary>
        /// <value>
        /// The types.
        /// </value>
        StringArray Types { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible]; otherwise, <c>false</c>.
        /// </value>
        short Visible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [Deleted].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Deleted]; otherwise, <c>false</c>.
        /// </value>
        short Deleted { get; set; }

        /// <summary>
        /// Gets a collection of strings that contains the internal Ids.
        /// </summary>
        /// <value>
        /// The x properties.
        /// </value>
        StringArray XProperties { get; }
    }
}
