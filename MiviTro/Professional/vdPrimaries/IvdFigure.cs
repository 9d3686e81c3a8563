using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Serialize;
using System;


namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// vdFigure Interface.
    /// </summary>
    [ComVisibleAttribute(true), Guid("6E086475-EE85-4128-8DDF-C23041C6055E")]
    public interface IvdFigure : IvdPrimary
    {
        /// <summary>
        /// Gets the BoundingBox of a vdFigure.
        /// </summary>
        /// <returns>
        /// 	<see cref="MiviTro.Geometry.Box"/>
        /// </returns>
        Box BoundingBox { get;}

        /// <summary>
        /// Draws the vdFigure to the given vdRender object. <see cref="MiviTro.Render.vdRender"/>.
        /// </summary>
        /// <param name="render">vdRender object</param>
        vdRender.DrawStatus Draw(vdRender render);
        
        /// <summary>
        /// Draws the vdFigure's grips.
        /// </summary>
        /// <param name="render">The render.</param>
        void DrawGrips(vdRender render);

        /// <summary>
        /// Gets a <see cref="MiviTro.Geometry.Matrix"/> class representing the extended coordinate system of the vdFigure.
        /// </summary>
        /// <value>
        /// The ECS matrix.
        /// </value>
        Matrix ECSMatrix { get; }

        /// <summary>
        /// Explodes the vdFigure
        /// </summary>
        /// <returns>
        ///     An instance of <see cref="MiviTro.Professional.vdCollections.vdEntities"/> object.
        /// </returns>
        vdEntities Explode();

        /// <summary>
        /// Gets the grip points.
        /// </summary>
        /// <returns>
        /// 	<see cref="MiviTro.Geometry.gPoints"/>
        /// </returns>
        gPoints GetGripPoints();

        /// <summary>
        /// Determines whether the specified object to world matrix has osnap points.
        /// </summary>
        /// <param name="object2viewcs">The object2viewcs.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="pickPoi">The pick poi.</param>
        /// <param name="LastPoi">The last poi.</param>
        /// <param name="SegCount">The seg count.</param>
        /// <param name="osnaps">The osnaps.</param>
        /// <returns>
        ///   <c>true</c> if the specified object2viewcs osnaps; otherwise, <c>false</c>.
        /// </returns>
        bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps);
        
        /// <summary>
        /// <see cref="MiviTro.Geometry.gPoints"/> containing vdEntities with which vdFigure intersects.
        /// </summary>
        /// <param name="pEntity">A <see cref="MiviTro.Professional.vdPrimaries.vdFigure"/> object</param>
        /// <param name="intersectOption">One of <see cref="MiviTro.Professional.Constants.VdConstInters"/> constants</param>
        /// <param name="intPoints">A list of <see cref="MiviTro.Geometry.gPoints"/>, containing one vdFigure from the <see cref="MiviTro.Professional.vdCollections.vdEntities"/> collection.</param>
        bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints);

        /// <summary>
        /// Called by MiviTro Framework to Invalidate vdFigure.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Defines if the vdFigure is visible or not.
        /// </summary>
        /// <returns>true if visible</returns>
        bool IsVisible();

        /// <summary>
        /// Gets or sets the <see cref="MiviTro.Professional.vdPrimaries.vdLayer"/> of the vdFigure.
        /// </summary>
        /// <value>
        /// The <see cref="MiviTro.Professional.vdPrimaries.vdLayer"/>.
        /// </value>
        vdLayer Layer { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="MiviTro.Professional.vdPrimaries.vdLineType"/> of the vdFigure.
        /// </summary>
        /// <value>
        /// The <see cref="MiviTro.Professional.vdPrimaries.vdLineType"/>.
        /// </value>
        vdLineType LineType { get; set; }

        /// <summary>
        /// Gets or sets the line type scale.
        /// </summary>
        /// <value>
        /// The line type scale.
        /// </value>
        double LineTypeScale { get; set; }

        /// <summary>
        /// Gets or sets the <strong>LineWeight</strong> of the vdFigure.
        /// </summary>
        /// <value>
        /// The <strong>LineWeight</strong>.
        /// </value>
        VdConstLineWeight LineWeight { get; set; }

        /// <summary>
        /// Moves one or more grip points to a new location
        /// </summary>
        /// <param name="Indexes">A set of int.</param>
        /// <param name="dx">The move value in x axes.</param>
        /// <param name="dy">The move value in y axes.</param>
        /// <param name="dz">The move value in z axes.</param>
        void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz);

        /// <summary>
        /// Gets or sets the <see cref="MiviTro.Professional.vdObjects.vdColor">PenColor</see>
        /// of the vdFigure.
        /// </summary>
        /// <value>
        /// The <see cref="MiviTro.Professional.vdObjects.vdColor" />.
        /// </value>
        vdColor PenColor { get; set; }

        /// <summary>
        /// Gets or sets the width of the pen.
        /// </summary>
        /// <value>
        /// The width of the pen.
        /// </value>
        double PenWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show grips].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show grips]; otherwise, <c>false</c>.
        /// </value>
        bool ShowGrips { get; set; }

        /// <summary>
        /// Gets or sets the ToolTip of the vdFigure.
        /// </summary>
        /// <value>
        /// The tool tip.
        /// </value>
        string ToolTip { get; set; }

        /// <summary>
        /// <see cref="MiviTro.Geometry.Matrix"/>
        /// </summary>
        /// <param name="mat">One of <see cref="MiviTro.Geometry.Matrix"/> generators</param>
        void Transformby(Matrix mat);

        /// <summary>
        /// Gets or sets the url of the vdFigure.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        string URL { get; set; }

        /// <summary>
        /// Gets or sets the visibility of a vdFigure.
        /// <seealso cref="MiviTro.Professional.vdPrimaries.vdFigure.VisibilityEnum"/>
        /// </summary>
        /// <value>
        /// The visibility.
        /// </value>
        vdFigure.VisibilityEnum visibility { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        bool HighLight { get; set; }

        /// <summary>
        /// Gets a value indicating whether the vdFigure is visible inside the given section.
        /// </summary>
        /// <param name="object2World">The ECS transformation matrix to WCS.</param>
        /// <returns>true if the vdFigure is visible.</returns>
        bool Is3dSectionVisible(Matrix object2World);

        /// <summary>
        /// Gets or sets the draw3 D flag.
        /// </summary>
        /// <value>
        /// The draw3 D flag.
        /// </value>
        Draw3DFlagEnum Draw3DFlag { get; set; }

        /// <summary>
        /// Gets or sets the transparency method.
        /// </summary>
        /// <value>
        /// The transparency method.
        /// </value>
        vdFigure.TransparencyMethodEnum TransparencyMethod { get; set; }

        /// <summary>
        /// Gets or sets the fade effect.
        /// </summary>
        /// <value>
        /// The fade effect.
        /// </value>
        byte FadeEffect { get; set; }
    }
}
