/*
 * Pairs a figure with the matrix that maps its object coordinates to world coordinates; the
 * internal constructor means instances come only from this assembly, such as selection results and
 * their owners.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true)]
    [Guid("31B8B176-0113-4802-8C1E-979492AD00A1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(ITransformedFigure))]
    public class TransformedFigure : ITransformedFigure
    {

        private vdFigure mFigure;
        private Matrix mObject2World;
        internal TransformedFigure(vdFigure figure, Matrix mat)
        {
            mFigure = figure;
            mObject2World = mat;
        }

        /// <summary>
        /// Gets the original entity
        /// </summary>
        public vdFigure Entity
        {
            get { return mFigure; }
        }

        /// <summary>
        /// Gets the transformation matrix.
        /// </summary>
        public Matrix ObjectToWorldMatrix
        {
            get
            {
                return mObject2World;
            }
        }

        /// <summary>
        ///Overloads the ToString method.
        /// </summary>
        public override string ToString()
        {
            // Shows the figure, its handle and the matrix, padded to 20 and 5 characters; Handle
            // is read from mFigure, so the figure must not be null here.
            return string.Format("{0,-20}-{1,-5} [{2}]", mFigure, mFigure.Handle,
                mObject2World);
        }
    }
}
