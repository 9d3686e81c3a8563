using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// StartPoint and EndPoint are declared alongside ISegment's getStartPoint and getEndPoint;
    /// both pairs must be implemented.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F9804FE6-7274-4465-BDD4-956124EA77D7")]
    public interface ILineSegment : ISegment, IObjectToWorldMatrix 
    {
        gPoint EndPoint { get;}

        /// <summary>
        /// Gets start point of a 2dsegment.
        /// </summary>
        gPoint StartPoint { get;}
    }
}
