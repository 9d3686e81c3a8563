/*
 * Extends the layout contract with members for a layout split into several viewports. These are a
 * read-only viewport count, a settable active viewport id, a split style, a split window size, a
 * border width, and an int indexer that returns a vdViewport.
 */
using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using MiviTro.Actions;
using System.Runtime.InteropServices;
using Win32Types;

namespace MiviTro.Professional.vdPrimaries
{
    [ComVisible(true)]
    [Guid("E401DD05-0CC0-4488-8221-C83B10567290")]
    public interface IvdLayoutSplit : IvdLayout
    {
        int NumViewPorts
        {
            get;
        }

        int ActiveViewPortId
        {
            get;
            set;
        }

        vdLayoutSplit.SplitStyleEnum SplitStyle
        {
            get;
            set;
        }

        double SplitWindowSize
        {
            get;
            set;
        }

        vdViewport this[int index] { get; }
        int SplitBorderWidth { get; set; }
    }
}
