/*
 * Declares a read-only COM-visible argument set. It holds the tables for layers, blocks, dimension
 * styles, line types, text styles, image definitions and hatch patterns, plus an object-typed
 * BreakOnObject and an IsObjectFound flag. Every member is get-only, so nothing can be assigned
 * through this interface.
 */
using System;
using MiviTro.Professional.vdCollections;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    [ComVisible(true)]
    [Guid("2583BF3C-C80F-4f05-82C2-860864436525")]
    public interface IvdTableDependeciesArgs
    {
        object BreakOnObject
        {
            get;
        }

        vdLayers Layers
        {
            get;
        }

        vdBlocks Blocks
        {
            get;
        }

        vdDimstyles DimStyles
        {
            get;
        }

        vdLineTypes LineTypes
        {
            get;
        }

        vdTextstyles TextStyles
        {
            get;
        }

        vdImages ImageDefs
        {
            get;
        }

        vdHatchPatterns HatchPatterns
        {
            get;
        }

        bool IsObjectFound
        {
            get;
        }
    }
}
