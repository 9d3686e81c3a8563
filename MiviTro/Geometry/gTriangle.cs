using System;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Geometry
{
	/// <summary>
	/// This class presents a gTriangle item.
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[ComDefaultInterfaceAttribute(typeof(IgTriangle))]
	[Guid("BB5F4012-B1B5-41b4-88C4-A60388E165E5")]
	[ComVisibleAttribute(true)]
	public class gTriangle:BaseObject,IgTriangle,IFromString,ICloneable,ICompareHash
	{
		#region Constructors
		/// <summary>
		/// The constructor.
		/// </summary>
		public gTriangle()
		{
		}
		
		/// <summary>
		/// The constructor.
		/// </summary>
		public gTriangle(gPoint p1,gPoint p2,gPoint p3)
		{
			mp1.CopyFrom(p1);mp2.CopyFrom(p2);mp3.CopyFrom(p3);
		}
		#endregion

		#region Members
		/// <summary>
		/// This field contains the first point of the triangle.
		/// </summary>
		public gPoint mp1=new gPoint ();
		/// <summary>
		/// This field contains the second point of the triangle.
		/// </summary>
		public gPoint mp2=new gPoint ();
		/// <summary>
		/// This field contains the third point of the triangle.
		/// </summary>
		public gPoint mp3=new gPoint ();

		/// <summary>
		///It returns mp1.
		/// </summary>
		public gPoint P1
		{
			get
			{
				return mp1;
			}
		}
		/// <summary>
		///It returns mp2.
		/// </summary>
		public gPoint P2
		{
			get
			{
				return mp2;
			}
		}
		/// <summary>
		///It returns mp3.
		/// </summary>
		public gPoint P3
		{
			get
			{
				return mp3;
			}
		}
		
		#endregion
		#region Methods
		/// <summary>
		/// Computes the volume.
		/// </summary>
		internal double Volume()
		{
			// The second factor is twice the signed XY area, so this is the mean z times the
			// projected area. Example: (0,0,1),(1,0,1),(0,1,1) gives 3*1/6=0.5.
			double volume=(mp1.z + mp2.z + mp3.z)*(mp1.x*mp2.y - mp2.x*mp1.y + mp2.x*mp3.y - mp3.x*mp2.y + mp3.x*mp1.y - mp1.x*mp3.y) / 6.0;
			return volume;
		}
		/// <summary>
		/// Checks for intersection points with gPoints region and saves them to gPoints intPts.
		/// </summary>
		public bool IntersectWith(gPoints region,ref gPoints intPts)
		{
			if (intPts==null)intPts=new gPoints ();
			if (region==null || region.Count==0)return false;
			bool inter=false;
			inter=region.IntersectWith(P1,P2,ref intPts) || inter;
			inter=region.IntersectWith(P2,P3,ref intPts) || inter;
			inter=region.IntersectWith(P3,P1,ref intPts) || inter;
			return inter;
		}
		/// <summary>
		/// Returns True if the gTriangle is completely inside gPoints region.
		/// </summary>
		public bool IsInsideRegion(gPoints region)
		{
			// Each vertex counts as inside when it lies on the boundary or inside it in 2D.
			if (region!=null)
				if (region.PointOnThis2d(P1) || region.IsPointInside(P1))
					if (region.PointOnThis2d(P2) || region.IsPointInside(P2))
						return region.PointOnThis2d(P3) || region.IsPointInside(P3);
			return false;
		}
		/// <summary>
		/// It transforms the triangle.
		/// </summary>
		public void TransformBy(Matrix xform)
		{
			// Transform returns new points, so the fields are replaced rather than shared with the
			// caller's points.
			mp1=xform.Transform(mp1);mp2=xform.Transform(mp2);mp3=xform.Transform(mp3);
		}
		/// <summary>
		/// It returns the clone of this instance.
		/// </summary>
		public virtual object Clone()
		{
			return new gTriangle (P1.Clone() as gPoint,P2.Clone() as gPoint,P3.Clone() as gPoint);
		}

		/// <summary>
		/// It returns the normal vector and a point of triangles plane.
		/// </summary>
		/// <param name="PlaneNormal">The returned normal vector of the plane.</param>
		/// <param name="PlanePoint">The returned point of the plane.</param>
		public void GetPlane(out Vector PlaneNormal,out gPoint PlanePoint)
		{			
			Vector.CalculateNormal3P(P1,P2,P3,out PlaneNormal);
			PlanePoint=new gPoint (P1);
		}
		/// <summary>
		/// Returns the intersection between the triangle and a plane defined by a point and a normal. 
		/// </summary>
		/// <param name="PlaneNormal">The normal vector of the plane.</param>
		/// <param name="PlanePoint">A point on the plane.</param>
		/// <param name="p1">The calculated intersection start point.</param>
		/// <param name="p2">The calculated intersection end point.</param>
		/// <returns>The status of the intersection.</returns>
		public int IntersectWithPlane(Vector PlaneNormal,gPoint PlanePoint,out gPoint p1,out gPoint p2)
		{
			return Globals.Intersection3DTrianglePlane(P1,P2,P3,PlaneNormal,PlanePoint,out p1,out p2);
		}
		/// <summary>
		/// Returns the intersection of normal vector with origin on the plane of triangle. 
		/// </summary>
		public int IntersectWithVector(gPoint origin, Vector normal, out gPoint pint)
		{
			Vector planeNormal;
			gPoint planePoint;
			GetPlane(out planeNormal,out planePoint);
			return Globals.Intersection3DSegmentPlane(origin,
				origin + (gPoint)normal,
				planeNormal,
				planePoint,
				false,
				out pint);
		}
		/// <summary>
		/// It computes the interpolation point also checks for point inside triangle using barycentric interpolation.
		/// </summary>
		public bool GetInterpolationPoint(gPoint pt)
		{double z=0.0;
			bool ret=Globals.InterpolatePointInTriangle(pt,P1,P2,P3,ref z);
			// pt.z is overwritten even when the point is outside, using whatever z the
			// interpolation left.
			pt.z=z;
			return ret;
		}
		/// <summary>
		/// It computes the interpolation point using barycentric interpolation.
		/// </summary>
		public double InterpolatePoint(gPoint pt)
		{
			return Globals.InterpolatePointInTriangle(pt,P1,P2,P3);
		}
		/// <summary>
		/// Checks if a  point is interior in this triangle using barycentric interpolation.
		/// </summary>
		public bool IsPointInThis(gPoint pt)
		{
			return Globals.PointInTriangle(pt,P1,P2,P3);
		}
		/// <summary>
		/// It computes the area of triangle.
		/// </summary>
		public double Area()
		{
			Vector normal=new Vector ();
			bool stat=Vector.NormalVector(P1,P2,P3,ref normal);
			// Collinear or coincident points give no normal and count as zero area.
			if (!stat)return 0.0;			
			gPoints pts=new gPoints (new gPoint [] {P1,P2,P3});
			return Math.Abs(pts.Area3D(normal));
		}
		/// <summary>
		/// It returns the intersection point of the medians of the triangle.
		/// </summary>
		public gPoint CenterPoint()
		{
			gPoint m1=gPoint.MidPoint(mp1,mp2);
			gPoint m2=gPoint.MidPoint(mp2,mp3);
			gPoint res=new gPoint ();
			Globals.IntersectionLL3D(mp3,m1,mp1,m2,res);
			return res;
		}
		/// <summary>
		/// It returns a point inside the triangle, close to mp1 on its median.
		/// </summary>
		public gPoint InsidePoint()
		{
			gPoint bisect=gPoint.MidPoint(mp2,mp3);
			Vector dir=new Vector (mp1,bisect);
			dir.Normalize();
			// Moves 1/100 of the median length from mp1 toward the midpoint of the opposite side.
			return mp1+(gPoint)(dir*mp1.Distance3D(bisect)/100.0);
		}
		/// <summary>
		/// Computes the circumradius.
		/// </summary>
		public double GetCircumradius()
		{
			double a=mp1.Distance2D(mp2);
			double b=mp2.Distance2D(mp3);
			double c=mp3.Distance2D(mp1);
			double s=(a+b+c)/2.0;
			// Heron's formula on the XY lengths only; a 3-4-5 triangle gives area 6 and
			// circumradius 60/24=2.5.
			double Area=Math.Sqrt(s*(s-a)*(s-b)*(s-c));
			double cr=a*b*c/(4.0*Area);
			return cr;
		}

		/// <summary>
		///It initialize this triangle from a string.
		/// </summary>
		public void FromString(string str)
		{ 
			if (str==null)return;
			string [] values=str.Split(new char[]{';'});
			// Only exactly three ';' parts are accepted; any other count leaves the points
			// unchanged.
			if (values.Length==3)
			{	mp1.FromString(values[0]);
				mp2.FromString(values[1]);
				mp3.FromString(values[2]);						
			}
		}
		/// <summary>
		///It returns the triangle as a string.
		/// </summary>
		public string ToString(Serializer serializer)
		{
			return ToString(serializer.DoublePrecisionFormat);
		}
		/// <summary>
		///It returns the string representation of triangle.
		/// </summary>
		public override string ToString()
		{
			return ToString("0.00000000");
		}
		/// <summary>
		///It returns the string representation of triangle.
		/// </summary>
		public string ToString(string format)
		{
			return mp1.ToString(format) + ";" + mp2.ToString(format) +";" + mp3.ToString(format);
		}
		public int GetCompareHashCode()
		{
			int hash = 17;
			hash = hash*23 + Globals.GetCompareHash(P1);			
			hash = hash*23 + Globals.GetCompareHash(P2);			
			hash = hash*23 + Globals.GetCompareHash(P3);			
			return hash;
		}
		#endregion
	}
}
