using System.Linq;
namespace MiviTro.Geometry
{
	/// <summary>
	/// A simple gPoint class derived from gPoint used for internal purposes.
	/// </summary>
	public class gPointEx:gPoint
	{
		private object mData;

		/// <summary>
		/// The constructor.
		/// </summary>
		public gPointEx():base()
		{
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		public gPointEx(gPoint pt):base()
		{
			// Copies the coordinates only; Data starts as null.
			this.x=pt.x;this.y=pt.y;this.z=pt.z;
		}

		/// <summary>
		/// Gets or sets a field for internal purposes.
		/// </summary>
		public object Data 
		{
			get { return mData; }
			set { mData = value; }
		}
	}
}
