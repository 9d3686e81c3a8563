/*
 * Declares a COM-visible, read-only view of an action's state. It exposes mouse and reference
 * positions both as System.Drawing points and as gPoint values, whether the action waits for the
 * user or for a point, and its value and value type. It also gives the id, the current object snap
 * and the render.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using System.Drawing;

namespace MiviTro.Actions
{
    /// <summary>
    /// Interface for BaseAction class.
    /// </summary>
	[ComVisible(true)]
    [Guid("8000B736-8AD7-470c-9534-4FCA1403AA76")]
    public interface IBaseAction
    {
        Point GdiMouseLocation { get; }
        Point GdiMousePos { get; }
		Point GdiReferencePoint { get; }
        int Id { get; }
        gPoint MouseLocation { get; }
        gPoint OrthoPoint { get; }
        gPoint OsnapOrthoMouseLocation { get; }
        gPoint ReferencePoint { get; }
        bool UserWaiting { get; }
        object Value { get; }
        bool WaitingPoint { get; }
		vdRender GetRender();
        BaseAction.valueType ValueTypeProp { get; }
        OsnapPoint CurrentOsnap { get; }
	}
}
