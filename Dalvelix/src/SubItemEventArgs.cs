using System;

namespace Dalvelix
{
    /// <summary>
    /// Event handler for events that passes SubItemEventArgs objects.
    /// </summary>
    /// <param name="sender">The object that fired the event.</param>
    /// <param name="e">The SubItemEventArgs that contains the event data.</param>
    public delegate void SubItemEventHandler(Object sender, SubItemEventArgs e);
}
