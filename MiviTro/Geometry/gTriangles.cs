using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
namespace MiviTro.Geometry
{
	/// <summary>
	/// This class presents a collection of gTriangle items.
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[ComDefaultInterfaceAttribute(typeof(IgTriangles))]
	[Guid("BD2817FC-445D-48d6-A468-082387A5DE6C")]
	[ComVisibleAttribute(true)]
	public class gTriangles : BaseObject,IEnumerable,IVDSerialise,ICloneable,IgTriangles,ICompareHash
	{
		#region Members
		/// <summary>
		/// Backing store for the triangles; AddItem stores the given reference, while AddRange and
		/// Clone store deep copies.
		/// </summary>
		private vdArray<gTriangle> mList=new vdArray<gTriangle> ();		
		#endregion
		#region Methods
		/// <summary>
		///It adds an item at the list.
		/// </summary>
		public void AddItem(gTriangle value)
		{
			mList.AddItem(value);
		}
		/// <summary>
		///It adds an item at the list.
		/// </summary>
		public void Add(object item)
		{
			// A non-gTriangle argument becomes null through the "as" cast, and that null is what
			// gets added.
			AddItem(item as gTriangle);
		}
		/// <summary>
		///It returns an IEnumerator for the collecttion.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}
		/// <summary>
		///It gets or sets an item with index "index".
		/// </summary>
		public virtual gTriangle this[int index]
		{
			get
			{
				return mList[index];		
			}
			set
			{
				mList[index]=value;
			}
		}
		/// <summary>
		///It returns the count of items added in the list.
		/// </summary>
		public virtual int Count
		{
			get
			{
				return mList.Count;
			}
		}
		/// <summary>
		/// It adds all items from a value.
		/// </summary>
		public void AddRange(gTriangles c)
		{
			if (c==null)return ;
			// Each triangle is cloned, so changing the source afterwards does not affect this
			// collection.
			foreach (gTriangle t in c)mList.AddItem((gTriangle)t.Clone());
		}
		/// <summary>
		/// It returns a copy of the this.
		/// </summary>
		public object Clone()
		{
			gTriangles Triangles=new gTriangles();
			Triangles.AddRange(this);
			return Triangles;
		}
		/// <summary>
		/// Multiplies the points of the triangles in this collection and the 
		/// for each item uses the method gTriangle.TransformBy().
		/// </summary>
		public void TransformBy(Matrix xform)
		{	foreach (gTriangle t in this)t.TransformBy(xform);
		}
		/// <summary>
		/// Private helper method => slices every traingle of the collection.
		/// </summary>
		private gTriangles slice0()
		{
			// Expects the triangles already moved so the cutting plane is z=0; it keeps the part
			// with z above zero.
			gTriangles tris=new gTriangles();
			gPoint p1,p2,p3;
			foreach (gTriangle tr in this)
			{	
				p1=tr.P1;p2=tr.P2;p3=tr.P3;
				// A triangle with every vertex on or below z=0 (within 1e-07) is dropped
				// completely.
				if ((Globals.AreEqual(p1.z,0.0,1e-07) || p1.z<0.0) &&
					(Globals.AreEqual(p2.z,0.0,1e-07) || p2.z<0.0) &&
					(Globals.AreEqual(p3.z,0.0,1e-07) || p3.z<0.0) )
					continue;
				// A triangle with every vertex on or above z=0 is kept as it is, by reference and
				// not as a copy.
				if ((Globals.AreEqual(p1.z,0.0,1e-07) || p1.z>0.0) &&
					(Globals.AreEqual(p2.z,0.0,1e-07) || p2.z>0.0) &&
					(Globals.AreEqual(p3.z,0.0,1e-07) || p3.z>0.0))
				{	tris.AddItem(tr);continue;
				}
				gPoint xp1,xp2,xp3;
				// Each edge is tested against the plane through the origin; a status of 1 marks an
				// edge that crosses it, and the crossing point is returned in xp.
				int stat12=Globals.Intersection3DSegmentPlane(p1,p2,new Vector (),new gPoint (),out xp1);
				int stat23=Globals.Intersection3DSegmentPlane(p2,p3,new Vector (),new gPoint (),out xp2);
				int stat31=Globals.Intersection3DSegmentPlane(p3,p1,new Vector (),new gPoint (),out xp3);
				// Edges 1-2 and 2-3 cross, so p2 lies alone on one side. If p2 is above, one small
				// triangle is kept; otherwise the quadrilateral p1,p3,xp2,xp1 above is split into
				// two triangles.
				if (stat12==1 && stat23==1)
				{	if (p2.z>0.0) 
					{	tris.AddItem(new gTriangle (p2,xp1,xp2));
						continue;
					}
					tris.AddItem(new gTriangle (p1,p3,xp2));
					tris.AddItem(new gTriangle (p1,xp2,xp1));
					continue;
				}
				// Edges 1-2 and 3-1 cross, so p1 lies alone on one side.
				if (stat12==1 && stat31==1)
				{	if (p1.z>0.0)
					{	tris.AddItem(new gTriangle (p1,xp3,xp1));
						continue;
					}
					tris.AddItem(new gTriangle (p3,p2,xp1));
					tris.AddItem(new gTriangle (p3,xp1,xp3));
					continue;
				}
				// Edges 2-3 and 3-1 cross, so p3 lies alone on one side. A vertex lying exactly on
				// the plane can make no pair match, and then the triangle adds nothing.
				if (stat23==1 && stat31==1)
				{	if (p3.z>0.0)tris.AddItem(new gTriangle (p3,xp2,xp3));
					else
					{	tris.AddItem(new gTriangle (p2,p1,xp3));
						tris.AddItem(new gTriangle (p2,xp3,xp2));
					}
				}
			}
			return tris;
		}
		/// <summary>
		/// Private helper method => computes the volume of the collection.
		/// </summary>
		private double Volume0()
		{
			double sum=0.0;
			// Taking the absolute value of each term makes the sum independent of vertex winding;
			// each term is the prism volume between a triangle and z=0.
			foreach (gTriangle tr in this)sum+=Math.Abs(tr.Volume());
			return sum;
		}
		/// <summary>
		/// It slices the collection at the direction starting from the origin.
		/// The operation is executed over a copy.
		/// </summary>
		public gTriangles slice(gPoint origin,Vector direction)
		{
			Matrix m=new Matrix ();
			// The translation to the origin is applied first and then the frame that turns
			// direction into +Z, so the plane ends up as z=0 and "above" means the side the
			// direction points to.
			m.TranslateMatrix(new gPoint ()-origin);
			m.ApplyWCS2ECS(direction);
			// The cut runs on a clone, so this collection is never changed.
			gTriangles tments=this.Clone() as gTriangles;
			tments.TransformBy(m);
			gTriangles ts=tments.slice0();
			// The slice is moved back to world coordinates with the inverse matrix, which Volume
			// has no need to do.
			ts.TransformBy(m.GetInvertion());
			return ts;
		}
		/// <summary>
		/// It slices the collection at the direction starting from the origin 
		/// and computes the volume. The operation is executed over a copy.
		/// </summary>
		public double Volume(gPoint origin,Vector direction)
		{
			Matrix m=new Matrix ();
			m.TranslateMatrix(new gPoint ()-origin);
			m.ApplyWCS2ECS(direction);
			gTriangles tments=Clone() as gTriangles;
			tments.TransformBy(m);
			gTriangles ts=tments.slice0();
			// The volume is measured in the local frame, i.e. above the plane through origin along
			// direction.
			return ts.Volume0();
		}
		/// <summary>
		/// It computes the total area of all the traingles.
		/// </summary>
		public double Area()
		{
			double sum=0.0;
			foreach (gTriangle tr in this)sum+=tr.Area();
			return sum;
		}
		/// <summary>
		/// It removes all items.
		/// </summary>
		public void RemoveAll()
		{
			mList.RemoveAll();
		}
		/// <summary>
		/// It inserts an item at the list at the position Index.
		/// </summary>
		public void InsertAt(int index,gTriangle Object)
		{
			mList.InsertAt(index,Object);
		}
		/// <summary>
		/// It removes the item at the position Index.
		/// </summary>
		public void RemoveAt(int index)
		{
			mList.RemoveAt(index);
		}
		/// <summary>
		/// It removes the corresponding item.
		/// </summary> 
		public bool RemoveItem(gTriangle Object)
		{
			return mList.RemoveItem(Object);
		}
		public void RemoveLast()
		{
			mList.RemoveLast();
		}
		/// <summary>
		/// This method is used from Serializer class. This method is not called explicitly.
		/// </summary>
		public virtual  void Serialize(Serializer serializer)
		{
			mList.Serialize(serializer);
		}

		/// <summary>
		/// This method is used from DeSerializer class. This method is not called explicitly.
		/// </summary>
		public virtual  bool DeSerialize(DeSerializer deserializer,string fieldname,object value)
		{
			return mList.DeSerialize(deserializer,fieldname,value);
		}
		/// <summary>
		/// It returns the string representation of number of items in the collection.
		/// </summary>
		public override string ToString()
		{
			return Count.ToString()+" Items";
		}
		/// <summary>
		/// Checks for intersection points with gPoints region and saves them to the gPoints intPts.
		/// </summary>
		public bool IntersectWith(gPoints region,ref gPoints intPts)
		{
			if (intPts==null)intPts=new gPoints ();
			if (region==null || region.Count==0)return false;
			bool inter=false;
			// "|| inter" is placed last so every triangle is still tested and adds its points
			// after the first hit.
			foreach (gTriangle tr in this)inter=tr.IntersectWith(region,ref intPts) || inter;
			return inter;
		}

		/// <summary>
		/// It removes triangles having zero area.
		/// </summary>
		public int RemoveZeroAreaTriangles()
		{			
			return RemoveZeroAreaTriangles(Globals.DefaultAreaEquality);
		}
		/// <summary>
		/// It removes triangles having zero area considering the equality.
		/// </summary>
		public int RemoveZeroAreaTriangles(double equality)
		{
			gTriangles tr=new gTriangles ();
			int removed=0;
			foreach (gTriangle t in this)
			{	double area=t.Area();
				if (Globals.AreEqual(area,0.0,equality))
				{	removed++;continue;
				}
				tr.AddItem(t);
			}
			// Rebuilding the list from the survivors avoids removing items while enumerating. The
			// survivors are the same instances, not copies.
			RemoveAll();
			foreach (gTriangle t in tr)AddItem(t);
			return removed;
		}
		/// <summary>
		/// It removes the triangles that are completely inside a gPoints region
		/// and returns them as a gTriangles.
		/// </summary>
		public gTriangles RemoveInsideTriangles(gPoints region)
		{
			// A null region returns null and leaves the collection unchanged. A non-null region
			// always gives a collection, possibly empty.
			if (region==null)return null;
			gTriangles st=new gTriangles ();
			gTriangles tr=new gTriangles ();
			foreach (gTriangle t in this)
				if (t.IsInsideRegion(region))st.AddItem(t);
					else tr.AddItem(t);			
			RemoveAll();
			foreach (gTriangle t in tr)AddItem(t);
			return st;
		}
		/// <summary>
		/// It removes the triangles that are completely outside a gPoints region
		/// and returns them as a gTriangles.
		/// </summary>
		public gTriangles RemoveOutsideTriangles(gPoints region)
		{
			if (region==null)return null;
			gTriangles st=new gTriangles ();
			gTriangles tr=new gTriangles ();
			foreach (gTriangle t in this)
				if (!t.IsInsideRegion(region))st.AddItem(t);
					else tr.AddItem(t);			
			RemoveAll();
			foreach (gTriangle t in tr)AddItem(t);
			return st;
		}
		/// <summary>
		/// It computes the interpolation point. gTriangle.GetInterpolationPoint() for all triangles.
		/// </summary>
		public bool IsInsideInterpolation(gPoint pt)
		{
			foreach (gTriangle t in this)
				if (t.IsPointInThis(pt) && t.GetInterpolationPoint(pt))return true;
			return false;
		}
		/// <summary>
		/// Gets the slice region points. IsInsideInterpolation() is used for all the points.
		/// </summary>
		public gPoints GetSliceRegionPoints(vdArray<gPoints> SliceRegions,ushort precision)
		{
			gPoints sliceRegionPoints=new gPoints ();
			if (SliceRegions==null)return sliceRegionPoints;
			// The precision counts decimal digits, so precision 3 gives a tolerance of 0.001.
			double equal0=1.0/Math.Pow(10,(double)precision);

			double oldP=Globals.DefaultPointEquality;
			double oldL=Globals.DefaultLinearEquality;
			// The global tolerances are changed for the duration of the call and restored at the
			// end; an exception in between leaves them changed.
			Globals.DefaultPointEquality=equal0;Globals.DefaultLinearEquality=equal0;
			//Points that define each region
			foreach (gPoints array in SliceRegions)
				foreach (gPoint pt in array)sliceRegionPoints.AddUnique(new gPoint (pt),equal0);
			//Intersection between Slice regions
			for (int i = 0; i < SliceRegions.Count; i++) 
				for (int j = i + 1; j < SliceRegions.Count; j++) 
					SliceRegions[i].IntersectWith(SliceRegions[j],ref sliceRegionPoints);
			//Take all points of every triangle
			foreach (gPoint pt in sliceRegionPoints)IsInsideInterpolation(pt);				
			//Each normal section (slice line) interpolate all triangles
			foreach (gPoints section in SliceRegions)IntersectWith(section,ref sliceRegionPoints);				
			
			Globals.DefaultPointEquality=oldP;Globals.DefaultLinearEquality=oldL;
			return sliceRegionPoints;				
		}
		/// <summary>
		/// Returns the intersections of this with the plane as an array of gPoints. 
		/// </summary>
		public vdArray<gPoints> IntersectWithPlane(Vector PlaneNormal,gPoint PlanePoint,
			double Equality)
		{
			linesegments lns=new linesegments ();
			foreach (gTriangle tr in this)
			{	gPoint p1,p2;
				int stat=Globals.Intersection3DTrianglePlane(tr.mp1,tr.mp2,tr.mp3,
					PlaneNormal,PlanePoint,out p1,out p2);
				// Degenerate segments shorter than Equality are skipped, and duplicate segments
				// are merged before they are joined into curves.
				if (stat==1 && !Globals.AreEqual(p1.Distance3D(p2),0.0,Equality))
					lns.AddUnique(new linesegment (p1,p2),Equality);
			}
			return lns.getJoinCurves(Equality);
		}
		/// <summary>
		/// Internal method.
		/// </summary>
		internal void Sort(IComparer<gTriangle> comparer)
		{
			mList.Sort(comparer);
		}
		/// <summary>
		/// Internal method.
		/// </summary>
		internal void RemoveInternalPoints2D()
		{
			gPoints pts=new gPoints ();			
			foreach (gTriangle tr in this)
			{	if (pts.FindItem(tr.P1,Globals.DefaultPointEquality)==-1)
					pts.Add(tr.Clone() as gPoint);
				if (pts.FindItem(tr.P2,Globals.DefaultPointEquality)==-1)
					pts.Add(tr.Clone() as gPoint);
				if (pts.FindItem(tr.P3,Globals.DefaultPointEquality)==-1)
					pts.Add(tr.Clone() as gPoint);
			}
		}

		public int GetCompareHashCode()
		{
			int equal=Globals.CompareCollectionLimit;
			// Above the collection limit a constant 0 is returned, so hashing large collections
			// costs nothing.
			if (equal>0 && Count>equal)return 0;
			int hash = 17;
			for (int i=0;i<Count;i++)
			{	hash = hash*31 + this[i].GetCompareHashCode();
			}
			return hash;
		}

		#endregion
	}
}
