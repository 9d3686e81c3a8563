/*
 * Groups the length and angular unit settings, each exposed as a settable property.
 */
using System;

namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)] 
	[System.Runtime.InteropServices.Guid("C1B47272-3DBB-4B9A-8FDD-3CA61518EA1F")]  
	public interface IUnits
	{ 
		LUnits lunits { get; set;}
   
		AUnits aunits { get; set;}
	}
}
