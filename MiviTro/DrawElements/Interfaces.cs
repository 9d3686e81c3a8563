using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// Summary description for IDrawable.
	/// </summary>
	public interface IDrawable
	{
        /// <summary>
        /// Implementers draw through the render they are given and return a vdRender.DrawStatus.
        /// IRenderListItem.Draw has the same signature.
        /// </summary>
        vdRender.DrawStatus Draw(vdRender render);		
	}

	/// <summary>
	/// Summary description for IgrPatternLine.
	/// </summary>
	[ComVisible(true),
	Guid("314CBC7A-62DE-4747-9F42-342AA9F938B9" )]
	public interface IgrPatternLine
	{
		/// <summary>
		/// The angle of the line.
		/// </summary>
		double Angle
		{
			get ;
			set ;
		}
		/// <summary>
		/// The base point of the line.
		/// </summary>
		gPoint Origin
		{
			get ;
			set ;
		}
		/// <summary>
		/// The offset vector for this line. It is ignored if the Dashes array is empty or if it contains exactly one dash, and used otherwise.
		/// </summary>
		gPoint Offset
		{
			get ;
			set ;
		}
		/// <summary>
		/// The dash array. This is an array of doubles:
		/// <list type="bullet">
		/// <item>
		///	<description>positive doubles designate the length of a visible dash.</description>
		/// </item>
		///	<item>
		/// <description>negative doubles designate the length of a gap.</description>
		/// </item>
		///	<item>
		/// <description>The number of elements in the array indicates the number of gaps and dashes.</description>
		/// </item>
		///	<item>
		/// <description>An element in the array can be zero only if it has a nonzero neighbor, or if it is the only element in the array. In the former case, a zero element in the middle of the array (but not at the ends) denotes a dot, in the middle of a set of dashes and spaces, and in the latter case, it denotes a continuous line.</description>
		/// </item>
		/// </list>
		/// </summary>
        DoubleArray Dashes
		{
			 // Dashes has no setter, so through this interface the array can only be changed in
			 // place, never replaced. The zero, sign and count rules above apply to whatever it
			 // holds.
			 get ;
		}
		/// <summary>
		/// Builds the object from a string.
		/// </summary>
        void FromString ( string str );
		/// <summary>
		/// Returns a string representing the object.
		/// </summary>
		new string ToString ();
		/// <summary>
		/// Modifies the origin and offset of the pattern line. The transformation consists of a rotation and a scaling - which are the parameters that are passed in - and a "master" translation that is added at the end of the process.
		/// </summary>
		void Transform ( double rotation , double scale );
	}

	/// <summary>
	/// A wrapper class for an object collection of grPatterLine .
	/// </summary>
	[ComVisible(true),
	Guid("326057F4-EF8A-4ACC-AB55-278EE3CF0241" )]
	public interface IgrPatternLines :IEnumerable
	{
		/// <summary>
		/// AddItem, InsertAt, RemoveItem, ChangeOrder and the indexer take the concrete
		/// grPatternLine class, so no other IgrPatternLine implementation can be stored here.
		/// </summary>
		void AddItem(grPatternLine value);

		/// <summary>
		/// AddRange needs a grPatternLines instance, not any enumerable. Callers holding some other
		/// sequence must add its items one at a time.
		/// </summary>
		void AddRange(grPatternLines c);

        void ChangeOrder(grPatternLine Object, bool ToBack);

		int Count{get;}

        void InsertAt(int index, grPatternLine Object);

		void RemoveAll();

		void RemoveAt(int index);

        bool RemoveItem(grPatternLine Object);

		void Reverse();

		grPatternLine this[int index]{get;set;}

		/// <summary>
		/// Modifies this collection of pattern lines by translating every pattern line by a constant vector that depends on the transformation matrix that is passed in.
		/// </summary>
        void Transform(Matrix mat);

		/// <summary>
		/// Modifies the origin and offset of the pattern line. The transformation consists of a rotation and a scaling - which are the parameters that are passed in - and a "master" translation that is added at the end of the process.
		/// </summary>
		void Transform ( double angle , double scale );
	}
}
