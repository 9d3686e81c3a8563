using System;

namespace MiviTro.Geometry.GpcWrapper
{
	/// <summary>
    /// This is replacement for the gpc_vertex structure
    /// </summary>
    internal struct ClippingVertex
    {
		/// <summary> 
        /// X - coordinate of Vertex
        /// </summary>
        public double X;
    
		/// <summary>
        /// Y - coordinate of Vertex
        /// </summary> 
        public double Y;

        public ClippingVertex(double x, double y)
        {
            // Only this constructor rounds, to Globals.PolygonClipperPrecision decimals, so inputs
            // that differ only past that digit become equal vertices. Writing X or Y directly
            // keeps the full value.
            this.X = Math.Round(x,Globals.PolygonClipperPrecision);
            this.Y = Math.Round(y,Globals.PolygonClipperPrecision);
        }
        
        /// <summary>
        /// Returns a (X.xxx, Y.yyy) string
        /// </summary>
        public override string ToString()
        {
            return "(" + this.X.ToString() + "," + this.Y.ToString() + ")";
        }
   	}
}
