using System.Collections.Generic;

namespace MiviTro.Actions
{
    /// <summary>
    /// The actions running on an owner, the first added first; the last one is the active action.
    /// </summary>
    public class ActionCollection : List<BaseAction>
    {
        /// <summary>The active action; null when none runs.</summary>
        public BaseAction Last { get { return Count == 0 ? null : this[Count - 1]; } }
    }
}
