namespace MiviTro.Render
{
	/// <summary>
	/// A renderer that draws through an OpenGL context, which must be current (locked) while
	/// OpenGL is called.
	/// </summary>
	public interface IvdOpenGLRender
	{
		bool IsLockOpenGLContect();
		bool LockOpenGLContect();
		void UnLockOpenGLContect();
		/// <summary>Pushes the matrix that moves the vertices near the origin (replaying a list when replay).</summary>
		void PushOffsetMatrix(bool replay);
		void PopOffsetMatrix(bool replay);
		/// <summary>Sends a vertex (moved by the offset of PushOffsetMatrix).</summary>
		void Vertex3d(MiviTro.Geometry.gPoint pt);
		/// <summary>Sends the OpenGL commands given so far (of the list, -1 all).</summary>
		void Flush(int list);
	}
}
