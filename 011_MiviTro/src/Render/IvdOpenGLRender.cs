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
	}
}
