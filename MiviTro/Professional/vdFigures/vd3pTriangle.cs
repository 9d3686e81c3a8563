namespace MiviTro.Professional.vdFigures
{
	using MiviTro.Geometry;
	using MiviTro.Generics;
	using MiviTro.Serialize;
	using MiviTro.Actions;
	using MiviTro.Professional.vdPrimaries;
	using MiviTro.Professional.vdCollections;

	using System;
	using MiviTro.Professional.vdObjects;
	using GpcWrapper = MiviTro.Geometry.GpcWrapper;

	#region vd3pTriangle Class
	/// <summary>
	/// <para>vd3pTriangle class describes an triangle in 3D space along with its visibility flags that describe the edge visibility of the triangle.</para>
	/// <para>It is a <see cref="MiviTro.Geometry.gTriangle"/> plus some other properties and methods.</para>
	/// </summary>
	/// <remarks>
	/// <para>Triangle visibility flags are used in <see cref="vdFigures.vdPolyface"/> to indicate if two adjecent triangles have hidden their common edge.</para>
	/// </remarks>
	/// <seealso cref="MiviTro.Geometry.gTriangle">
	/// <seealso cref="vdFigures.vdPolyface">
	/// <seealso cref="vdFigures.vdPolyface.AddEdgesVisibilityFaces">
	/// <seealso cref="vdFigures.vdPolyface.AddNegativeVisibilityFaces">
	internal class vd3pTriangle : gTriangle
	{
		/// <summary>
		/// Local frame of the triangle: moves P1 to the origin and turns the normal V onto the z
		/// axis. It stays null when the three points give no normal.
		/// </summary>
		public Matrix Ecs;
		/// <summary>
		/// Unit normal from P1, P2, P3. It is null for a degenerate triangle, so users of V must
		/// check for null or test Ecs first.
		/// </summary>
		public Vector V;
		/// <summary>
		/// Marks a triangle as replaced or cut away without removing it from its list. Loops that
		/// hold indices into the list can then keep running while pieces are appended.
		/// </summary>
		public bool Deleted;
		/// <summary>
		/// Edge visibility flags, one per edge (P1-P2, P2-P3, P3-P1). CreatePolyface writes them as
		/// the sign of each vertex index.
		/// </summary>
		public bool Visibility12 = true;
		public bool Visibility23 = true;
		public bool Visibility31 = true;
		/// <summary>
		/// Color index carried into the fifth face slot. Cover faces created here always use -1.
		/// </summary>
		public short Color=-1;
		/// <summary>
		/// Constructor
		/// </summary>
		public vd3pTriangle()
		{

		}
		/// <summary>
		/// Constructor using three gPoint structures, each one the point of the triangle.
		/// Also it initializes the visibility flags and the color index.
		/// </summary>
		/// <param name="P1">Undocumented.</param>
		/// <param name="P2">Undocumented.</param>
		/// <param name="P3">Undocumented.</param>
		/// <param name="vis12">Undocumented.</param>
		/// <param name="vis23">Undocumented.</param>
		/// <param name="vis31">Undocumented.</param>
		/// <param name="color">Undocumented.</param>
		/// <param name="deleted">Undocumented.</param>
		/// <returns>No return value.</returns>
		/// <remarks>
		/// <para>Three points can define many different triangles. These triangles defined by the give three points
		/// has a normal vector as well as a transform matrix that represents the WCS.</para>
		/// </remarks>
		public vd3pTriangle(gPoint P1, gPoint P2, gPoint P3, bool vis12, bool vis23, bool vis31, short color, bool deleted)
		{
			// The points are copied, so later edits to the caller's points do not move this
			// triangle.
			this.mp1.CopyFrom(P1);
			this.mp2.CopyFrom(P2);
			this.mp3.CopyFrom(P3);
			this.Visibility12 = vis12;
			this.Visibility23 = vis23;
			this.Visibility31 = vis31;
			this.Color = color;
			this.Deleted = deleted;
			// The normal and frame must be computed after all three points are set, because both
			// depend on them.
			UpdateProperties();
		}
		/// <summary>
		/// Recomputes V and Ecs from the current points. Code that assigns mp1..mp3 directly does
		/// not call this, so V and Ecs keep the values from construction.
		/// </summary>
		void UpdateProperties()
		{
			// Clears V first, so a failed normal calculation leaves V null and Ecs unset.
			this.V = null;
			if (Vector.CalculateNormal3P(this.mp1, this.mp2, this.mp3, out V))
			{
				this.Ecs = new Matrix();
				// Translates first and rotates second, so P1 maps to the origin and the triangle
				// plane maps to z = 0.
				this.Ecs.TranslateMatrix(new gPoint() - this.mp1);
				this.Ecs.ApplyWCS2ECS(this.V);
			}
		}
		/// <summary>
		/// Constructor using three gPoint structures, each one the point of the triangle.
		/// Also it initializes the visibility flags and the color index. It is denoted as non-deleted.
		/// </summary>
		/// <param name="P1">Undocumented.</param>
		/// <param name="P2">Undocumented.</param>
		/// <param name="P3">Undocumented.</param>
		/// <param name="vis12">Undocumented.</param>
		/// <param name="vis23">Undocumented.</param>
		/// <param name="vis31">Undocumented.</param>
		/// <param name="color">Undocumented.</param>
		/// <returns>No return value.</returns>
		/// <remarks>
		/// <para>Three points can define many different triangles. These triangles defined by the give three points
		/// has a normal vector as well as a transform matrix that represents the WCS.</para>
		/// <para>It is denoted as non-deleted.</para>
		/// </remarks>
		public vd3pTriangle(gPoint P1, gPoint P2, gPoint P3, bool vis12, bool vis23, bool vis31, short color)
		{
			this.mp1.CopyFrom(P1);
			this.mp2.CopyFrom(P2);
			this.mp3.CopyFrom(P3);
			this.Visibility12 = vis12;
			this.Visibility23 = vis23;
			this.Visibility31 = vis31;
			this.Color = color;
			this.Deleted = false;
			UpdateProperties();
		}
		/// <summary>
		/// Returns a new vd3pTriangle which is a clone of this triangle.
		/// </summary>
		/// <returns>A new vd3pTriangle which is a clone of this triangle.</returns>
		public override object Clone()
		{
			// Deep copy: points, normal and frame are cloned, so changing the copy never moves the
			// source triangle.
			vd3pTriangle tri = new vd3pTriangle();
			tri.mp1 = this.mp1.Clone() as gPoint;
			tri.mp2 = this.mp2.Clone() as gPoint;
			tri.mp3 = this.mp3.Clone() as gPoint;
			tri.Visibility12 = this.Visibility12;
			tri.Visibility23 = this.Visibility23;
			tri.Visibility31 = this.Visibility31;
			tri.Deleted = this.Deleted;
			tri.Color = this.Color;
			// V and Ecs are copied only when present, so a degenerate source gives a clone with
			// null V and null Ecs.
			if (this.V != null)
			{
				tri.V = (this.V as gPoint).Clone() as Vector;
			}
			if (this.Ecs != null)
			{
				tri.Ecs =this.Ecs.Clone() as Matrix;
			}
			return tri;
		}

		/// <summary>
		/// Creates and returns a <see cref="MiviTro.Geometry.gTriangles"/> instance that represents the <see cref="vdFigures.vdPolyface"/> triangle list. It is used to create a <see cref="MiviTro.Geometry.gTriangles"/> object from a polyface.
		/// </summary>
		/// <param name="pface">The source <see cref="vdFigures.vdPolyface"/> to retrieve the triangles.</param>
		/// <returns>A new <see cref="MiviTro.Geometry.gTriangles"/> instance that represents the <see cref="vdFigures.vdPolyface"/> triangle list.</returns>
		/// <remarks>See <see cref="vdFigures.vdPolyface.ConvertToMesh"/> for an example of how to use this method.</remarks>
		/// <seealso cref="vdFigures.vdPolyface">
		public static gTriangles CreateFromPolyface(vdPolyface pface)
		{
			// The default splits quads with a visible diagonal, because KeepFacevisibility is
			// false.
			return CreateFromPolyface(pface, false);
		}

		/// <summary>
		/// Creates and returns a <see cref="MiviTro.Geometry.gTriangles"/> instance that represents the <see cref="vdFigures.vdPolyface"/> triangle list. It is used to create a <see cref="MiviTro.Geometry.gTriangles"/> object from a polyface.
		/// </summary>
		/// <param name="pface">The source <see cref="vdFigures.vdPolyface"/> to retrieve the triangles.</param>
		/// <param name="KeepFacevisibility">A flag indicating whether to keep the face edges visbility of the <see cref="vdFigures.vdPolyface"/>(TRUE) or not.</param>
		/// <returns>A new <see cref="MiviTro.Geometry.gTriangles"/> instance that represents the <see cref="vdFigures.vdPolyface"/> triangle list.</returns>
		/// <remarks>See <see cref="vdFigures.vdPolyface.ConvertToMesh"/> for an example of how to use this method.</remarks>
		/// <seealso cref="vdFigures.vdPolyface">
		public static gTriangles CreateFromPolyface(vdPolyface pface, bool KeepFacevisibility)
		{
			gTriangles result = new gTriangles();
			// FaceList holds 5 entries per face: four 1-based vertex indices, whose sign is the
			// visibility of the edge starting there, followed by the color. For example, entries
			// 3,-4,5,6,2 give vertices 3..6, an invisible edge 4-5 and color 2.
			for (int i = 0; i < pface.FaceList.Count; i += 5)
			{
				// Math.Abs removes the visibility sign and the -1 turns the 1-based index into a
				// list index. An index of 0 would fail here.
				gPoint P1 = pface.VertexList[Math.Abs(pface.FaceList[i]) - 1];
				gPoint P2 = pface.VertexList[Math.Abs(pface.FaceList[i + 1]) - 1];
				gPoint P3 = pface.VertexList[Math.Abs(pface.FaceList[i + 2]) - 1];
				gPoint P4 = pface.VertexList[Math.Abs(pface.FaceList[i + 3]) - 1];

				// A quad with two equal neighbouring vertices is really a triangle. It is emitted
				// once, and the duplicated corner and its zero-length edge are dropped.
				if (Globals.AreEqualPoint(P1, P2))
				{//taining triangle

					// P1 equals P2, so the edges kept are P2-P3, P3-P4 and P4-P1, and their
					// visibility comes from entries 1, 2 and 3.
					result.AddItem(new vd3pTriangle(P1, P3, P4, pface.FaceList[i + 1] > 0, pface.FaceList[i + 2] > 0, pface.FaceList[i + 3] > 0, (short)pface.FaceList[i + 4], false));

				}
				else if (Globals.AreEqualPoint(P2, P3))
				{//taining triangle

					result.AddItem(new vd3pTriangle(P1, P2, P4, pface.FaceList[i] > 0, pface.FaceList[i + 2] > 0, pface.FaceList[i + 3] > 0, (short)pface.FaceList[i + 4], false));

				}
				else if (Globals.AreEqualPoint(P3, P4))
				{//taining triangle

					result.AddItem(new vd3pTriangle(P1, P2, P3, pface.FaceList[i] > 0, pface.FaceList[i + 1] > 0, pface.FaceList[i + 2] > 0, (short)pface.FaceList[i + 4], false));

				}
				else if (Globals.AreEqualPoint(P4, P1))
				{//taining triangle

					result.AddItem(new vd3pTriangle(P1, P2, P3, pface.FaceList[i] > 0, pface.FaceList[i + 1] > 0, pface.FaceList[i + 2] > 0, (short)pface.FaceList[i + 4], false));

				}
				else
				{
					result.AddItem(new vd3pTriangle(P1, P2, P3, pface.FaceList[i] > 0, pface.FaceList[i + 1] > 0, !KeepFacevisibility, (short)pface.FaceList[i + 4], false));
					result.AddItem(new vd3pTriangle(P1, P3, P4, !KeepFacevisibility, pface.FaceList[i + 2] > 0, pface.FaceList[i + 3] > 0, (short)pface.FaceList[i + 4], false));
				}
			};
			return result;
		}
		/// <summary>
		/// Creates a <see cref="vdFigures.vdPolyface"/> which represents a <see cref="MiviTro.Geometry.gTriangles"/> object.
		/// </summary>
		/// <param name="pface">The destination <see cref="vdFigures.vdPolyface"/>.</param>
		/// <param name="triangles">The source <see cref="MiviTro.Geometry.gTriangles"/>.</param>
		/// <returns>No return value.</returns>
		/// <remarks>See <see cref="vdFigures.vdPolyface.ConvertToMesh"/> for an example of how to use this method.</remarks>
		/// <seealso cref="vdFigures.vdPolyface">
		public static void CreatePolyface(vdPolyface pface, gTriangles triangles)
		{
			// Null or empty input leaves pface untouched. Its lists are not even replaced.
			if (triangles == null || triangles.Count == 0) return;
			// Existing vertices and faces are kept, and the triangles are appended after them.
			gPoints vlist = new gPoints();
			vlist.AddRange(pface.VertexList);
			Int32Array flist = new Int32Array();
			flist.AddRange(pface.FaceList);
			foreach (vd3pTriangle tr in triangles)
			{
				if (!tr.Deleted)
				{
					// Each triangle gets three new vertices of its own, with no sharing or
					// merging. A mesh of n triangles grows by 3n vertices.
					vlist.Add(tr.P1);
					// The count after Add is the 1-based index of the vertex just added. For
					// example, with 10 existing vertices the triangle becomes the face
					// 11,12,13,11.
					int V1 = vlist.Count;
					flist.AddItem(V1 * (tr.Visibility12 ? 1 : -1));
					vlist.Add(tr.P2);
					flist.AddItem(vlist.Count * (tr.Visibility23 ? 1 : -1));
					vlist.Add(tr.P3);
					flist.AddItem(vlist.Count * (tr.Visibility31 ? 1 : -1));
					// The fourth index repeats the first, so the triangle is stored as a quad with
					// equal third and fourth corners. CreateFromPolyface folds that case back into
					// one triangle.
					flist.AddItem(V1 * (tr.Visibility12 ? 1 : -1));
					flist.AddItem(tr.Color);
				}
			}
			pface.VertexList = vlist;
			pface.FaceList = flist;
			return;
		}

		/// <summary>
		/// Used to test if a point is inside from a list of <see cref="MiviTro.Geometry.gTriangle"/> or not.
		/// </summary>
		/// <param name="triangles">The source list of <see cref="MiviTro.Geometry.gTriangle"/> that defines our object.</param>
		/// <param name="point">The container point.</param>
		/// <param name="bbox">The <see cref="MiviTro.Geometry.Box"/> of the polyface.</param>
		/// <param name="vlist">The source list of Vertexes of the <see cref="MiviTro.Geometry.gTriangle"/> object that defines our object.</param>
		/// <returns>An Integer value indicating the test result. See below.</returns>
		/// <remarks>
		/// <para>Possible values</para>
		/// <list type="table">
		/// <listheader>
		/// <term>value</term>
		/// <description>Description</description>
		/// </listheader>
		/// <item>
		/// <term>0</term>
		/// <description>Means outside the given list if triangles.</description>
		/// </item>
		/// <item>
		/// <term>1</term>
		/// <description>Means inside the given list if triangles.</description>
		/// </item>
		/// <item>
		/// <term>2</term>
		/// <description>Means on the edge of the given list if triangles.</description>
		/// </item>
		/// </list>
		/// </remarks>
		public static int IspointInside(gTriangles triangles, gPoint point, Box bbox, gPoints vlist)
		{
			// The ray length is 5 times the largest box dimension, so the far end lies outside the
			// mesh. For example, a 10 x 4 x 2 box gives 50.
			double dist = Math.Max(bbox.Width, bbox.Height);
			dist = Math.Max(dist, bbox.Thickness);
			dist *= 5;
			gPoint outp = new gPoint();
			// The ray direction goes from a mesh vertex through the point. The vertex must differ
			// from the point in all three coordinates, which keeps the ray off the axis-aligned
			// directions. If no vertex qualifies, outp stays at the default point.
			foreach (gPoint vl in vlist)
			{
				if ((!Globals.AreEqualLength(vl.z, point.z))
					&& (!Globals.AreEqualLength(vl.x, point.x))
					&& (!Globals.AreEqualLength(vl.y, point.y)))
					{
					outp = point + (gPoint)(new Vector(vl, point) * dist);
					break;
				}				
			}
			gPoints tmppts = new gPoints();
			Matrix mtrx = new Matrix();
			foreach (vd3pTriangle trn in triangles)
			{
				// A point lying in the plane of a triangle and inside it counts as on the surface
				// and ends the test at once.
				if (Globals.AreEqualLength(Globals.DistancePointToPlane(point, trn.V, trn.P1), 0))
				{
					if (Globals.PointInTriangle3D(point, trn.P1, trn.P2, trn.P3, Globals.DefaultPointEquality, trn.V, trn.Ecs))
					{//on edge
						return 2;
					}
				}
				gPoint pt = new gPoint();
				int ret = Globals.Intersection3DSegmentPlane(outp, point, trn.V, trn.P1, out pt);
				if (ret != 0)
				{
					// With a null hit point, the point itself is used as the crossing.
					if (pt == null) pt = point;
					bool incls = Globals.PointInTriangle3D(pt, trn.P1, trn.P2, trn.P3, Globals.DefaultPointEquality, trn.V, trn.Ecs);
					if (incls)
					{
						tmppts.Add(pt);
					}
				}
			};
			// A ray passing through a shared edge or vertex hits two or more triangles at the same
			// place. Duplicates are removed so such a hit counts once in the parity.
			tmppts.RemoveEqualPoints();
			int inrlen = tmppts.Count;
			// Even-odd rule: an even number of distinct crossings means outside, and an odd number
			// means inside.
			if (inrlen % 2 == 0){
				return 0;
			}else{
				return 1;
			}
		}
		/// <summary>
		/// Cuts the triangles with a plane through origin whose normal is direction. The part on
		/// the negative side of the normal is kept and the rest is marked Deleted. The list is
		/// changed in place and returned in world coordinates. The return value is the number of
		/// triangles that cross the plane.
		/// </summary>
		static int Slice(ref gTriangles triangles, gPoint origin, Vector direction, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility)
		{
			int intrCnt = 0;
			Matrix mtrx = new Matrix();
			// After this transform the cutting plane is local z = 0. The z sign of a point then
			// tells which side of the plane it is on.
			mtrx.TranslateMatrix(new gPoint()-origin);
			mtrx.ApplyWCS2ECS(direction);
			triangles.TransformBy(mtrx);
			linesegments allsegms = new linesegments();
			// The count is taken before the loop, so pieces appended during the loop are not
			// visited again.
			int trlen = triangles.Count;
			for (int i = 0; i < trlen; i++)
			{
				vd3pTriangle tri = triangles[i] as vd3pTriangle;
				// Triangles entirely on the positive side, touching within 1e-7 included, are
				// dropped. This includes triangles lying flat in the plane.
				if ((Globals.AreEqual(tri.P1.z, 0.0, 1e-07) || (tri.P1.z > 0)) &&
					(Globals.AreEqual(tri.P2.z, 0.0, 1e-07) || (tri.P2.z > 0))&&
					(Globals.AreEqual(tri.P3.z, 0.0, 1e-07) || (tri.P3.z > 0)))
				{
					tri.Deleted = true;//delete part above the slice;
					continue;
				}
				else
				{
					// Triangles entirely on the kept side stay as they are. An edge of theirs
					// lying in the plane becomes part of the cover outline.
					if ((Globals.AreEqual(tri.P1.z, 0.0, 1e-07) || (tri.P1.z < 0)) &&
						(Globals.AreEqual(tri.P2.z, 0.0, 1e-07) || (tri.P2.z < 0))&&
						(Globals.AreEqual(tri.P3.z, 0.0, 1e-07) || (tri.P3.z < 0)))
					{
						if (!CreateCoverFaces) continue;
						//the cover area must be calculated here, we can add it to linesegments and later we can join the curves for building cover triangles
						if (Globals.AreEqual(tri.P1.z, 0.0, 1e-07) && Globals.AreEqual(tri.P2.z, 0.0, 1e-07))
						{
							// AddUnique keeps the shared edge of two neighbouring triangles once,
							// so the joined outline has no doubled segments.
							allsegms.AddUnique(new linesegment(tri.P1, tri.P2), 1e-07);
							continue;
						}
						if (Globals.AreEqual(tri.P2.z, 0.0, 1e-07) && Globals.AreEqual(tri.P3.z, 0.0, 1e-07))
						{
							allsegms.AddUnique(new linesegment(tri.P2, tri.P3), 1e-07);
							continue;
						}
						if (Globals.AreEqual(tri.P3.z, 0.0, 1e-07) && Globals.AreEqual(tri.P1.z, 0.0, 1e-07))
						{
							allsegms.AddUnique(new linesegment(tri.P3, tri.P1), 1e-07);
							continue;
						}
						continue;
					}
				}
				gPoint hpout1, hpout2, hpout3;
				// Each edge is tested against the cutting plane in local coordinates.
				int hp = Globals.Intersection3DSegmentPlane(tri.P1, tri.P2, new Vector(), new gPoint(), out hpout1);
				int hp2 = Globals.Intersection3DSegmentPlane(tri.P2, tri.P3, new Vector(), new gPoint(), out hpout2);
				int hp3 = Globals.Intersection3DSegmentPlane(tri.P3, tri.P1, new Vector(), new gPoint(), out hpout3);
				// A hit at an edge end point is not a crossing, because the vertex is already on
				// the plane. Setting hp to 0 keeps only crossings inside an edge, so the cases
				// below see at most two.
				if ((hpout1 != null) && (Globals.AreEqualPoint(tri.P1, hpout1)) ||
					(hpout1 != null) && (Globals.AreEqualPoint(tri.P2, hpout1)))
				{
					hp=0;
				}
				if ((hpout2 != null) && (Globals.AreEqualPoint(tri.P2, hpout2)) ||
					(hpout2 != null) && (Globals.AreEqualPoint(tri.P3, hpout2)))
				{
					hp2 = 0;
				}
				if ((hpout3 != null) && (Globals.AreEqualPoint(tri.P3, hpout3)) ||
					(hpout3 != null) && (Globals.AreEqualPoint(tri.P1, hpout3)))
				{
					hp3 = 0;
				}
				// Edge P1-P2 is crossed. The second crossing is on P2-P3, on P3-P1, or at vertex
				// P3 when neither is crossed.
				if (hp == 1)
				{
					intrCnt++;
					if (hp2 == 1)
					{
						if (CreateCoverFaces) allsegms.AddUnique(new linesegment(hpout1, hpout2), 1e-07);
						// P1 is above the plane, so the triangle is moved onto the kept corner P2
						// by replacing P1 and P3 with the crossing points.
						if (tri.P1.z > 0)//case ->[1]
						{
							tri.mp1 = new gPoint(hpout1);//alter
							tri.mp3 = new gPoint(hpout2);//alter two
							tri.Visibility31 = CreatedFacesEdgesVisibility;
						}
						else//case->[4]
						{
							// P1 and P3 are below the plane, so the kept part is a quad. It
							// becomes an appended triangle plus this triangle reshaped.
							triangles.AddItem(new vd3pTriangle(tri.P1, hpout1, hpout2, tri.Visibility12, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, tri.Color, false));//extend !!!
							tri.mp2 = new gPoint(hpout2);//alter
							tri.Visibility12 = CreatedFacesEdgesVisibility;
						}
						continue;//done!
					}
					if (hp3 == 1)
					{
						if (CreateCoverFaces) allsegms.AddUnique(new linesegment(hpout1, hpout3), 1e-07);
						// P1 and P3 are above the plane, so P2 alone is kept. The quad part is
						// split into an appended triangle and this triangle reshaped.
						if (tri.P1.z > 0)//case-<[2]
						{
							triangles.AddItem(new vd3pTriangle(hpout1, tri.P2, hpout3, tri.Visibility12, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, tri.Color, false));//extend !!!
							tri.mp1 = new gPoint(hpout3);//alter
							tri.Visibility12 = CreatedFacesEdgesVisibility;
						}
						else//case-<[5]
						{							
							tri.mp2 = new gPoint(hpout1);//alter
							tri.mp3 = new gPoint(hpout3);//alter two
							tri.Visibility23 = CreatedFacesEdgesVisibility;
						}
						continue;//done!
					}
					// The other crossing is vertex P3 itself, which lies on the plane. Only the
					// side of P1 decides which half is kept.
					if (CreateCoverFaces) allsegms.AddUnique(new linesegment(hpout1, tri.P3), 1e-07);
					if (tri.P1.z > 0)//case-<[3]
					{
						tri.mp1 = new gPoint(hpout1);//alter
						tri.Visibility31 = CreatedFacesEdgesVisibility;
					}
					else//case-<[6]
					{
						tri.mp2 = new gPoint(hpout1);//alter
						tri.Visibility23 = CreatedFacesEdgesVisibility;
					}
					continue;//done !
				}

				// P1-P2 is not crossed, so the crossings are on P2-P3 and either P3-P1 or vertex
				// P1.
				if (hp2 == 1)
				{
					intrCnt++;
					if (hp3 == 1)
					{
						if (CreateCoverFaces) allsegms.AddUnique(new linesegment(hpout2, hpout3), 1e-07);
						if (tri.P1.z > 0)//return[1]
						{
							tri.mp1 = new gPoint(hpout3);//alter
							tri.mp2 = new gPoint(hpout2);//alter-two
							tri.Visibility12 = CreatedFacesEdgesVisibility;
						}
						else//return[4]
						{
							tri.mp3 = new gPoint(hpout3);//alter
							tri.Visibility23 = CreatedFacesEdgesVisibility;
							triangles.AddItem(new vd3pTriangle(tri.P2, hpout2, hpout3, tri.Visibility23, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, tri.Color, false));//extend !!!
						}
					}
					else
					{
						if (CreateCoverFaces) allsegms.AddUnique(new linesegment(tri.P1, hpout2), 1e-07);
						// The plane passes through P1 and crosses P2-P3, so the side of P2 decides
						// which half stays.
						if (tri.P2.z > 0)// return[2]
						{
							tri.mp2 = new gPoint(hpout2);//alter
							tri.Visibility12 = CreatedFacesEdgesVisibility;
						}
						else//return[5]
						{
							tri.mp3 = new gPoint(hpout2);//alter
							tri.Visibility31 = CreatedFacesEdgesVisibility;
						}
					}
					continue;
				}
				// Only P3-P1 is crossed, so the plane passes through vertex P2.
				if (hp3 == 1)
				{
					intrCnt++;
					if (CreateCoverFaces) allsegms.AddUnique(new linesegment(tri.P2, hpout3), 1e-07);
					if (tri.P1.z > 0)//return[3]
					{
						tri.mp1 = new gPoint(hpout3);//alter
						tri.Visibility12 = CreatedFacesEdgesVisibility;
					}
					else//return[6]
					{
						tri.mp3 = new gPoint(hpout3);//alter
						tri.Visibility23 = CreatedFacesEdgesVisibility;
					}
					
					continue;//done
				}
			}
			//If CreateCoverFaces = TRUE then match the results of hp1,hp2,hp3 among the triangles and create a new triangle list that define the cover area.
			if (CreateCoverFaces)
			{
				// The cut segments are joined into polylines with a 1e-6 join tolerance. This is
				// looser than the 1e-7 used when collecting them, so nearly matching end points
				// still link.
				vdArray<gPoints> lst = allsegms.getJoinCurves(1e-6);
				foreach (gPoints lst1 in lst)
				{
					lst1.RemoveEqualPoints();
					bool isclosed = lst1.IsClosed();
					// Three distinct points, or four with the first repeated, make one cover
					// triangle.
					if ((lst1.Count == 3) || (isclosed && (lst1.Count == 4)))
					{
						triangles.AddItem(new vd3pTriangle(lst1[0], lst1[1], lst1[2], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
					}else if ((lst1.Count == 4) || (isclosed && (lst1.Count == 5)))
					{
						// A four-point outline is split along the diagonal from point 0 to point
						// 3.
						triangles.AddItem(new vd3pTriangle(lst1[0], lst1[1], lst1[3], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
						triangles.AddItem(new vd3pTriangle(lst1[1], lst1[2], lst1[3], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
					}
					else
					{
						//the area must be non convex since the openned curves are not closed, so we must triangulate it here
						double aa = lst1.Area();
						// The sign of the signed area sets the triangulation normal, which makes
						// both windings give cover triangles.
						Vector Nrm = new Vector(0, 0, aa > 0 ? -1 : 1);
						gTriangles tlist = lst1.Triangulate(Nrm);
						if (tlist.Count != 0)
						{
							foreach (gTriangle eachTri in tlist)
							{
								triangles.AddItem(new vd3pTriangle(eachTri.P1, eachTri.P2, eachTri.P3, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
							}
						}
					}
				}
			}
			// The inverse transform puts every triangle, including the new cover triangles, back
			// in world coordinates.
			Matrix invM = mtrx.GetInvertion();
			triangles.TransformBy(invM);
			return intrCnt;
		}
		/// <summary>
		/// Cuts with the plane through the segment _pt1-_pt2 whose normal is direction. Only
		/// triangles reaching the negative side are processed. Triangles wholly on the other side
		/// are skipped, not deleted. Crossing triangles are split into pieces that all stay in the
		/// list, so the surface is subdivided along the cut. Cover faces go into
		/// CoverFacesTriangles, trimmed to the x range of the segment.
		/// </summary>
		static int Slice(ref gTriangles triangles, gPoint _pt1, gPoint _pt2, Vector direction, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility, ref gTriangles CoverFacesTriangles,bool KeepFaceVisibility)
		{
			int intrCnt = 0;
			bool makecover = CreateCoverFaces;
			Matrix mtrx = new Matrix();
			mtrx.TranslateMatrix(new gPoint() -_pt1);
			mtrx.ApplyWCS2ECS(direction);
			triangles.TransformBy(mtrx);
			// The segment end points are taken into the same local frame as the triangles, so
			// their x values can bound the cut.
			gPoint pt1 = mtrx.Transform(_pt1);
			gPoint pt2 = mtrx.Transform(_pt2);
			// The end points are ordered so that pt1.x <= pt2.x. The range test and the trimming
			// slices below depend on that order.
			if (pt1.x > pt2.x)
			{
				gPoint ptt = new gPoint(pt1);
				pt1 = new gPoint( pt2);
				pt2 = new gPoint( ptt);
			}
			linesegments allsegms = new linesegments();
			int trlen = triangles.Count;
			// This overload uses a 1e-6 tolerance, compared with 1e-7 in the plane overload.
			double Tol = 1e-6;//more
			for (int i = 0; i < trlen; i++)
			{
				vd3pTriangle tri = triangles[i] as vd3pTriangle;
				// makecover is reset for each triangle, so one triangle lying on the slice line
				// does not turn covers off for the rest.
				makecover = CreateCoverFaces;
				//if all the vertexes are on the slice line, then no cover action
				if (Globals.AreEqual(tri.P1.y, 0.0, Tol) && Globals.AreEqual(tri.P2.y, 0.0, Tol) && Globals.AreEqual(tri.P3.y, 0.0, Tol))
				{
					makecover = false;
				}
				// A triangle is processed only when at least one vertex lies clearly below z = 0.
				// Triangles entirely on or above the plane continue unchanged.
				if ((!Globals.AreEqual(tri.P1.z, 0.0, Tol) && (tri.P1.z < 0)) ||
					(!Globals.AreEqual(tri.P2.z, 0.0, Tol) && (tri.P2.z < 0)) ||
					(!Globals.AreEqual(tri.P3.z, 0.0, Tol) && (tri.P3.z < 0)))
				{
					if ((Globals.AreEqual(tri.P1.z, 0.0, Tol) || (tri.P1.z < 0)) &&
						(Globals.AreEqual(tri.P2.z, 0.0, Tol) || (tri.P2.z < 0)) &&
						(Globals.AreEqual(tri.P3.z, 0.0, Tol) || (tri.P3.z < 0)))
					{
						if (!makecover) continue;
						//the cover area must be calculated here, we can add it to linesegments and later we can join the curves for building cover triangles
						if (Globals.AreEqual(tri.P1.z, 0.0, Tol) && Globals.AreEqual(tri.P2.z, 0.0, Tol))
						{
							allsegms.AddUnique(new linesegment(tri.P1, tri.P2), Tol);
							continue;
						}
						if (Globals.AreEqual(tri.P2.z, 0.0, Tol) && Globals.AreEqual(tri.P3.z, 0.0, Tol))
						{
							allsegms.AddUnique(new linesegment(tri.P2, tri.P3), Tol);
							continue;
						}
						if (Globals.AreEqual(tri.P3.z, 0.0, Tol) && Globals.AreEqual(tri.P1.z,0.0,Tol))
						{
							allsegms.AddUnique(new linesegment(tri.P3, tri.P1), Tol);
							continue;
						}
						continue;
					}
				}
				else
				{
					continue;
				}
				//find the qualified triangles in a faster way
				bool inleftrigth = false;
				if (tri.P1.x < pt1.x && tri.P2.x < pt1.x && tri.P3.x < pt1.x)
				{
					inleftrigth = true;
				}
				else if (tri.P1.x > pt2.x && tri.P2.x > pt2.x && tri.P3.x > pt2.x)
				{
					inleftrigth = true;
				}
				gPoint hpout1, hpout2, hpout3;
				int hp = Globals.Intersection3DSegmentPlane(tri.P1, tri.P2, new Vector(), new gPoint(), out hpout1);
				int hp2 =Globals.Intersection3DSegmentPlane(tri.P2, tri.P3, new Vector(), new gPoint(), out hpout2);
				int hp3 = Globals.Intersection3DSegmentPlane(tri.P3, tri.P1, new Vector(), new gPoint(), out hpout3);
				// A hit at an edge end point is not counted as a crossing, as in the plane
				// overload.
				if ((hpout1 != null) && (Globals.AreEqualPoint(tri.P1, hpout1)) ||
					(hpout1 != null) && (Globals.AreEqualPoint(tri.P2, hpout1)))
				{
					hp = 0;
				}
				if ((hpout2 != null) && (Globals.AreEqualPoint(tri.P2, hpout2)) ||
					(hpout2 != null) && (Globals.AreEqualPoint(tri.P3, hpout2)))
				{
					hp2 = 0;
				}
				if ((hpout3 != null) && (Globals.AreEqualPoint(tri.P3, hpout3)) ||
					(hpout3 != null) && (Globals.AreEqualPoint(tri.P1, hpout3)))
				{
					hp3 = 0;
				}
				if (hp == 1)
				{
					intrCnt++;
					if (hp2 == 1)
					{
						if (makecover) allsegms.AddUnique(new linesegment(hpout1, hpout2), Tol);
						if (!inleftrigth)
						{
							// The original triangle becomes one piece and two appended triangles
							// cover the rest, so the three together fill the old area. New inner
							// edges are hidden when face visibility is kept.
							triangles.AddItem(new vd3pTriangle(tri.P1, hpout1, hpout2, tri.Visibility12, !KeepFaceVisibility, !KeepFaceVisibility, tri.Color, false));
							triangles.AddItem(new vd3pTriangle(tri.P1, hpout2, tri.P3, !KeepFaceVisibility, tri.Visibility23, tri.Visibility31, tri.Color, false));
							tri.mp1 = new gPoint(hpout1);//alter
							tri.mp3 = new gPoint(hpout2);//alter two
							tri.Visibility31 = !KeepFaceVisibility;
						}
						continue;//done!
					}
					if (hp3 == 1)
					{
						if (makecover) allsegms.AddUnique(new linesegment(hpout1, hpout3), Tol);
						if (!inleftrigth)
						{
							// The two appended triangles and the reshaped original fill the whole
							// triangle. Nothing is deleted.
							triangles.AddItem(new vd3pTriangle(tri.P1, hpout1, hpout3, tri.Visibility12, !KeepFaceVisibility, tri.Visibility31, tri.Color, false));//extend !!!
							triangles.AddItem(new vd3pTriangle(hpout1, tri.P2, hpout3, tri.Visibility12, !KeepFaceVisibility, !KeepFaceVisibility, tri.Color, false));
							tri.mp1 = new gPoint(hpout3);//alter
							tri.Visibility12 = !KeepFaceVisibility;
						}
						continue;//done!
					}
					if (makecover) allsegms.AddUnique(new linesegment(hpout1, tri.P3), Tol);
					if (!inleftrigth)
					{
						// The plane passes through P3, so one appended half plus the reshaped
						// original cover the triangle.
						triangles.AddItem(new vd3pTriangle(tri.P1, hpout1, tri.P3, tri.Visibility12, !KeepFaceVisibility, tri.Visibility31, tri.Color, false));
						tri.mp1 = new gPoint(hpout1);//alter
						tri.Visibility31 = !KeepFaceVisibility;
					}
					continue;//done !
				}

				if (hp2 == 1)
				{
					intrCnt++;
					if (hp3 == 1)
					{
						if (makecover) allsegms.AddUnique(new linesegment(hpout2, hpout3), Tol);
						if (!inleftrigth)
						{
							triangles.AddItem(new vd3pTriangle(tri.P1, tri.P2, hpout3, tri.Visibility12, !KeepFaceVisibility, tri.Visibility31, tri.Color, false));//extend !!!
							triangles.AddItem(new vd3pTriangle(tri.P2, hpout2, hpout3, tri.Visibility23, !KeepFaceVisibility, !KeepFaceVisibility, tri.Color, false));
							tri.mp1 = new gPoint(hpout3);//alter
							tri.mp2 = new gPoint(hpout2);//alter-two
							tri.Visibility12 = !KeepFaceVisibility;
						}
					}
					else
					{
						if (makecover) allsegms.AddUnique(new linesegment(tri.P1, hpout2), Tol);
						if (!inleftrigth)
						{
							triangles.AddItem(new vd3pTriangle(tri.P1, tri.P2, hpout2, tri.Visibility12, tri.Visibility23, !KeepFaceVisibility, tri.Color, false));//extend !!!
							tri.mp2 = new gPoint(hpout2);//alter
							tri.Visibility12 = !KeepFaceVisibility;
						}
					}
					continue;
				}
				if (hp3 == 1)
				{
					intrCnt++;
					if (makecover) allsegms.AddUnique(new linesegment(tri.P2, hpout3), Tol);
					if (!inleftrigth)
					{
						triangles.AddItem(new vd3pTriangle(tri.P1, tri.P2, hpout3, tri.Visibility12, !KeepFaceVisibility, tri.Visibility31, tri.Color, false));
						tri.mp1 = new gPoint(hpout3);//alter
						tri.Visibility12 = !KeepFaceVisibility;
					}
					continue;//done
				}
			}
			//If CreateCoverFaces = TRUE then match the results of hp1,hp2,hp3 among the triangles and create a new triangle list that define the cover area.
			if (CreateCoverFaces)
			{
				gTriangles moreTriangles = new gTriangles();
				vdArray<gPoints>lsts = allsegms.getJoinCurves(1e-6);//we need a tolerance here
				// A single joined outline is closed with one set of triangles.
				if (lsts.Count == 1)//convex hull, create an N sided polygon
				{
					foreach (gPoints lst1 in lsts)
					{
						gTriangles convexHull = new gTriangles();
						lst1.RemoveEqualPoints();
						bool isclosed = lst1.IsClosed();
						if ((lst1.Count == 3) || (isclosed && (lst1.Count == 4)))
						{
							convexHull.AddItem(new vd3pTriangle(lst1[0], lst1[1], lst1[2], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
						}
						else if ((lst1.Count == 4) || (isclosed && (lst1.Count == 5)))
						{
							convexHull.AddItem(new vd3pTriangle(lst1[0], lst1[1], lst1[3], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
							convexHull.AddItem(new vd3pTriangle(lst1[1], lst1[2], lst1[3], CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
						}
						else
						{
							//the area must be non convex since the openned curves are not closed, so we must triangulate it here
							double aa = lst1.Area();
							Vector Nrm = new Vector(0, 0, aa > 0 ? -1 : 1);
							lst1.RemoveInLinePoints();
							if (Globals.AreEqualPoint(lst1[0], lst1.Last()))
							{
								lst1.RemoveLast();
							}
							if (lst1.Count == 0)
							{
								// An outline reduced to nothing gives no cover and is skipped.
								continue;//something wrong
							}
							gTriangles tlist = lst1.Triangulate(Nrm);
							if (tlist.Count == 0) continue;
							foreach (gTriangle eachTri in tlist)
							{
								convexHull.AddItem(new vd3pTriangle(eachTri.P1, eachTri.P2, eachTri.P3, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
							}	
						}
						// The cover is trimmed to the span between pt1 and pt2 by two more plane
						// cuts with opposite x normals. What remains matches the covered length of
						// this curve segment.
						Slice(ref convexHull, pt1, new Vector(-1, 0, 0), false, CreatedFacesEdgesVisibility);//we need to cut it one more time to get it easier for the union operation to follow
						Slice(ref convexHull, pt2, new Vector(1, 0, 0), false, CreatedFacesEdgesVisibility);//we need to cut it one more time to get it easier for the union operation to follow
						CoverFacesTriangles.AddRange(convexHull);
					}
				}
				else//calculate union
				{
					//create clipping op array
					vdArray<GpcWrapper.ClippingOperation> ops = new vdArray<GpcWrapper.ClippingOperation>();
					foreach (gPoints lst1 in lsts)
					{
						ops.AddItem(GpcWrapper.ClippingOperation.GPC_XOR);
					}
					//use polygon clipper to calculate the union of the polygons in polyline array (create a cover for the open part of the shape that must be cut)
					object gpcpolygon = PolygonClipper.getCountoursPolygonObject(lsts, ops);
					vdArray<gPoints> countours = null;
					// If the clipper returns no polygon, no cover is made for this segment.
					if (gpcpolygon != null)
					{
						countours = PolygonClipper.getCountours(gpcpolygon, lsts);
					}
					//use the polylines to create a cover face for the cut
					gTriangles moretriangles = new gTriangles();
					if (countours != null)
					{
						foreach (gPoints pts in countours)
						{
							double aa = pts.Area();
							// The normal sign again follows the signed area, so each contour
							// triangulates whatever its winding.
							Vector Nrm = new Vector(0, 0, aa > 0 ? -1 : 1);
							gTriangles tlist = pts.Triangulate(Nrm);
							if (tlist.Count == 0) continue;
							foreach (gTriangle eachTri in tlist)
							{
								moretriangles.AddItem(new vd3pTriangle(eachTri.P1, eachTri.P2, eachTri.P3, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, CreatedFacesEdgesVisibility, -1, false));
							}
						}
						Slice(ref moretriangles, pt1, new Vector(-1, 0, 0), false, CreatedFacesEdgesVisibility);
						Slice(ref moretriangles, pt2, new Vector(1, 0, 0), false, CreatedFacesEdgesVisibility);
						CoverFacesTriangles.AddRange(moretriangles);
					}
				}
			}
			// Both the cut triangles and the cover triangles return to world coordinates, because
			// covers were built in the same local frame.
			Matrix invM = mtrx.GetInvertion();
			triangles.TransformBy(invM);
			CoverFacesTriangles.TransformBy(invM);
			return intrCnt;
		}


		/// <summary>
		/// For each <paramref name="triangles"/> member that is inside from the given closed <paramref name="curve"/> toward the "inside" (specified by the given point <paramref name="sideToKeep"/>), a new <see cref="MiviTro.Geometry.gTriangle"/> is added in <paramref name="ResultTriangles"/>.
		/// </summary>
		/// <param name="doc">The associated document, used in order to display a progressbar of the procedure.</param>
		/// <param name="triangles">The list of triangles to apply the boolean operation.</param>
		/// <param name="curve">The <see cref="vdFigures.vdPolyline"/> to apply.</param>
		/// <param name="sideToKeep">The point on which side to keep the triangles.</param>
		/// <param name="CreateCoverFaces">Creates the cover faces that close the cutted solid (set to <see langword="false"/>).</param>
		/// <param name="CreatedFacesEdgesVisibility">The created edges on the cutting areas should be visible of invisible.</param>
		/// <param name="ResultTriangles">Use it to return the result.</param>
		/// <returns>No return value.</returns>
		public static void CutWithClosedCurve(vdDocument doc, gTriangles triangles, vdCurve curve, gPoint sideToKeep, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility, ref gTriangles ResultTriangles)
		{
			// The default does not keep face visibility, so edges created by the cut are visible.
			CutWithClosedCurve(doc, triangles, curve, sideToKeep, CreateCoverFaces, CreatedFacesEdgesVisibility, ref ResultTriangles,false);
		}

		/// <summary>
		/// For each <paramref name="triangles"/> member that is inside from the given closed <paramref name="curve"/> toward the "inside" (specified by the given point <paramref name="sideToKeep"/>), a new <see cref="MiviTro.Geometry.gTriangle"/> is added in <paramref name="ResultTriangles"/>.
		/// </summary>
		/// <param name="doc">The associated document, used in order to display a progressbar of the procedure.</param>
		/// <param name="triangles">The list of triangles to apply the boolean operation.</param>
		/// <param name="curve">The <see cref="vdFigures.vdPolyline"/> to apply.</param>
		/// <param name="sideToKeep">The point on which side to keep the triangles.</param>
		/// <param name="CreateCoverFaces">Creates the cover faces that close the cutted solid (set to <see langword="false"/>).</param>
		/// <param name="CreatedFacesEdgesVisibility">The created edges on the cutting areas should be visible of invisible.</param>
		/// <param name="ResultTriangles">Use it to return the result.</param>
		/// <param name="KeepFacesVisibility">A flag indicating if the triangle local visibility edge flag should be preserved (set to <see langword="false"/>).</param>
		/// <returns>No return value.</returns>
		public static void CutWithClosedCurve(vdDocument doc, gTriangles triangles, vdCurve curve, gPoint sideToKeep,bool CreateCoverFaces, bool CreatedFacesEdgesVisibility,ref gTriangles ResultTriangles,bool KeepFacesVisibility)
		{
			// Missing document, curve or triangles returns without changing ResultTriangles.
			if (doc == null) return;
			if (curve == null) return;
			if (triangles == null) return;
			// The curve is sampled into a polyline. Each consecutive pair of samples becomes one
			// cutting plane, so curved parts are cut as chords.
			gPoints pts = curve.GetSamplePoints(0, 0);
			vdPolyline pl = curve as vdPolyline;
			if (pl != null)
			{
				// A closed polyline whose samples do not repeat the first point gets it appended,
				// so the last segment back to the start is also cut.
				if ((pl.Flag == MiviTro.Professional.Constants.VdConstPlineFlag.PlFlagCLOSE)
					&& (pts.IsClosed() != true))
				{
					pts.Add(pts[0]);
				}
			}
			vdPolyline TP = new vdPolyline();
			TP.VertexList.AddRange(pts);
			// The side point is taken into the curve's own frame, like the triangles below, and
			// compared there.
			sideToKeep = curve.ECSMatrix.GetInvertion().Transform(sideToKeep);
			// testres is the side of the curve that sideToKeep is on. Each segment's plane normal
			// is rotated by it, and the final keep test compares against it.
			double testres = TP.TestOffsetSide(sideToKeep);
			Matrix matr = curve.ECSMatrix;
			// triangles is transformed in place into the curve frame and transformed back at the
			// end. The caller's list also collects the Deleted flags and split pieces from the
			// cuts.
			triangles.TransformBy(matr.GetInvertion());
			if (doc != null)
			{
				doc.MeterProgress.start("vdPolyface Cut", pts.Count);
			}
			for (int i = 0; i < pts.Count - 1; i++)
			{
				if (doc != null) doc.MeterProgress.Progress();
				gTriangles newTriangles = new gTriangles();
				double cutAngle = Globals.FixAngle(pts[i].GetAngle(pts[i + 1]));
				// The normal turns 90 degrees from the segment direction, to the side given by
				// testres. For example, a segment along +x with testres 1 gives angle -90 degrees,
				// a normal along -y, and the kept side along +y.
				gPoint pt1 = gPoint.Polar(pts[i], cutAngle - (testres * 1.5707963267948), 1);
				Vector vec = new Vector(pts[i], pt1);
				// Cover faces of each segment go straight into ResultTriangles.
				Slice(ref triangles, pts[i], pts[i + 1], vec, CreateCoverFaces, CreatedFacesEdgesVisibility,ref newTriangles, KeepFacesVisibility);
				ResultTriangles.AddRange(newTriangles);
			}
			if (doc != null)
			{
				doc.MeterProgress.stop();
			}
			Vector Extru = curve.ExtrusionVector;
			//we check against the ResultTriangles because we have already created the cover so we are sure to find an inside ray each time
			if (doc != null)
			{
				doc.MeterProgress.start("Cut Finalize", triangles.Count);
			}
			// Only triangles not deleted by the cuts are tested. Each is kept when its center,
			// moved onto the curve's plane along the extrusion, lies on the kept side and not on
			// the curve itself.
			foreach (vd3pTriangle tri in triangles)
			{
				if (doc != null) doc.MeterProgress.Progress();
				if (tri.Deleted != true)
				{
					gPoint midPt = tri.CenterPoint();
					gPoint outPt;
					// The center is projected along the extrusion onto the plane through the first
					// sample, so the 2D side test works in the curve plane.
					int hp = Globals.Intersection3DSegmentPlane(midPt, midPt + (gPoint)Extru, Extru, pts[0], false, out outPt);
					if (hp != 0)
					{
						// Only z is replaced, so the side test uses the center's own x and y.
						if (hp == 1) midPt.z = outPt.z;
						double c1res = TP.TestOffsetSide(midPt);
						if ((c1res == testres) && (!pts.PointOnThis2d(midPt)))
						{
							// Kept triangles are added as clones, so later changes to triangles do
							// not change the result.
							ResultTriangles.AddItem(tri.Clone() as gTriangle);
						}
					}
				}
			}
			// Source and result both return to world coordinates. ResultTriangles is transformed
			// as a whole, so anything already in it before the call is transformed again.
			triangles.TransformBy(matr);
			ResultTriangles.TransformBy(matr);
			if (doc != null)
			{
				doc.MeterProgress.stop();
			}
		}

		/// <summary>
		/// Visibility given to the new cut edges in SliceKeepAll. It is static and shared by all
		/// callers.
		/// </summary>
		public static bool mCuttedEdgesVisibility = true;
		/// <summary>
		/// Returns the intersection segment of two polyface triangles(this one is the origintriangle).
		/// </summary>
		/// <param name="triangles">All the triangles of the second polyface.</param>
		/// <param name="origintriangle">One of the triangles of the first polyface.</param>
		/// <returns>The intersection linesegment of two polyface triangles.</returns>
		public static linesegments SliceIntersectionSegment(gTriangles triangles, vd3pTriangle origintriangle)
		{
			// A degenerate origin triangle has no frame and returns null. GetIntersectionPolylines
			// reads Count on the result without a null check.
			Matrix transformECS = origintriangle.Ecs;
			if (transformECS == null) return null;
			Matrix Invert = transformECS.GetInvertion();
			gPoint otpt = new gPoint();
			gPoint inpt, cpt;
			bool succesedToCutIncluded = false;
			vd3pTriangle clTr = origintriangle.Clone() as vd3pTriangle;
			// In the origin's frame the origin triangle lies in z = 0, so 2D tests on x and y are
			// valid against it.
			clTr.TransformBy(transformECS);
			double d1;
			double d2;
			double d3;
			int trlen = triangles.Count;
			linesegments Segms = new linesegments();
			// Segments closer than 1e-6 are merged as one.
			double tol = 1e-6;//more than tolerance, no double equality tolerance , so we do not to care
			for (int i = 0; i < trlen; i++)
			{
				vd3pTriangle tr = triangles[i] as vd3pTriangle;
				if (tr.Deleted != true)
				{
					// Signed distances of each vertex from the origin triangle's plane. Only
					// triangles with a vertex clearly on each side go on.
					d1 = Globals.DistancePointToPlane(tr.P1, origintriangle.V, origintriangle.P1);
					d2 = Globals.DistancePointToPlane(tr.P2, origintriangle.V, origintriangle.P1);
					d3 = Globals.DistancePointToPlane(tr.P3, origintriangle.V, origintriangle.P1);
					if ((!Globals.AreEqual(d1, 0.0, 1e-07) && (d1 < 0)) ||
						(!Globals.AreEqual(d2, 0.0, 1e-07) && (d2 < 0)) ||
						(!Globals.AreEqual(d3, 0.0, 1e-07) && (d3 < 0)))
					{
						if ((!Globals.AreEqual(d1, 0.0, 1e-07) && (d1 > 0)) ||
							(!Globals.AreEqual(d2, 0.0, 1e-07) && (d2 > 0)) ||
							(!Globals.AreEqual(d3, 0.0, 1e-07) && (d3 > 0)))
						{
							if (tr.Ecs != null)
							{
								//try to cancel the all positive or all negative as faster method
								d1 = Globals.DistancePointToPlane(origintriangle.P1, tr.V, tr.P1);
								d2 = Globals.DistancePointToPlane(origintriangle.P2, tr.V, tr.P1);
								d3 = Globals.DistancePointToPlane(origintriangle.P3, tr.V, tr.P1);
								if ((d1 > 0) && (d2 > 0) && (d3 > 0)) { continue; }
								if ((d1 < 0) && (d2 < 0) && (d3 < 0)) { continue; }
							}
							vd3pTriangle clTr2 = triangles[i].Clone() as vd3pTriangle;
							clTr2.TransformBy(transformECS);
							
							succesedToCutIncluded = false;
							gPoint hpout1, hpout2, hpout3;

							// The calls use the frame of the origin triangle, so each hit is where
							// this triangle crosses its plane.
							int hp = Globals.Intersection3DSegmentPlane(clTr2.P1, clTr2.P2, new Vector(), new gPoint(), out hpout1);
							int hp2 = Globals.Intersection3DSegmentPlane(clTr2.P2, clTr2.P3, new Vector(), new gPoint(), out hpout2);
							int hp3 =Globals.Intersection3DSegmentPlane(clTr2.P3, clTr2.P1, new Vector(), new gPoint(), out hpout3);							
							if ((hpout1 != null) && (Globals.AreEqualPoint(clTr2.P1, hpout1)) ||
								(hpout1 != null) && (Globals.AreEqualPoint(clTr2.P2, hpout1)))
							{
								hp = 0;
							}
							if ((hpout2 != null) && (Globals.AreEqualPoint(clTr2.P2, hpout2)) ||
								(hpout2 != null) && (Globals.AreEqualPoint(clTr2.P3, hpout2)))
							{
								hp2 = 0;
							}
							if ((hpout3 != null) && (Globals.AreEqualPoint(clTr2.P3, hpout3)) ||
								(hpout3 != null) && (Globals.AreEqualPoint(clTr2.P1, hpout3)))
							{
								hp3 = 0;
							}
							//find the intersection segment for this specific triangle, so now we have two intersection points that we should
							if (hp == 1)
							{
								if (hp2 == 1)
								{
									// The hits are mapped back to world coordinates only to test
									// them against the origin triangle. The segments added stay in
									// local coordinates until the end.
									inpt = Invert.Transform(hpout1);
									cpt = Invert.Transform(hpout2);
									bool infirst = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									bool insecond = Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									// Both ends inside gives the whole crossing segment. With one
									// end inside, the segment is clipped where it meets an edge of
									// the origin triangle in 2D.
									if (infirst && insecond)
									{
										Segms.AddUnique(new linesegment(hpout1, hpout2), tol);
									}
									else
									{
										if (infirst)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout1, otpt), tol);
											}
										}
										if (insecond)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout2, otpt), tol);
											}
										}
									}
									continue;//done!
								}
								if (hp3 == 1)
								{
									inpt = Invert.Transform(hpout1);
									cpt = Invert.Transform(hpout3);
									bool infirst = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									bool insecond = Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									if (infirst && insecond)
									{
										Segms.AddUnique(new linesegment(hpout1, hpout3), tol);
									}
									else
									{
										if (infirst)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout1, otpt), tol);
											}
										}
										if (insecond)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout3, otpt), tol);
											}
										}
									}
									continue;//done!
								}
								inpt = Invert.Transform(hpout1);
								bool infrst = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								// This branch tests the world vertex tr.P3, not the local one,
								// because it is compared with the origin triangle in world
								// coordinates.
								bool inthird = Globals.PointInTriangle3D(tr.P3, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								if (infrst && inthird)
								{
									// tr.P3 is in world coordinates, but the segment is still
									// transformed by Invert at the end like the local hits.
									Segms.AddUnique(new linesegment(hpout1, tr.P3), tol);
								}
								else
								{
									if (infrst)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(hpout1, otpt), tol);
										}
									}
									if (inthird)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, tr.P3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(tr.P3, otpt), tol);
										}
									}
								}
								continue;//done !
							}

							if (hp2 == 1)
							{
								if (hp3 == 1)
								{
									inpt = Invert.Transform(hpout2);
									cpt = Invert.Transform(hpout3);
									bool infirst = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									bool insecond = Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
									if (infirst && insecond)
									{
										Segms.AddUnique(new linesegment(hpout2, hpout3), tol);
									}
									else
									{
										if (infirst)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout2, otpt), tol);
											}
										}
										if (insecond)
										{
											otpt = new gPoint();
											if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
											else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
											if (succesedToCutIncluded)
											{
												Segms.AddUnique(new linesegment(hpout3, otpt), tol);
											}
										}
									}
									continue;//done!
								}
								inpt = Invert.Transform(hpout2);
								bool infirst2 = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								bool insecond2 = Globals.PointInTriangle3D(tr.P1, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								if (infirst2 && insecond2)
								{
									Segms.AddUnique(new linesegment(hpout2, tr.P1), tol);
								}
								else
								{
									if (infirst2)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(hpout2, otpt), tol);
										}
									}
									if (insecond2)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, tr.P1, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(tr.P1, otpt), tol);
										}
									}
								}
								continue;
							}
							if (hp3 == 1)
							{
								inpt = Invert.Transform(hpout3);
								bool infirst3 = Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								bool insecond3 = Globals.PointInTriangle3D(tr.P2, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs);
								if (infirst3 && insecond3)
								{
									Segms.AddUnique(new linesegment(hpout3, tr.P2), tol);
								}
								else
								{
									if (infirst3)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(hpout3, otpt), tol);
										}
									}
									if (insecond3)
									{
										otpt = new gPoint();
										if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout3, tr.P2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
										if (succesedToCutIncluded)
										{
											Segms.AddUnique(new linesegment(tr.P2, otpt), tol);
										}
									}
								}
								continue;//done
							}
						}
					}
				}
			}
			// The segments are mapped back from the origin frame to world coordinates.
			Segms.TransformBy(Invert);
			return Segms;
		}

		/// <summary>
		/// Splits every triangle that crosses the plane of origintriangle along that plane, where
		/// the crossing falls inside origintriangle. The original is marked Deleted and replaced by
		/// two or three pieces. Other triangles are left as they are.
		/// </summary>
		static void SliceKeepAll(ref gTriangles triangles, vd3pTriangle origintriangle)
		{
			Matrix transformECS = origintriangle.Ecs;
			if (transformECS == null) return;
			Matrix Invert = transformECS.GetInvertion();
			gPoint otpt = new gPoint();
			gPoint inpt, cpt;
			bool succesedToCutIncluded = false;
			vd3pTriangle clTr = origintriangle.Clone() as vd3pTriangle;
			clTr.TransformBy(transformECS);
			double d1;
			double d2;
			double d3;
			bool visiblitilyToSet = mCuttedEdgesVisibility;
			// This uses a looser 1e-5 on the side test than SliceIntersectionSegment.
			double Tol = 1e-05;//more
			// Pieces appended here are not split again in this call, because the count is fixed
			// before the loop.
			int trlen = triangles.Count;
			for (int i = 0; i < trlen; i++)
			{
				vd3pTriangle tr = triangles[i] as vd3pTriangle;
				if (tr.Deleted != true)
				{
					d1 = Globals.DistancePointToPlane(tr.P1, origintriangle.V, origintriangle.P1);
					d2 = Globals.DistancePointToPlane(tr.P2, origintriangle.V, origintriangle.P1);
					d3 = Globals.DistancePointToPlane(tr.P3, origintriangle.V, origintriangle.P1);
					if ((!Globals.AreEqual(d1, 0.0, Tol) && (d1 < 0)) ||
						(!Globals.AreEqual(d2, 0.0, Tol) && (d2 < 0)) ||
						(!Globals.AreEqual(d3, 0.0, Tol) && (d3 < 0)))
					{
						if ((!Globals.AreEqual(d1, 0.0, Tol) && (d1 > 0)) ||
							(!Globals.AreEqual(d2, 0.0, Tol) && (d2 > 0)) ||
							(!Globals.AreEqual(d3, 0.0, Tol) && (d3 > 0)))
						{
							vd3pTriangle clTr2 = triangles[i].Clone() as vd3pTriangle;
							// The color is taken from the cutting triangle, but the pieces are
							// built from clTr2, so they carry that color.
							clTr2.Color = origintriangle.Color;
							clTr2.TransformBy(transformECS);

							succesedToCutIncluded = false;
							gPoint hpout1, hpout2, hpout3;

							int hp = Globals.Intersection3DSegmentPlane(clTr2.P1, clTr2.P2, new Vector(), new gPoint(), out hpout1);
							int hp2 =Globals.Intersection3DSegmentPlane(clTr2.P2, clTr2.P3, new Vector(), new gPoint(), out hpout2);
							int hp3 = Globals.Intersection3DSegmentPlane(clTr2.P3, clTr2.P1, new Vector(), new gPoint(), out hpout3);					
							if ((hpout1 != null) && (Globals.AreEqualPoint(clTr2.P1, hpout1)) ||
								(hpout1 != null) && (Globals.AreEqualPoint(clTr2.P2, hpout1)))
							{
								hp = 0;
							}
							if ((hpout2 != null) && (Globals.AreEqualPoint(clTr2.P2, hpout2)) ||
								(hpout2 != null) && (Globals.AreEqualPoint(clTr2.P3, hpout2)))
							{
								hp2 = 0;
							}
							if ((hpout3 != null) && (Globals.AreEqualPoint(clTr2.P3, hpout3)) ||
								(hpout3 != null) && (Globals.AreEqualPoint(clTr2.P1, hpout3)))
							{
								hp3 = 0;
							}
							if (hp == 1)
							{
								if (hp2 == 1)
								{
									inpt = Invert.Transform(hpout1);
									cpt = Invert.Transform(hpout2);
									// A crossing counts if either hit lies inside the origin
									// triangle.
									if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
									{
										succesedToCutIncluded=true;										
									}else if (Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
										succesedToCutIncluded = true;
									}
									if (!succesedToCutIncluded)
									{
										// The 2D edge tests only decide whether the crossing
										// overlaps the origin triangle. No point is needed, so
										// null is passed.
										otpt = null;
										if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, hpout2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }										
									}
									if (succesedToCutIncluded){
										tr.Deleted = true;
										// Three pieces replace the triangle: the small corner at
										// P1 and the quad split along P1 to cpt. The cut edges get
										// visiblitilyToSet and the inner diagonal is hidden.
										triangles.AddItem(new vd3pTriangle(tr.P1, inpt, cpt, clTr2.Visibility12, visiblitilyToSet, false, clTr2.Color));
										triangles.AddItem(new vd3pTriangle(tr.P1, cpt, tr.P3, false, clTr2.Visibility23, clTr2.Visibility31, clTr2.Color));
										triangles.AddItem(new vd3pTriangle(inpt, tr.P2, cpt, clTr2.Visibility12, clTr2.Visibility23, visiblitilyToSet, clTr2.Color));
									}
									continue;//done!
								}
								if (hp3 == 1)
								{
									inpt = Invert.Transform(hpout1);
									cpt = Invert.Transform(hpout3);
									if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
									{
										succesedToCutIncluded = true;
									}else if (Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
										succesedToCutIncluded = true;
									}
									if (!succesedToCutIncluded)
									{
										otpt = null;
										if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout1, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
									}
									if (succesedToCutIncluded){
										tr.Deleted = true;
										triangles.AddItem(new vd3pTriangle(tr.P1, inpt, cpt, clTr2.Visibility12, visiblitilyToSet, clTr2.Visibility31, clTr2.Color));
										triangles.AddItem(new vd3pTriangle(inpt, tr.P2, cpt, clTr2.Visibility12, false, visiblitilyToSet, clTr2.Color));
										triangles.AddItem(new vd3pTriangle(cpt, tr.P2, tr.P3, false, clTr2.Visibility23, clTr2.Visibility31, clTr2.Color));
									}
									continue;//done!
								}
								inpt = Invert.Transform(hpout1);
								if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
								{
									succesedToCutIncluded = true;
								}else if (Globals.PointInTriangle3D(tr.P3, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
									succesedToCutIncluded = true;
								}
								if (!succesedToCutIncluded)
								{
									otpt = null;
									if (Globals.IntersOnBoth2D(hpout1, clTr2.P3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
									else if (Globals.IntersOnBoth2D(hpout1, clTr2.P3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
									else if (Globals.IntersOnBoth2D(hpout1, clTr2.P3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
								}
								if (succesedToCutIncluded){
									tr.Deleted = true;
									// The crossing runs from P1-P2 to vertex P3, so two pieces
									// sharing edge inpt-P3 replace the triangle.
									triangles.AddItem(new vd3pTriangle(tr.P1, inpt, tr.P3, clTr2.Visibility12, visiblitilyToSet, clTr2.Visibility31, clTr2.Color));//extend !!!
									triangles.AddItem(new vd3pTriangle(inpt, tr.P2, tr.P3, clTr2.Visibility12, clTr2.Visibility23, visiblitilyToSet, clTr2.Color));
								}
								continue;//done !
							}

							if (hp2 == 1)
							{
								if (hp3 == 1)
								{
									inpt = Invert.Transform(hpout2);
									cpt = Invert.Transform(hpout3);
									if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
									{
										succesedToCutIncluded = true;
									}else if (Globals.PointInTriangle3D(cpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
										succesedToCutIncluded = true;
									}
									if (!succesedToCutIncluded)
									{
										otpt = null;
										if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, hpout3, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
									}
									if (succesedToCutIncluded){
										tr.Deleted = true;
										triangles.AddItem(new vd3pTriangle(tr.P1, tr.P2, cpt, clTr2.Visibility12, false, clTr2.Visibility31, clTr2.Color));//extend !!!
										triangles.AddItem(new vd3pTriangle(tr.P2, inpt, cpt, clTr2.Visibility23, visiblitilyToSet, false, clTr2.Color));
										triangles.AddItem(new vd3pTriangle(cpt, inpt, tr.P3, visiblitilyToSet, clTr2.Visibility23, clTr2.Visibility31, clTr2.Color));
									}
								}
								else
								{
									inpt = Invert.Transform(hpout2);
									if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
									{
										succesedToCutIncluded = true;
									}else if (Globals.PointInTriangle3D(tr.P1, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
										succesedToCutIncluded = true;
									}
									if (!succesedToCutIncluded)
									{
										otpt = null;
										if (Globals.IntersOnBoth2D(hpout2, clTr2.P1, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, clTr2.P1, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
										else if (Globals.IntersOnBoth2D(hpout2, clTr2.P1, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
									}
									if (succesedToCutIncluded){
										tr.Deleted = true;
										triangles.AddItem(new vd3pTriangle(tr.P1, tr.P2, inpt, clTr2.Visibility12, clTr2.Visibility23, visiblitilyToSet, clTr2.Color));//extend !!!
										triangles.AddItem(new vd3pTriangle(tr.P1, inpt, tr.P3, visiblitilyToSet, clTr2.Visibility23, clTr2.Visibility31, clTr2.Color));
									}
								}
								continue;
							}
							if (hp3 == 1)
							{
								inpt = Invert.Transform(hpout3);
								if (Globals.PointInTriangle3D(inpt, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs))
								{
									succesedToCutIncluded = true;
								}else if (Globals.PointInTriangle3D(tr.P2, origintriangle.P1, origintriangle.P2, origintriangle.P3, Globals.DefaultPointEquality, origintriangle.V, origintriangle.Ecs)){
									succesedToCutIncluded = true;
								}
								if (!succesedToCutIncluded)
								{
									otpt = null;
									if (Globals.IntersOnBoth2D(hpout3, clTr2.P2, clTr.P1, clTr.P2, otpt)) { succesedToCutIncluded = true; }
									else if (Globals.IntersOnBoth2D(hpout3, clTr2.P2, clTr.P2, clTr.P3, otpt)) { succesedToCutIncluded = true; }
									else if (Globals.IntersOnBoth2D(hpout3, clTr2.P2, clTr.P3, clTr.P1, otpt)) { succesedToCutIncluded = true; }
								}
								if (succesedToCutIncluded){
									tr.Deleted = true;
									triangles.AddItem(new vd3pTriangle(tr.P1, tr.P2, inpt, clTr2.Visibility12, visiblitilyToSet, clTr2.Visibility31, clTr2.Color));
									triangles.AddItem(new vd3pTriangle(inpt, tr.P2, tr.P3, visiblitilyToSet, clTr2.Visibility23, clTr2.Visibility31, clTr2.Color));
								}
								continue;//done
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Used to check the intersection between a triangle and an polyface.
		/// </summary>
		/// <param name="pface">A list of triangles tha define a polyface object.</param>
		/// <param name="triangle">The triangle.</param>
		/// <param name="bboxpface">The polyface bounding box.</param>
		/// <param name="bboxpts">The polyface bounding box points.</param>
		/// <returns>TRUE if the two objects are intersected, FALSE otherwise.</returns>
		static bool TriangleIntersectpolyface(gTriangles pface, vd3pTriangle triangle, Box bboxpface, gPoints bboxpts)
		{
			// This first checks whether the triangle touches the box of the other mesh at all.
			if (!bboxpface.PointInBox3D(triangle.P1) &&
				!bboxpface.PointInBox3D(triangle.P2) &&
				!bboxpface.PointInBox3D(triangle.P3) &&
				!bboxpface.CheckLineBox(triangle.P1, triangle.P2) &&
				!bboxpface.CheckLineBox(triangle.P2, triangle.P3) &&
				!bboxpface.CheckLineBox(triangle.P3, triangle.P1)
				)
			{
				// A triangle wholly outside the box may still pass through it, so the box edges
				// are tested against the triangle. The eight corners are taken as two faces of
				// four, 0-3 and 4-7, joined by the edges 0-4 ... 3-7.
				if (bboxpts.Count == 8)
				{
					gPoint intr = null;
					int hp = 0;
					hp = Globals.Intersection3DSegmentPlane(bboxpts[0], bboxpts[4], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						// A box edge meeting the triangle's plane at a corner counts as an
						// intersection without the triangle test.
						if (bboxpts[0].AreEqual(intr)) return true;
						if (bboxpts[4].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[1], bboxpts[5], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[1].AreEqual(intr)) return true;
						if (bboxpts[5].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[2], bboxpts[6], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[2].AreEqual(intr)) return true;
						if (bboxpts[6].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[3], bboxpts[7], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[3].AreEqual(intr)) return true;
						if (bboxpts[7].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}

					hp = Globals.Intersection3DSegmentPlane(bboxpts[0], bboxpts[1], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[0].AreEqual(intr)) return true;
						if (bboxpts[1].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[1], bboxpts[2], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[1].AreEqual(intr)) return true;
						if (bboxpts[2].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[2], bboxpts[3], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[2].AreEqual(intr)) return true;
						if (bboxpts[3].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(bboxpts[3], bboxpts[4], triangle.V, triangle.P1, out intr);
					if (intr != null)
					{
						if (bboxpts[3].AreEqual(intr)) return true;
						if (bboxpts[4].AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, triangle.P1, triangle.P2, triangle.P3, Globals.DefaultPointEquality, triangle.V, triangle.Ecs))
						{
							return true;
						}
					}
				}
				return false;
			}
			else//any intersection of the triangle edges with the polyface triangles
			{
				gPoint intr = null;
				int hp;
				// A triangle near the box is tested edge by edge against every face of the other
				// mesh. This is linear in the face count for each triangle.
				foreach (vd3pTriangle pftr in pface)
				{
					hp = Globals.Intersection3DSegmentPlane(triangle.P1, triangle.P2, pftr.V, pftr.P1, out intr);
					if (intr != null)
					{
						if (triangle.P1.AreEqual(intr)) return true;
						if (triangle.P2.AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, pftr.P1, pftr.P2, pftr.P3, Globals.DefaultPointEquality, pftr.V, pftr.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(triangle.P2, triangle.P3, pftr.V, pftr.P1, out intr);
					if (intr != null)
					{
						if (triangle.P2.AreEqual(intr)) return true;
						if (triangle.P3.AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, pftr.P1, pftr.P2, pftr.P3, Globals.DefaultPointEquality, pftr.V, pftr.Ecs))
						{
							return true;
						}
					}
					hp = Globals.Intersection3DSegmentPlane(triangle.P3, triangle.P1, pftr.V, pftr.P1, out intr);
					if (intr != null)
					{
						if (triangle.P1.AreEqual(intr)) return true;
						if (triangle.P3.AreEqual(intr)) return true;
						if (Globals.PointInTriangle3D(intr, pftr.P1, pftr.P2, pftr.P3, Globals.DefaultPointEquality, pftr.V, pftr.Ecs))
						{
							return true;
						}
					}
				};
				return false;
			}
		}

		/// <summary>
		/// Slice polyface by polyface.
		/// </summary>
		/// <param name="faceA">The first <see cref="vdFigures.vdPolyface"/>.</param>
		/// <param name="faceB">The second <see cref="vdFigures.vdPolyface"/>.</param>
		/// <param name="operation">The operation type to apply.</param>
		/// <returns>The result of the operation.</returns>
		public static gTriangles SlicePolyfaces(vdPolyface faceA, vdPolyface faceB, BooleanOperation operation)
		{
			// Atr and Btr stay unsplit and are used only for inside tests. AtrL and BtrL receive
			// the split pieces that are classified and returned.
			gTriangles Atr = CreateFromPolyface(faceA, true);
			gTriangles Btr = CreateFromPolyface(faceB, true);
			gTriangles AtrL = new gTriangles();
			AtrL.AddRange(Atr);
			gTriangles BtrL = new gTriangles();
			BtrL.AddRange(Btr);
			Box Abox = faceA.BoundingBox;
			Box Bbox = faceB.BoundingBox;
			vdDocument tdoc = faceA.Document;
			// Without a document there is no progress meter, and null is returned.
			if (tdoc == null) return null;
			tdoc.MeterProgress.start("vdPolyface Boolean Prepare", Atr.Count + Btr.Count);
			gPoints Abbx = Abox.GetPoints();
			gPoints Bbbx = Bbox.GetPoints();
			int etrpt, etrpt2;			
			// Every B triangle that touches A splits the A pieces along its plane, and then the
			// same is done the other way. Pieces then lie wholly inside or outside the other
			// solid.
			foreach (vd3pTriangle trpt3 in Btr)
			{
				tdoc.MeterProgress.Progress();
				if (TriangleIntersectpolyface(Atr, trpt3, Abox, Abbx))
					SliceKeepAll(ref AtrL, trpt3);
			}
			foreach (vd3pTriangle trpt3 in Atr)
			{
				tdoc.MeterProgress.Progress();
				if (TriangleIntersectpolyface(Btr, trpt3, Bbox, Bbbx))
					SliceKeepAll(ref BtrL, trpt3);
			}
			if (tdoc!=null) tdoc.MeterProgress.stop();

			gTriangles result = new gTriangles();
			tdoc.MeterProgress.start("vdPolyface Boolean Finalize", AtrL.Count + BtrL.Count);
			gPoint bt;
			int hp;
			switch (operation)
			{
				case BooleanOperation.Union:
					foreach (vd3pTriangle trpt2 in AtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						// One interior point decides the class of each piece, so pieces must
						// already be split along the other surface.
						bt = trpt2.InsidePoint();
						// Pieces whose test point is outside the other box are known to be
						// outside, and the ray test is skipped.
						if (Bbox.PointInBox3D(bt))
						{
							hp = IspointInside(Btr, bt, Bbox, faceB.VertexList);
							// Here A pieces inside B or on its surface are kept, and B pieces
							// strictly inside A are kept.
							if (hp == 1 || hp == 2)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
					};
					foreach (vd3pTriangle trpt2 in BtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Abox.PointInBox3D(bt))
						{
							etrpt = IspointInside(Atr, bt, Abox, faceA.VertexList);
							if (etrpt==1){
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
					};
					break;
				case BooleanOperation.Substraction:
					// Here A pieces outside B are kept, along with B pieces inside A.
					foreach (vd3pTriangle trpt2 in AtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Bbox.PointInBox3D(bt))
						{
							hp = IspointInside(Btr, bt, Bbox, faceB.VertexList);
							if (hp == 0)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
						else
						{
							result.AddItem(trpt2.Clone() as gTriangle);
						}
					};
					foreach (vd3pTriangle trpt2 in BtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Abox.PointInBox3D(bt))
						{
							etrpt2 = IspointInside(Atr, bt, Abox, faceA.VertexList);
							if (etrpt2 == 1)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
					};
					break;
				case BooleanOperation.Intersection:
					// Here A pieces outside or on B are kept, along with B pieces outside A,
					// including those beyond A's box.
					foreach (vd3pTriangle trpt2 in AtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Bbox.PointInBox3D(bt))
						{
							hp = IspointInside(Btr, bt, Bbox, faceB.VertexList);
							if (hp == 2 || hp == 0)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
						else
						{
							result.AddItem(trpt2.Clone() as gTriangle);
						}

					};
					foreach (vd3pTriangle trpt2 in BtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Abox.PointInBox3D(bt))
						{
							etrpt2 = IspointInside(Atr, bt, Abox, faceA.VertexList);
							if(etrpt2==0)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
						else
						{
							result.AddItem(trpt2.Clone() as gTriangle);
						}

					};
					break;
				case BooleanOperation.ReverseSubsctraction:
					// Here A pieces inside B are kept, along with B pieces outside A.
					foreach (vd3pTriangle trpt2 in AtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Bbox.PointInBox3D(bt))
						{
							etrpt = IspointInside(Btr, bt, Bbox, faceB.VertexList);
							if (etrpt == 1)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
					};
					foreach (vd3pTriangle trpt2 in BtrL)
					{
						tdoc.MeterProgress.Progress();
						if (trpt2.Deleted) continue;
						bt = trpt2.InsidePoint();
						if (Abox.PointInBox3D(bt))
						{
							etrpt2 = IspointInside(Atr, bt, Abox, faceA.VertexList);
							if (etrpt2 == 0)
							{
								result.AddItem(trpt2.Clone() as gTriangle);
							}
						}
						else
						{
							result.AddItem(trpt2.Clone() as gTriangle);
						}

					};
					break;
			}
			tdoc.MeterProgress.stop();
			return result;
		}
		/// <summary>
		/// Get the intersection polylines of two polyface faceA,faceB.
		/// </summary>
		/// <param name="faceA">The first polyface.</param>
		/// <param name="faceB">The second polyface.</param>
		/// <returns>An array of intersection polylines amonf two polyface faceA,faceB.</returns>
		public static vdArray<gPoints> GetIntersectionPolylines(vdPolyface faceA, vdPolyface faceB)
		{
			// One 1e-6 tolerance is used for merging and for joining segments.
			double Tol = 1e-6;
			gTriangles Atr = CreateFromPolyface(faceA, true);
			gTriangles Btr = CreateFromPolyface(faceB, true);
			gTriangles AtrL = new gTriangles();
			AtrL.AddRange(Atr);
			gTriangles BtrL = new gTriangles();
			BtrL.AddRange(Btr);
			Box Abox = faceA.BoundingBox;
			Box Bbox = faceB.BoundingBox;
			gPoints Abbx = Abox.GetPoints();
			gPoints Bbbx = Bbox.GetPoints();
			vdDocument doc = faceA.Document;
			if (doc == null) return null;
			linesegments allsegms = new linesegments();
			foreach (vd3pTriangle trpt3 in Btr)
			{
				if (TriangleIntersectpolyface(Atr, trpt3, Abox, Abbx))
				{
					// The intersection is taken from the unsplit lists in both directions, so each
					// crossing may appear twice. AddRange with the tolerance merges the repeats.
					linesegments sg = SliceIntersectionSegment(AtrL, trpt3);
					if (sg.Count > 0) allsegms.AddRange(sg, true, Tol);
				}
			}
			foreach (vd3pTriangle trpt3 in Atr)
			{
				if (TriangleIntersectpolyface(Btr, trpt3, Bbox, Bbbx))
				{
					linesegments sg = SliceIntersectionSegment(BtrL, trpt3);
					if (sg.Count > 0) allsegms.AddRange(sg, true, Tol);
				}
			};
			vdArray<gPoints> lsts = allsegms.getJoinCurves(Tol);
			foreach (gPoints pp in lsts)
			{
				// Each joined curve is closed, then duplicate and collinear points are removed.
				// The result holds only corner points.
				pp.makeClosed();
				pp.RemoveEqualPoints();
				pp.RemoveInLinePoints();
			};
			return lsts;
		}

	}
	#endregion
}
