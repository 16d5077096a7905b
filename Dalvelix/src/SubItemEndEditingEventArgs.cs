using System;

namespace Dalvelix
{
    /// <summary>
    /// Handler signature for events that pass SubItemEndEditingEventArgs data.
    /// </summary>
    public delegate void SubItemEndEditingEventHandler(Object sender, SubItemEndEditingEventArgs e);
}
