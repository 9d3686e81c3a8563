/*
 * Declares the COM-visible contract of a 4x4 transformation matrix: its sixteen elements,
 * operations that compose rotation, scaling, shear, translation and multiplication into it,
 * methods that apply it to points, vertices and vectors, and setters that build it from axes or
 * view angles.
 */
using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// This interface is abstraction layer of the matrix class.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1F685041-3892-4571-A74E-C91E3B7CF265")]
    public interface IMatrix
    {
        /// <summary>
        /// Sets a 4x4 matrix.
        /// </summary>
        double A00 { get; set; }
        /// <summary>
        /// Sets a 4x4 matrix.
        /// </summary> 
        double A01 { get; set; }
        /// <summary>
        /// Sets a 4x4 matrix.
        /// </summary> 
        double A02 { get; set; }
        /// <summary>
        /// Sets a 4x4 matrix.
        /// </summary> 	
        double A03 { get; set; }

        /// <summary>
        /// The two digits index the sixteen elements, each digit running from 0 to 3.
        /// </summary>
        double A10 { get; set; }
        double A11 { get; set; }
        double A12 { get; set; }
        double A13 { get; set; }

        double A20 { get; set; }
        double A21 { get; set; }
        double A22 { get; set; }
        double A23 { get; set; }

        double A30 { get; set; }
        double A31 { get; set; }
        double A32 { get; set; }
        double A33 { get; set; }

        void CopyFrom(Matrix m);
        void SetFrom(gPoint origin, Vector xdir, Vector ydir);
        /// <summary>
        /// ECS2WCS and WCS2ECS name the two directions between an entity coordinate system given by
        /// its Z axis and the world system; the last overload also takes the X axis.
        /// </summary>
        void ApplyECS2WCS(Vector _zAxis);
        void ApplyWCS2ECS(Vector zAxis);
        double Determinant();
        Matrix GetInvertion();
        void IdentityMatrix();
        /// <summary>
        /// Invert returns nothing, so it changes this matrix, while GetInvertion returns the
        /// inverse as a separate Matrix.
        /// </summary>
        void Invert();
        bool IsEqualMatrix(Matrix m, double equality);
        bool IsUnitMatrix();
        void Multiply(Matrix m2);
     
        /// <summary>
        /// Sets the translate of the matrix(affine part).
        /// </summary>		
        gPoint Offset { get; set; }

        MatrixProperties Properties { get; }

        // Matrix Rotation
        void RotateXMatrix(double rads);
        void RotateYMatrix(double rads);
        void RotateZMatrix(double rads);

        void ScaleMatrix(double a, double b, double c);
        void Shear(double Sx, double Sy);
        string ToString();
        string ToString(string format);
        /// <summary>
        /// The collection overloads return nothing, so their results land in the passed gPoints or
        /// Vertexes; single-point overloads return a gPoint or Vertex.
        /// </summary>
        void Transform(gPoints pts);
        void Transform(Vertexes pts);
        gPoint Transform(gPoint pt);
        Vertex Transform(Vertex pt);
        gPoint Transform(double x, double y, double z);
        void TransformVector(Vector v);

        // Translating the matrix
        void TranslateMatrix(gPoint pt);
        void TranslateMatrix(double dx, double dy, double dz);
      
        Vector Xdir { get; set; }
        Vector Ydir { get; set; }
        Vector Zdir { get; set; }
        double ZExtrusion { get; }

        /// <summary>
        /// Both set the matrix from a view, by direction or by azimuth and tilt, each with a twist;
        /// GetWorldToViewProperties reads these back through out parameters.
        /// </summary>
        void SetToViewDirection(Vector Direction, double twist);
        void SetToViewAngles(double azimouth, double tilt, double twist);
        void GetWorldToViewProperties(out Vector direction, out double azimouth, out double tilt, out double twist);
        void RotateAboutAxis(Vector axis, double rotation);
        gPoint projectTransform(gPoint pt);
        gPoint projectTransform(double x, double y, double z);
        void ApplyECS2WCS(Vector _zAxis, Vector _xAxis);
    }
}
