/*
 * Switches the active layout's render mode or view direction from a command name, and asks for the
 * name when IsObjectUser accepts the argument. VROT and VCROT hand over to the dynamic rotation of
 * ActionUtility and report its status. A render mode name only changes Document.RenderMode. A view
 * name builds a matrix with SetToViewDirection, sets it as World2ViewMatrix and zooms to extents.
 * Both of those paths end with a redraw and RaiseActionEnd.
 */
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>
        /// Sets the view or the render mode of the active layout by name: VTOP, VBOTTOM, VFRONT,
        /// VBACK, VLEFT, VRIGHT, VISE, VISW, VINE, VINW (isometric), VWORLD; VROT and VCROT (continuous)
        /// turn it with the mouse until Escape; WIRE2D, WIRE, HIDE, SHADE, SHADEON, RENDER, RENDERON
        /// (asked when null). False for another name.
        /// </summary>
        public bool View3D(object mode)
        {
            if (Document == null || Document.ActiveLayOut == null) return false;
            // A true return from RaiseActionStart stops the command before anything is asked for
            // or changed.
            if (Document.RaiseActionStart("View3D")) return false;
            if (IsObjectUser(mode))
            {
                Prompt("View [VTOP/VBOTTOM/VFRONT/VBACK/VLEFT/VRIGHT/VISE/VISW/VINE/VINW/VWORLD/VROT/VCROT] or mode [WIRE2D/WIRE/HIDE/SHADE/SHADEON/RENDER/RENDERON]:");
                mode = Document.ActionUtility.getUserString();
                Prompt(null);
            }
            // A null or non-string mode becomes an empty name, and case and surrounding spaces are
            // ignored, so " vtop " selects VTOP while an empty name matches nothing.
            string name = (mode as string ?? "").Trim().ToUpperInvariant();
            if (name == "VROT" || name == "VCROT")
            {
                // Only VCROT passes true, which keeps the view turning by the last move while no
                // button is down.
                StatusCode code = Document.ActionUtility.getUserDynamicRotEx(name == "VCROT");
                Document.RaiseActionEnd("View3D");
                return code == StatusCode.Success;
            }
            Vector dir = null;
            vdRender.Mode renderMode = Document.RenderMode;
            // isMode starts true and only the default case clears it, so one switch tells render
            // names from the others.
            bool isMode = true;
            switch (name)
            {
                case "WIRE2D": renderMode = vdRender.Mode.Wire2d; break;
                case "WIRE": renderMode = vdRender.Mode.Wire3d; break;
                case "HIDE": renderMode = vdRender.Mode.Hide; break;
                case "SHADE": renderMode = vdRender.Mode.Shade; break;
                case "SHADEON": renderMode = vdRender.Mode.ShadeOn; break;
                case "RENDER": renderMode = vdRender.Mode.Render; break;
                case "RENDERON": renderMode = vdRender.Mode.RenderOn; break;
                default: isMode = false; break;
            }
            if (!isMode)
            {
                switch (name)
                {
                    case "VTOP": case "VWORLD": dir = new Vector(0, 0, 1); break;
                    case "VBOTTOM": dir = new Vector(0, 0, -1); break;
                    case "VFRONT": dir = new Vector(0, -1, 0); break;
                    case "VBACK": dir = new Vector(0, 1, 0); break;
                    case "VLEFT": dir = new Vector(-1, 0, 0); break;
                    case "VRIGHT": dir = new Vector(1, 0, 0); break;
                    // The isometric names use diagonal directions with a positive z part; for
                    // example, VISE passes (1, -1, 1).
                    case "VISE": dir = new Vector(1, -1, 1); break;
                    case "VISW": dir = new Vector(-1, -1, 1); break;
                    case "VINE": dir = new Vector(1, 1, 1); break;
                    case "VINW": dir = new Vector(-1, 1, 1); break;
                    default: return false;
                }
            }
            if (isMode) Document.RenderMode = renderMode;
            else
            {
                Matrix m = new Matrix();
                m.SetToViewDirection(dir, 0.0);
                Document.World2ViewMatrix = m;
                // Zooming to extents after setting the new matrix refits the drawing to the
                // changed direction.
                Document.ZoomExtents();
            }
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("View3D");
            return true;
        }
    }
}
