using System;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A 4x4 transform matrix acting on column points: p' = M·p. A03,A13,A23 hold the translation
	/// and the bottom row is 0,0,0,1 unless the matrix is a projection.
	/// The Translate/Rotate/Scale/Multiply methods apply their transform after the current one.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IMatrix))]
	public class Matrix : IMatrix, ICloneable, IFromString, IVDSerialise
	{
		readonly double[,] a = new double[4, 4];

		public Matrix()
		{
			IdentityMatrix();
		}

		public Matrix(Matrix m)
		{
			CopyFrom(m);
		}

		/// <summary>
		/// The rotation matrix of a quaternion in its transposed (row vector) form: it turns points the
		/// inverse way of q, so new Matrix(new Quaternion(from, to)) turns to onto from and the callers
		/// invert it to turn from onto to.
		/// </summary>
		public Matrix(Quaternion q)
		{
			IdentityMatrix();
			double x = q.x, y = q.y, z = q.z, w = q.w;
			double n = x * x + y * y + z * z + w * w;
			double s = n > 0.0 ? 2.0 / n : 0.0;
			a[0, 0] = 1 - s * (y * y + z * z); a[1, 0] = s * (x * y - w * z); a[2, 0] = s * (x * z + w * y);
			a[0, 1] = s * (x * y + w * z); a[1, 1] = 1 - s * (x * x + z * z); a[2, 1] = s * (y * z - w * x);
			a[0, 2] = s * (x * z - w * y); a[1, 2] = s * (y * z + w * x); a[2, 2] = 1 - s * (x * x + y * y);
		}

		/// <summary>
		/// Gets a new identity matrix.
		/// </summary>
		public static Matrix Identity { get { return new Matrix(); } }

		#region elements
		public double A00 { get { return a[0, 0]; } set { a[0, 0] = value; } }
		public double A01 { get { return a[0, 1]; } set { a[0, 1] = value; } }
		public double A02 { get { return a[0, 2]; } set { a[0, 2] = value; } }
		public double A03 { get { return a[0, 3]; } set { a[0, 3] = value; } }
		public double A10 { get { return a[1, 0]; } set { a[1, 0] = value; } }
		public double A11 { get { return a[1, 1]; } set { a[1, 1] = value; } }
		public double A12 { get { return a[1, 2]; } set { a[1, 2] = value; } }
		public double A13 { get { return a[1, 3]; } set { a[1, 3] = value; } }
		public double A20 { get { return a[2, 0]; } set { a[2, 0] = value; } }
		public double A21 { get { return a[2, 1]; } set { a[2, 1] = value; } }
		public double A22 { get { return a[2, 2]; } set { a[2, 2] = value; } }
		public double A23 { get { return a[2, 3]; } set { a[2, 3] = value; } }
		public double A30 { get { return a[3, 0]; } set { a[3, 0] = value; } }
		public double A31 { get { return a[3, 1]; } set { a[3, 1] = value; } }
		public double A32 { get { return a[3, 2]; } set { a[3, 2] = value; } }
		public double A33 { get { return a[3, 3]; } set { a[3, 3] = value; } }
		#endregion

		public void IdentityMatrix()
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					a[i, j] = i == j ? 1.0 : 0.0;
		}

		public void CopyFrom(Matrix m)
		{
			Array.Copy(m.a, a, 16);
		}

		public virtual object Clone()
		{
			return new Matrix(this);
		}

		/// <summary>
		/// The matrix with columns xdir, ydir, xdir×ydir and origin.
		/// </summary>
		public void SetFrom(gPoint origin, Vector xdir, Vector ydir)
		{
			IdentityMatrix();
			Vector zdir = Vector.CrossProduct(xdir, ydir);
			SetColumn(0, xdir.x, xdir.y, xdir.z);
			SetColumn(1, ydir.x, ydir.y, ydir.z);
			SetColumn(2, zdir.x, zdir.y, zdir.z);
			SetColumn(3, origin.x, origin.y, origin.z);
		}

		void SetColumn(int c, double x, double y, double z)
		{
			a[0, c] = x; a[1, c] = y; a[2, c] = z;
		}

		/// <summary>
		/// this = m·this (m is applied after this matrix).
		/// </summary>
		void PreMultiply(double[,] m)
		{
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					double s = 0.0;
					for (int k = 0; k < 4; k++) s += m[i, k] * a[k, j];
					r[i, j] = s;
				}
			Array.Copy(r, a, 16);
		}

		/// <summary>
		/// Appends m2: the result transforms as this matrix followed by m2.
		/// </summary>
		public void Multiply(Matrix m2)
		{
			PreMultiply(m2.a);
		}

		/// <summary>
		/// The transform of m1 followed by m2.
		/// </summary>
		public static Matrix operator *(Matrix m1, Matrix m2)
		{
			Matrix ret = new Matrix(m1);
			ret.Multiply(m2);
			return ret;
		}

		static double[,] Unit()
		{
			double[,] m = new double[4, 4];
			m[0, 0] = m[1, 1] = m[2, 2] = m[3, 3] = 1.0;
			return m;
		}

		public void TranslateMatrix(double dx, double dy, double dz)
		{
			double[,] m = Unit();
			m[0, 3] = dx; m[1, 3] = dy; m[2, 3] = dz;
			PreMultiply(m);
		}

		public void TranslateMatrix(gPoint pt)
		{
			TranslateMatrix(pt.x, pt.y, pt.z);
		}

		public void ScaleMatrix(double a1, double b, double c)
		{
			double[,] m = Unit();
			m[0, 0] = a1; m[1, 1] = b; m[2, 2] = c;
			PreMultiply(m);
		}

		public void RotateXMatrix(double rads)
		{
			double[,] m = Unit();
			double c = Math.Cos(rads), s = Math.Sin(rads);
			m[1, 1] = c; m[1, 2] = -s; m[2, 1] = s; m[2, 2] = c;
			PreMultiply(m);
		}

		public void RotateYMatrix(double rads)
		{
			double[,] m = Unit();
			double c = Math.Cos(rads), s = Math.Sin(rads);
			m[0, 0] = c; m[0, 2] = s; m[2, 0] = -s; m[2, 2] = c;
			PreMultiply(m);
		}

		public void RotateZMatrix(double rads)
		{
			double[,] m = Unit();
			double c = Math.Cos(rads), s = Math.Sin(rads);
			m[0, 0] = c; m[0, 1] = -s; m[1, 0] = s; m[1, 1] = c;
			PreMultiply(m);
		}

		/// <summary>
		/// Rotates by rotation radians about axis (through the origin), counter clockwise when the axis points to the viewer.
		/// </summary>
		public void RotateAboutAxis(Vector axis, double rotation)
		{
			Vector u = new Vector(axis);
			if (!u.Normalize()) return;
			double c = Math.Cos(rotation), s = Math.Sin(rotation), t = 1.0 - c;
			double[,] m = Unit();
			m[0, 0] = t * u.x * u.x + c; m[0, 1] = t * u.x * u.y - s * u.z; m[0, 2] = t * u.x * u.z + s * u.y;
			m[1, 0] = t * u.x * u.y + s * u.z; m[1, 1] = t * u.y * u.y + c; m[1, 2] = t * u.y * u.z - s * u.x;
			m[2, 0] = t * u.x * u.z - s * u.y; m[2, 1] = t * u.y * u.z + s * u.x; m[2, 2] = t * u.z * u.z + c;
			PreMultiply(m);
		}

		public void Shear(double Sx, double Sy)
		{
			double[,] m = Unit();
			m[0, 1] = Sx; m[1, 0] = Sy;
			PreMultiply(m);
		}

		/// <summary>
		/// The object (ECS) axes of an extrusion vector by the arbitrary axis algorithm, as the
		/// columns of a rotation matrix that maps ECS to WCS.
		/// </summary>
		static double[,] ECS2WCS(Vector zAxis, Vector xAxis)
		{
			Vector az = new Vector(zAxis);
			if (!az.Normalize()) az = new Vector(0, 0, 1);
			Vector ax;
			if (xAxis != null && xAxis.SquaredLenght() > 0.0)
			{
				// project the given x axis onto the plane of z
				ax = new Vector(xAxis);
				ax = ax - az * ax.Dot(az);
				if (!ax.Normalize()) ax = null;
			}
			else ax = null;
			if (ax == null)
			{
				if (Math.Abs(az.x) < 1.0 / 64.0 && Math.Abs(az.y) < 1.0 / 64.0)
					ax = Vector.CrossProduct(new Vector(0, 1, 0), az);
				else
					ax = Vector.CrossProduct(new Vector(0, 0, 1), az);
				ax.Normalize();
			}
			Vector ay = Vector.CrossProduct(az, ax);
			ay.Normalize();
			double[,] m = Unit();
			m[0, 0] = ax.x; m[1, 0] = ax.y; m[2, 0] = ax.z;
			m[0, 1] = ay.x; m[1, 1] = ay.y; m[2, 1] = ay.z;
			m[0, 2] = az.x; m[1, 2] = az.y; m[2, 2] = az.z;
			return m;
		}

		static double[,] Transpose3(double[,] m)
		{
			double[,] t = Unit();
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					t[i, j] = m[j, i];
			return t;
		}

		/// <summary>
		/// Appends the transform from the object system of the extrusion _zAxis to the world.
		/// </summary>
		public void ApplyECS2WCS(Vector _zAxis)
		{
			PreMultiply(ECS2WCS(_zAxis, null));
		}

		public void ApplyECS2WCS(Vector _zAxis, Vector _xAxis)
		{
			PreMultiply(ECS2WCS(_zAxis, _xAxis));
		}

		/// <summary>
		/// Appends the transform from the world to the object system of the extrusion zAxis.
		/// </summary>
		public void ApplyWCS2ECS(Vector zAxis)
		{
			PreMultiply(Transpose3(ECS2WCS(zAxis, null)));
		}

		public double Determinant()
		{
			return Det4(a);
		}

		static double Det3(double[,] m, int r0, int r1, int r2, int c0, int c1, int c2)
		{
			return m[r0, c0] * (m[r1, c1] * m[r2, c2] - m[r1, c2] * m[r2, c1])
				- m[r0, c1] * (m[r1, c0] * m[r2, c2] - m[r1, c2] * m[r2, c0])
				+ m[r0, c2] * (m[r1, c0] * m[r2, c1] - m[r1, c1] * m[r2, c0]);
		}

		static double Det4(double[,] m)
		{
			double d = 0.0;
			for (int c = 0; c < 4; c++)
			{
				int[] cols = new int[3];
				int k = 0;
				for (int j = 0; j < 4; j++) if (j != c) cols[k++] = j;
				double minor = Det3(m, 1, 2, 3, cols[0], cols[1], cols[2]);
				d += ((c % 2 == 0) ? 1 : -1) * m[0, c] * minor;
			}
			return d;
		}

		/// <summary>
		/// Inverts this matrix (Gauss-Jordan with partial pivoting). A singular matrix is left unchanged.
		/// </summary>
		public void Invert()
		{
			double[,] m = new double[4, 4];
			Array.Copy(a, m, 16);
			double[,] inv = Unit();
			for (int c = 0; c < 4; c++)
			{
				int p = c;
				for (int r = c + 1; r < 4; r++) if (Math.Abs(m[r, c]) > Math.Abs(m[p, c])) p = r;
				if (m[p, c] == 0.0) return;
				if (p != c)
				{
					for (int j = 0; j < 4; j++)
					{
						double t = m[c, j]; m[c, j] = m[p, j]; m[p, j] = t;
						t = inv[c, j]; inv[c, j] = inv[p, j]; inv[p, j] = t;
					}
				}
				double d = m[c, c];
				for (int j = 0; j < 4; j++) { m[c, j] /= d; inv[c, j] /= d; }
				for (int r = 0; r < 4; r++)
				{
					if (r == c) continue;
					double f = m[r, c];
					if (f == 0.0) continue;
					for (int j = 0; j < 4; j++) { m[r, j] -= f * m[c, j]; inv[r, j] -= f * inv[c, j]; }
				}
			}
			Array.Copy(inv, a, 16);
		}

		public Matrix GetInvertion()
		{
			Matrix ret = new Matrix(this);
			ret.Invert();
			return ret;
		}

		public bool IsEqualMatrix(Matrix m, double equality)
		{
			if (m == null) return false;
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					if (Math.Abs(a[i, j] - m.a[i, j]) > equality) return false;
			return true;
		}

		/// <summary>
		/// True if this is the identity within the default scale equality.
		/// </summary>
		public bool IsUnitMatrix()
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					if (Math.Abs(a[i, j] - (i == j ? 1.0 : 0.0)) > Globals.DefaultScaleEquality) return false;
			return true;
		}

		public gPoint Offset
		{
			get { return new gPoint(a[0, 3], a[1, 3], a[2, 3]); }
			set { a[0, 3] = value.x; a[1, 3] = value.y; a[2, 3] = value.z; }
		}

		public Vector Xdir
		{
			get { return new Vector(a[0, 0], a[1, 0], a[2, 0]); }
			set { SetColumn(0, value.x, value.y, value.z); }
		}

		public Vector Ydir
		{
			get { return new Vector(a[0, 1], a[1, 1], a[2, 1]); }
			set { SetColumn(1, value.x, value.y, value.z); }
		}

		public Vector Zdir
		{
			get { return new Vector(a[0, 2], a[1, 2], a[2, 2]); }
			set { SetColumn(2, value.x, value.y, value.z); }
		}

		/// <summary>
		/// The z of the image of the unit z axis.
		/// </summary>
		public double ZExtrusion { get { return a[2, 2]; } }

		public MatrixProperties Properties { get { return new MatrixProperties(this); } }

		#region transforms
		public gPoint Transform(double x, double y, double z)
		{
			return new gPoint(a[0, 0] * x + a[0, 1] * y + a[0, 2] * z + a[0, 3],
				a[1, 0] * x + a[1, 1] * y + a[1, 2] * z + a[1, 3],
				a[2, 0] * x + a[2, 1] * y + a[2, 2] * z + a[2, 3]);
		}

		public gPoint Transform(gPoint pt)
		{
			return Transform(pt.x, pt.y, pt.z);
		}

		/// <summary>
		/// Transforms pt in place.
		/// </summary>
		public void TransformRefPt(ref gPoint pt)
		{
			pt.CopyFrom(Transform(pt.x, pt.y, pt.z));
		}

		/// <summary>
		/// The transformed vertex; its bulge is kept.
		/// </summary>
		public Vertex Transform(Vertex pt)
		{
			gPoint p = Transform(pt.x, pt.y, pt.z);
			return new Vertex(p.x, p.y, p.z, pt.Bulge);
		}

		public void Transform(gPoints pts)
		{
			if (pts == null) return;
			for (int i = 0; i < pts.Count; i++)
			{
				gPoint p = pts[i];
				p.CopyFrom(Transform(p.x, p.y, p.z));
			}
		}

		public void Transform(Vertexes pts)
		{
			if (pts == null) return;
			for (int i = 0; i < pts.Count; i++)
			{
				Vertex v = pts[i];
				gPoint p = Transform(v.x, v.y, v.z);
				v.x = p.x; v.y = p.y; v.z = p.z;
			}
		}

		/// <summary>
		/// Transforms a direction in place (no translation).
		/// </summary>
		/// <summary>
		/// Transforms the direction v in place; with normalize it is made unit length after.
		/// </summary>
		public void TransformVector(Vector v, bool normalize)
		{
			TransformVector(v);
			if (normalize) v.Normalize();
		}

		/// <summary>A new matrix: this transform followed by m2.</summary>
		public Matrix multiply(Matrix m2)
		{
			Matrix r = new Matrix(this);
			r.Multiply(m2);
			return r;
		}

		/// <summary>
		/// Makes this the view matrix of a camera at cameraPosition looking at target (moved to the
		/// origin), turned by twist about the view z.
		/// </summary>
		public void SetLookAt(gPoint cameraPosition, gPoint target, double twist)
		{
			IdentityMatrix();
			TranslateMatrix(-target.x, -target.y, -target.z);
			Vector z = new Vector(cameraPosition.x - target.x, cameraPosition.y - target.y, cameraPosition.z - target.z);
			if (z.Normalize()) ApplyWCS2ECS(z);
			if (twist != 0.0) RotateZMatrix(-twist);
		}

		public void TransformVector(Vector v)
		{
			double x = v.x, y = v.y, z = v.z;
			v.SetValue(a[0, 0] * x + a[0, 1] * y + a[0, 2] * z,
				a[1, 0] * x + a[1, 1] * y + a[1, 2] * z,
				a[2, 0] * x + a[2, 1] * y + a[2, 2] * z);
		}

		/// <summary>
		/// Transforms with the homogeneous divide by w (for projection matrices).
		/// </summary>
		public gPoint projectTransform(double x, double y, double z)
		{
			gPoint p = Transform(x, y, z);
			double w = a[3, 0] * x + a[3, 1] * y + a[3, 2] * z + a[3, 3];
			if (w != 0.0 && w != 1.0) { p.x /= w; p.y /= w; p.z /= w; }
			return p;
		}

		public gPoint projectTransform(gPoint pt)
		{
			return projectTransform(pt.x, pt.y, pt.z);
		}

		/// <summary>
		/// Transforms the points in place with the homogeneous divide by w.
		/// </summary>
		public void projectTransform(gPoints pts)
		{
			if (pts == null) return;
			for (int i = 0; i < pts.Count; i++)
			{
				gPoint p = pts[i];
				p.CopyFrom(projectTransform(p.x, p.y, p.z));
			}
		}

		/// <summary>
		/// Transforms x and y of sp into dest; dest.z is set to 0.
		/// </summary>
		public void TransformPt2d(gPoint sp, gPoint dest)
		{
			double x = sp.x, y = sp.y, z = sp.z;
			dest.x = a[0, 0] * x + a[0, 1] * y + a[0, 2] * z + a[0, 3];
			dest.y = a[1, 0] * x + a[1, 1] * y + a[1, 2] * z + a[1, 3];
			dest.z = 0.0;
		}

		/// <summary>
		/// The transformed point as a pixel point, rounded.
		/// </summary>
		public System.Drawing.Point Transform2GDIPoint(gPoint pt)
		{
			gPoint p = Transform(pt.x, pt.y, pt.z);
			return new System.Drawing.Point((int)Math.Round(p.x), (int)Math.Round(p.y));
		}

		/// <summary>
		/// Transforms the x and y of each point in place (z = 0).
		/// </summary>
		public void Transform(System.Drawing.PointF[] pts)
		{
			if (pts == null) return;
			for (int i = 0; i < pts.Length; i++)
			{
				gPoint p = Transform(pts[i].X, pts[i].Y, 0.0);
				pts[i] = new System.Drawing.PointF((float)p.x, (float)p.y);
			}
		}

		/// <summary>
		/// The transformed points as pixel points, rounded.
		/// </summary>
		public System.Drawing.Point[] gPoints2POINTArray(gPoints pts)
		{
			System.Drawing.Point[] ret = new System.Drawing.Point[pts.Count];
			for (int i = 0; i < pts.Count; i++) ret[i] = Transform2GDIPoint(pts[i]);
			return ret;
		}

		/// <summary>
		/// The points of a triangle strip (p0 p1 p2 p3 p4 ...) as one outline polygon: the even
		/// points forwards then the odd ones backwards (p0 p2 p4 ... p5 p3 p1), transformed and
		/// rounded.
		/// </summary>
		public System.Drawing.Point[] gPoints2POINTArrayTrig(gPoints pts)
		{
			int n = pts.Count;
			System.Drawing.Point[] ret = new System.Drawing.Point[n];
			int k = 0;
			for (int i = 0; i < n; i += 2) ret[k++] = Transform2GDIPoint(pts[i]);
			for (int i = ((n % 2 == 0) ? n - 1 : n - 2); i >= 1; i -= 2) ret[k++] = Transform2GDIPoint(pts[i]);
			return ret;
		}
		#endregion

		#region view
		/// <summary>
		/// Makes this the world to view rotation that looks along -Direction (Direction points to the viewer), turned by twist.
		/// </summary>
		public void SetToViewDirection(Vector Direction, double twist)
		{
			IdentityMatrix();
			ApplyWCS2ECS(Direction);
			RotateZMatrix(-twist);
		}

		/// <summary>
		/// Same as SetToViewDirection with the direction given by its azimuth and tilt (radians).
		/// </summary>
		public void SetToViewAngles(double azimouth, double tilt, double twist)
		{
			Vector dir = new Vector(Math.Cos(tilt) * Math.Cos(azimouth), Math.Cos(tilt) * Math.Sin(azimouth), Math.Sin(tilt));
			SetToViewDirection(dir, twist);
		}

		/// <summary>
		/// The inverse of SetToViewDirection/SetToViewAngles for the rotation part of this matrix.
		/// </summary>
		public void GetWorldToViewProperties(out Vector direction, out double azimouth, out double tilt, out double twist)
		{
			direction = new Vector(a[2, 0], a[2, 1], a[2, 2]);
			direction.Normalize();
			azimouth = Globals.FixAngle(Math.Atan2(direction.y, direction.x));
			tilt = Math.Asin(Math.Max(-1.0, Math.Min(1.0, direction.z)));
			Matrix m = new Matrix();
			m.ApplyECS2WCS(direction);
			m.Multiply(this);
			twist = Globals.FixAngle(-Math.Atan2(m.a[1, 0], m.a[0, 0]));
		}
		#endregion

		public override string ToString()
		{
			return ToString("0.000000");
		}

		public string ToString(string format)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(a[i, j].ToString(format, CultureInfo.InvariantCulture));
				}
			return sb.ToString();
		}

		public string ToString(Serializer serializer)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(Serializer.DoubleToString(a[i, j], serializer.DoublePrecisionFormat));
				}
			return sb.ToString();
		}

		/// <summary>
		/// Reads the 16 comma separated values written by ToString, row by row.
		/// </summary>
		public void FromString(string str)
		{
			if (str == null) return;
			string[] values = str.Split(',');
			if (values.Length != 16) return;
			for (int i = 0; i < 16; i++) a[i / 4, i % 4] = double.Parse(values[i], CultureInfo.InvariantCulture);
		}

		public virtual void Serialize(Serializer serializer)
		{
			serializer.Serialize(ToString(serializer), "Elements");
		}

		public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "Elements")
			{
				FromString(value as string);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The parts a matrix is made of: offset, scales, rotation about its z direction, shear.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IMatrixProperties))]
	public class MatrixProperties : IMatrixProperties
	{
		gPoint mOffset;
		Vector mScales;
		Vector mZdir;
		double mZangle, mShearX, mShearY;

		public MatrixProperties(Matrix m)
		{
			mOffset = m.Offset;
			Vector xd = m.Xdir, yd = m.Ydir, zd = m.Zdir;
			double sx = xd.Length, sy = yd.Length, sz = zd.Length;
			mZdir = Vector.CrossProduct(xd, yd);
			if (!mZdir.Normalize()) { mZdir = new Vector(zd); mZdir.Normalize(); }
			// a mirrored matrix keeps its z direction and gets a negative z scale
			if (mZdir.Dot(zd) < 0.0) sz = -sz;
			mScales = new Vector(sx, sy, sz);
			Matrix w2e = new Matrix();
			w2e.ApplyWCS2ECS(mZdir);
			Vector xe = new Vector(xd); w2e.TransformVector(xe);
			Vector ye = new Vector(yd); w2e.TransformVector(ye);
			mZangle = Globals.FixAngle(Math.Atan2(xe.y, xe.x));
			if (sx > 0.0 && sy > 0.0)
			{
				double yang = Math.Atan2(ye.y, ye.x) - mZangle;
				mShearX = Math.Cos(yang);
			}
			mShearY = 0.0;
		}

		public gPoint Offset { get { return mOffset; } }
		public Vector Scales { get { return mScales; } }
		/// <summary>True when the matrix mirrors: angles measured in its plane then turn the other way.</summary>
		public bool isMirrorAngles() { return mScales.z < 0.0; }
		public double ShearX { get { return mShearX; } }
		public double ShearY { get { return mShearY; } }
		public double Zangle { get { return mZangle; } }
		public Vector Zdir { get { return mZdir; } }

		/// <summary>
		/// The mean of the x and y scales.
		/// </summary>
		public double GetScaleXY()
		{
			return (Math.Abs(mScales.x) + Math.Abs(mScales.y)) / 2.0;
		}
	}
}
