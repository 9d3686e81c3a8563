/*
 * Builds a multiline whose fixed vertices come from the caller and whose last vertex follows the
 * action's position. The constructor can copy the properties of an existing multiline. It then
 * replaces the vertex list with the given vertices followed by the reference point, and
 * OnMyPositionChanged overwrites that final vertex.
 */
using System;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Actions;


namespace MiviTro.Professional.CommandActions
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("963DB490-0B13-400f-A236-180A5AF92418")]
    public class ActionMultiline : ActionEntity
    {
        #region Private Variables
        /// <summary>
        /// Protected, so derived actions can read or change the multiline directly.
        /// </summary>
        protected vdMultiline mLine;
        #endregion

        #region Constructors
        public ActionMultiline(gPoint reference, vdLayout layout, Vertexes verts,vdMultiline multiline)
            : base(reference, layout)
        {
            mLine = new vdMultiline();
            if (multiline != null)
            {
                mLine.SetUnRegisterDocument(layout.Document);
                mLine.setDocumentDefaults();
                // Document defaults are applied first, and MatchProperties then copies the given
                // multiline's properties over them. With a null multiline, only the defaults
                // remain.
                mLine.MatchProperties(multiline, layout.Document);
            }
            else
            {
                mLine.SetUnRegisterDocument(layout.Document);
                mLine.setDocumentDefaults();
            }
            // Clearing first means the list holds exactly verts followed by reference. With empty
            // verts, it holds the reference point alone.
            mLine.VertexList.RemoveAll();

            mLine.VertexList.AddRange(verts);
            mLine.VertexList.Add(reference);
        }
        #endregion

        #region Overrides
        public override bool HideRubberLine
        {
            get { return true; }
        }
        public override vdFigure Entity
        {
            get
            {
                return mLine;
            }
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Copies the coordinates into the existing last vertex instead of adding a new one, so
        /// this method never changes the vertex count.
        /// </summary>
        protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
        {
            ((gPoint)mLine.VertexList.Last()).CopyFrom(newPosition);
        }
        #endregion
    }

}
