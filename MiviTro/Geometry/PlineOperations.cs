/*
 * Offsets and boolean-combines 2D polylines with bulges by calling a native library loaded at
 * class start-up. Managed vertex lists are flattened into x, y, bulge triples by
 * VertexesToDoubleArray, passed to native entry points looked up by name on each call, and the
 * results are read back into Vertexes lists by ConvertDllResults, which also frees the native
 * result blocks. If the library did not load, the wrappers skip the native call and callers get
 * zero curves, while UseAdvancedAlgorithm reports None. NewOffset also shifts coordinates near the
 * origin before offsetting and joins open result pieces afterwards.
 */
namespace MiviTro.Geometry
{
	using System;
	using System.Runtime.InteropServices;

	using MiviTro.WinMessages;
	using MiviTro.Generics;
	using MiviTro.Geometry.Offset;

	public static class PlineOperations
	{
		[ComVisible(true)]
		[Flags]
		public enum AdvancedAlgorithm
		{
			None = 0x0,
			UseOffset = 0x1,
			UseUnion = 0x2,
		}
		
		/// <summary>
		/// Values are passed unchanged as the first argument of the native offset function.
		/// </summary>
		[Flags]
		internal enum OffsetFlags
		{
			None = 0x0,
			connectUsingArc = 0x1,
			dual_offset		= 0x4,
		}
        
#pragma warning disable 108

		#region DLL Definitions
		private const string PLOFFSETDLL_NAME = "MiviTro_ploffset";

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]	
		private delegate int ploffset_offset(
			PlineOperations.OffsetFlags flags,
			double precision,
			double offsetdist,
			double[] verts,
			int nverts,
			ref IntPtr resultcurves,
			ref IntPtr retverts);

		/// <summary>
		/// Runs once, when the class is first used; every wrapper below treats IntPtr.Zero as no
		/// library and returns without calling native code.
		/// </summary>
		private static IntPtr moduleOffset = MiviTro.Serialize.Activator.DynamicLoadModule(PLOFFSETDLL_NAME,null);

		private static PlineOperations.AdvancedAlgorithm mUseAdvancedAlgorithm = PlineOperations.AdvancedAlgorithm.UseOffset;
		public static PlineOperations.AdvancedAlgorithm UseAdvancedAlgorithm
		{
			// Reports None whenever the library is missing, whatever was stored; the setter only
			// changes the stored choice.
			get {return (moduleOffset == IntPtr.Zero)?PlineOperations.AdvancedAlgorithm.None:mUseAdvancedAlgorithm;}
			set {mUseAdvancedAlgorithm = value;}
		}
		/// <summary>
		/// Looks up the exported "offset" entry on every call and returns its curve count; returns
		/// 0 and leaves both pointers as passed when the module or the export is missing.
		/// </summary>
		private static int offset(
				PlineOperations.OffsetFlags	flags,
				double				precision,
				double				offsetdist,
				double[]				verts,
				int				nverts,
				ref IntPtr			resultcurves,
				ref IntPtr			retverts)
		{
			if(PlineOperations.moduleOffset == IntPtr.Zero) return 0;
			IntPtr fp = Kernel32.GetProcAddress(moduleOffset,"offset");
			if(fp == IntPtr.Zero) return 0;
			ploffset_offset doffset = (ploffset_offset) Marshal.GetDelegateForFunctionPointer(fp, typeof(ploffset_offset));
			return doffset(flags,
					precision,
					offsetdist,
					verts,
					nverts,
					ref resultcurves,
					ref retverts);
		}


		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]	
		private delegate void ploffset_FREE_offset_data(ref IntPtr data);

		/// <summary>
		/// Releases a block allocated by the native offset or COMBINE call; ConvertDllResults calls
		/// it for both result pointers.
		/// </summary>
		private static void FREE_offset_data(ref IntPtr data)
		{
			if(PlineOperations.moduleOffset == IntPtr.Zero) return;
			IntPtr fp = Kernel32.GetProcAddress(moduleOffset,"FREE_offset_data");
			if(fp == IntPtr.Zero) return;
			ploffset_FREE_offset_data doffset_FREE_offset_data = 
				(ploffset_FREE_offset_data) Marshal.GetDelegateForFunctionPointer(fp, typeof(ploffset_FREE_offset_data));
			doffset_FREE_offset_data(ref data);
		}


		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]	
		private delegate void ploffset_COMBINE(
			GpcWrapper.ClippingOperation	clipoper,
			double				precision,
			double[]				verts1,
			int				nverts1,
			double[]				verts2,
			int				nverts2,
			ref int				nretcurves,
			ref int				nsubtractedcurves,
			ref IntPtr			resultcurves,
			ref IntPtr			retverts,
			ref IntPtr			subtractedcurves,
			ref IntPtr			subtractedverts);

		/// <summary>
		/// With no module or export, the ref counts and pointers keep the values passed in, which
		/// Combine sets to zero, so its conversions yield null.
		/// </summary>
		private static void COMBINE(GpcWrapper.ClippingOperation clipoper,
					double precision,
					double[] verts1,
					int nverts1,
					double[] verts2,
					int nverts2,
					ref int nretcurves,
					ref int nsubtractedcurves,
					ref IntPtr resultcurves,
					ref IntPtr retverts,
					ref IntPtr subtractedcurves,
					ref IntPtr subtractedverts)
		{
			if(PlineOperations.moduleOffset == IntPtr.Zero) return;
			IntPtr fp = Kernel32.GetProcAddress(moduleOffset,"COMBINE");
			if(fp == IntPtr.Zero) return;
			ploffset_COMBINE dcombine = (ploffset_COMBINE) 
				Marshal.GetDelegateForFunctionPointer(fp, typeof(ploffset_COMBINE));
			dcombine(clipoper,
				precision,
				verts1,
				nverts1,
				verts2,
				nverts2,
				ref nretcurves,
				ref nsubtractedcurves,
				ref resultcurves,
				ref retverts,
				ref subtractedcurves,
				ref subtractedverts);
		}
#pragma warning restore 108

		#endregion

		#region OffsetStatic Members

		
		/// <summary>
		/// Both polylines are forced closed before clipping. The result curves are returned and the
		/// native call's second curve set goes to out_subtractedcurves; either is null when it has
		/// no curves. Results take their elevation from the first vertex of pl1, so pl1 must not be
		/// empty.
		/// </summary>
		public static vdArray<Vertexes> Combine(Vertexes pl1, Vertexes pl2,
			GpcWrapper.ClippingOperation oper, double precision,out vdArray<Vertexes> out_subtractedcurves)
		{
			out_subtractedcurves = null;
				
			double elevation =  pl1[0].z;

			double[] verts1= VertexesToDoubleArray(pl1, precision, true);
			double[] verts2= VertexesToDoubleArray(pl2, precision, true);

			int nretcurves =0;
			int nsubtractedcurves =0;
			IntPtr resultcurves=IntPtr.Zero;
			IntPtr retverts=IntPtr.Zero; 
			IntPtr subtractedcurves=IntPtr.Zero;
			IntPtr subtractedverts=IntPtr.Zero;

			// Each vertex takes three doubles, so Length/3 is the vertex count.
			COMBINE(oper,
				precision,
				verts1,
				verts1.Length/3,
				verts2,
				verts2.Length/3,
				ref nretcurves,
				ref nsubtractedcurves,
				ref resultcurves,
				ref retverts,
				ref subtractedcurves,
				ref subtractedverts);

			vdArray<Vertexes> _out= ConvertDllResults(nretcurves, ref resultcurves ,ref retverts, elevation, precision);
			out_subtractedcurves =  ConvertDllResults(nsubtractedcurves, ref subtractedcurves ,ref subtractedverts, elevation, precision);

			return _out;
		}

		#endregion

		internal static double[] VertexesToDoubleArray(Vertexes in_verts, double precision, bool makeclosed=false)
		{
			
			// Works on a copy, so the caller's list is not changed.
			Vertexes	pl = new Vertexes(in_verts);

			if (makeclosed)
				pl.makeClosed();

			//reset 3d coordinates
			foreach (Vertex v in pl)
				v.z = 0.0;

			//make closed if it is
			if (pl.IsClosed(precision))
			{
				// Snaps the last vertex exactly onto the first so closure within precision becomes
				// exact closure.
				Vertex actLast = pl[pl.Count-1];
				actLast.x = pl[0].x;actLast.y = pl[0].y;
				actLast.z = pl[0].z;
			}

			pl.RemoveEqualPoints(precision);// equal points are not allowed

			
			// In-line points are always removed for closed input; otherwise only when
			// TryKeepInLinePoints is clear.
			if (makeclosed || (OffsetStatic.OffsetFlags & OffsetStatic.OffsetFlag.TryKeepInLinePoints) == 0)
				pl.RemoveInLinePoints(precision);

			pl.NormalizeBulges();

			// z is dropped; for example 4 vertices give 12 doubles in x, y, bulge order.
			int howmany = pl.Count*3;

			double[] verts = new double[howmany];

			int i=0;

			
			for(int j=0;j<pl.Count;j++)
			{
					Vertex v = pl[j];
					verts[i++] = v.x;
					verts[i++] = v.y;
					verts[i++] = v.Bulge;
			}
			
			return verts;
		}

		/// <summary>
		/// resultcurves points to nretcurves ints, each the vertex count of one curve, and retverts
		/// to one flat run of triples for all curves in order; counts {3,4} read doubles 0 to 8,
		/// then 9 to 20.
		/// </summary>
		internal static unsafe vdArray<Vertexes> ConvertDllResults(
			int nretcurves, ref IntPtr resultcurves, ref IntPtr retverts, double elevation, double precision)
		{
			vdArray<Vertexes> ret=null;
			
			if(nretcurves>0)
			{
				ret=new vdArray<Vertexes>();

				int nvertex=0;//index of the next value to read from ptr2

				double* ptr2 = (double*)retverts.ToPointer();
				int* resultcurves_ptr = (int*)resultcurves.ToPointer();
								
				for(int i=0;i<nretcurves;i++)
				{
					Vertexes newpline = new Vertexes();

					for(int r=0;r<resultcurves_ptr[i];r++)
					{
						// C# evaluates arguments left to right, so nvertex advances through x, y
						// and bulge in that order.
						newpline.Add(ptr2[nvertex++],ptr2[nvertex++],elevation,ptr2[nvertex++]);
					}
					//if 3 points and is closed 
					//then probably points are equal 2 + empty space for joining curves
					if(newpline.Count>2 && newpline.IsClosed(precision) &&
						newpline[1].AreEqual(newpline[newpline.Count-2], precision))
					{
						newpline.RemoveAt(0);
						newpline.RemoveAt(newpline.Count-1);
					}
					ret.AddItem(newpline);
				}
			}

			// Both native blocks are freed even when no curves were returned, in which case null
			// is returned.
			FREE_offset_data(ref resultcurves);
			FREE_offset_data(ref retverts);

			return ret;			
		}

		/// <summary>
		/// Writes the offset curves to ret and returns their count; 0 with ret null when the native
		/// call gives nothing. in_verts must not be empty, since elevation comes from its first
		/// vertex.
		/// </summary>
		internal static int NewOffset(PlineOperations.OffsetFlags flags, double precision,
			Vertexes in_verts,double offset, out vdArray<Vertexes> ret)
		{
			ret=null;

			double elevation =  in_verts[0].z;
			double[] verts= VertexesToDoubleArray(in_verts, precision);

			//source values are in UTM format ( we have cut different ranges )
			//this might cause floating point errors in dll so 
			//we translate points near in [0,0]
			
			double mx=0,my=0;
			for(int i=0;i<verts.Length;i+=3)
			{
				mx+=verts[i];
				my+=verts[i+1];
			}

			// Mean of x and y over all vertices, rounded to whole units: x values 500000.4 and
			// 500001.6 give 500001, so they become -0.6 and 0.6. Bulges, at every third index, are
			// not shifted.
			mx/=(double)(verts.Length/3);
			my/=(double)(verts.Length/3);
			
			mx = Math.Round(mx);
			my = Math.Round(my);

			for(int i=0;i<verts.Length;i+=3)
			{
				verts[i] -=mx;
				verts[i+1] -=my;
			}


			IntPtr resultcurves=IntPtr.Zero;
			IntPtr retverts=IntPtr.Zero; 

			int nretcurves = PlineOperations.offset(flags, precision, 
				offset, 
				verts, verts.Length/3, 
				ref resultcurves, ref retverts);

			ret = ConvertDllResults(nretcurves, ref resultcurves ,ref retverts, elevation, precision);

			if(ret !=null)
			{
				foreach(Vertexes pl in ret)
				{
					foreach(Vertex v in pl)
					{
						v.x+=mx;
						v.y+=my;
					}
				}
			}

			// Only when the first curve is open and there are several: each open piece is joined
			// onto the current start curve; on success the piece is emptied, on failure it becomes
			// the new start. Closed pieces are skipped.
			if( ret !=null && ret.Count>1 &&
				!ret[0].IsClosed()
				)
			{
				bool isChanged=false;
				int start=0;

				for(int i=1;i<ret.Count;i++)
				{
					Vertexes pl = ret[i];

					if(pl.IsClosed())
						continue;
					
					Vertexes joined = Vertexes.Join(ret[start],pl);
					if(joined !=null)
					{
						ret[start]=joined;
						pl.RemoveAll();
						isChanged=true;
					}
					else
					{
						start=i;
					}
				}

				// Emptied pieces are dropped and the returned count is set to match the compacted
				// list.
				if(isChanged)
				{
					vdArray<Vertexes> ret2 = new vdArray<Vertexes>();

					for(int i=0;i<ret.Count;i++)
					{
						if(ret[i].Count==0) continue;
						ret2.AddItem(ret[i]);
					}

					ret = ret2;
					nretcurves = ret.Count;
				}
			}

			return nretcurves;
		}



	}
}
