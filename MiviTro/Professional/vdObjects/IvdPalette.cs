using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// An interface that defines the palette object. 
    /// </summary>
    /// <remarks>
    /// The IvdPalette object (low-level) should only be used with the vdSetImpliedDocument 
    /// interface or with other low-level implementations. So, the IUVdPalette object should
    /// be used for Windows Forms project.
    /// </remarks>
    [ComVisibleAttribute(true), Guid("5E7A687E-0F04-4FC8-9245-D376E547A91C")]
    public interface IvdPalette : IvdBaseObject, IBaseObject, IEnumerable
    {
        /// <summary>
        /// Adds the item to the vdExtendedPalette.
        /// </summary>
        /// <param name="item">The item.</param>
        void AddItem(vdColor item);
        /// <summary>
        /// Adds the <see cref="Color"/> KnownColor item. Converturs any System.Color to vdColor and adds the color to the vdPalette
        /// </summary>
        /// <param name="value">The value.</param>
        void AddSystemColorItem(Color value);
        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        /// <value>
        /// The background.
        /// </value>
        Color Background { get; set; }
        /// <summary>
        /// Gets the number of items.
        /// </summary>
        /// <value>
        /// The number of items.
        /// </value>
        int Count { get; }
        /// <summary>
        /// Gets or sets the forground color.
        /// </summary>
        /// <value>
        /// The forground.
        /// </value>
        Color Forground { get; set; }
        /// <summary>
        /// Removes all items.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Sets background color and fixes forground color depending on the backgound color.
        /// </summary>
        /// <param name="incolor">The background color.</param>
        void SetBkColorFixForground(Color incolor);
        /// <summary>
        /// Sets the default.
        /// </summary>
        void SetDefault();
        /// <summary>
        /// returns the color at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        vdColor this[int index] { get; }
        /// <summary>
        /// Sets the forground color and fixes the forground color depending on the background color
        /// </summary>
        /// <param name="incolor">The color.</param>
        void SetForgroundFixBkColor(Color incolor);
    }
}
