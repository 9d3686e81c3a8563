using System.Runtime.InteropServices;
using System;

namespace MiviTro.Actions
{
	/// <summary>
	/// Interface to use for global BaseAction add/Remove functions(exammple:usefull for command line to Stack ActionProcess functions)
	/// </summary>
	[ComVisible(true)]
    [Guid("965A48AA-74D7-4ec0-997E-201A265925EA")]
    public interface IBaseActionContainer
    {        
        /// <summary>
        /// The action added most recently and not yet removed.
        /// </summary>
        BaseAction ActiveAction { get; }
   		void ActionAdd(BaseAction action);
		/// <summary>
		/// Finalizes the removed action unless false is passed; the default applies to callers that
		/// omit the argument.
		/// </summary>
		void ActionRemoveLast(bool finalize=true);
	}
}
