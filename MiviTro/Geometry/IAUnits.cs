using System;

namespace MiviTro.Geometry
{
	/// <summary>
	/// COM-visible. The Guid fixes the interface identity for COM clients, and members bind by
	/// position, so neither the Guid nor the member order may change.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("0B8AF33E-C898-4066-BA4E-613095A19119")] 
	public interface IAUnits
	{
		/// <summary>
		/// Angular units types.
		/// </summary>
		AUnits.AUnitType UType                   {get; set;}
   
		/// <summary>
		/// Angular zero suppression.
		/// </summary>
		AUnits.AZeroSuppression ZerosSuppression {get; set;}

		/// <summary>
		/// The angular precision(digits) 
		/// </summary>
		short Precision                          {get; set;}

		/// <summary>
		/// Gets a double from a string value.
		/// </summary>
		double AngleFromString(string str);

		/// <summary>
		/// Gets the string formated angle value.
		/// </summary>
		string FormatAngle(double length);
	}
}
