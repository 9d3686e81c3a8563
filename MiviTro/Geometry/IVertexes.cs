/*
 * COM-visible contract for an ordered, enumerable list of vertices that carry a bulge besides
 * coordinates, combining list editing with geometric queries such as area, length, bounding box,
 * closure, self-intersection, planarity and normal.
 */
using System;
using System.Collections;


namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("756FFCFC-25F7-4762-84ED-5F746C532124")]
	public interface IVertexes:IEnumerable
	{
		/// <summary>
		/// Add accepts a gPoint or a Vertex; only a Vertex carries a bulge, and the four-number
		/// overload below takes it explicitly.
		/// </summary>
		void Add(gPoint value);
	
     	void Add(Vertex value);

		void AddRange(gPoints c);

		void AddRange(Vertexes c);

		double Area();
	
		void ChangeOrder(Vertex Object,bool ToBack);
	
		/// <summary>
		/// Gets the number of elements contained in the ArrayList.
		/// </summary>
		int Count  { get;}

		int FindVertexPoint(gPoint pt);

		Box GetBox();

		void InsertAt(int index, Vertex Object);

		bool IsClosed();

		Vertex Last();
 
		double Length();
	
		void makeClosed();

		void RemoveAll();

		void RemoveAt(int index);

		void RemoveEqualPoints();

		bool RemoveItem(Vertex Object);

		void Reverse();
	
		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		Vertex this[int index] { get; set;}

		string ToString();

		void Add(double x, double y, double z, double bulge);
		bool SelfIntersect();	
		bool HasBulges();
		bool Is2D(double equality);
		bool Is2D(double equality, Vector planeNormal);
		gPoints GetSamplePoints(int curveResolution, double pixelSize);
		Vertexes GetTransformCopy(Matrix m);
		Vector GetNormal();

	}
}
