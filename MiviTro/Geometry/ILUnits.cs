using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// COM-visible with a fixed Guid; keep the Guid and the member order.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("46A11011-D31A-4156-92CF-015E6AE759BE")]	
	public interface ILUnits
	{
		LUnits.LUnitType UType {get; set;}
   
		LUnits.LZeroSuppression ZerosSuppression {get; set;}

		/// <summary>
		/// FormatDecimalPrecision takes its own precision argument, so it can format at a precision
		/// other than this one.
		/// </summary>
		short Precision { get; set;}
	

		/// <summary>
		/// Gets a formatted length string with the given percision.
		/// </summary>
		string FormatDecimalPrecision(double length, short precision);

		/// <summary>
		/// Gets the string formated length value.
		/// </summary>
		string FormatLength(double length);

		/// <summary>
		/// Gets a double from a string length value.
		/// </summary>
		double LengthFromString(string str);
	}
}
