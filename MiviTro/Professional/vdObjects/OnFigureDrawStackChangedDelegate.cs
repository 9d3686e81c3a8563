using System;
using System.Collections.Generic;

namespace MiviTro.Professional.vdObjects
{
    #region OnFigureDrawStackChangedDelegate

    /// <summary>
    /// The delegate that is called when a vdFigure drawing event is occured.
    /// </summary>
    internal delegate void OnFigureDrawStackChangedDelegate(Stack<Object> drawFigList);

    #endregion
}
