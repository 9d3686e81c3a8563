namespace MiviTro.Actions
{
	using MiviTro.Geometry;
	using MiviTro.Render;
	///////////////////////////////////////////////////////////////////////
	/// The class defines the Get Crossing Rectangle action.
	///////////////////////////////////////////////////////////////////////
	 
	public class ActionGetRectFromPointCrossingDCS:
		ActionGetRectFromPointSelectDCS
	{
        /// <summary>
        /// Always reports crossing, whatever the drag direction, so only the crossing colour and
        /// dashed outline are used.
        /// </summary>
        public ActionGetRectFromPointCrossingDCS(bool UseTransparentFill)
            : base(UseTransparentFill)
		{
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Defines if this is a selecting crossing or Selecting window state.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public override bool IsCrossing
		{
			get
			{
				return true;
			}
		}
	}
}
