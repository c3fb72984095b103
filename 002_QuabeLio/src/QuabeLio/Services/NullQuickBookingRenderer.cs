using System;
using System.Collections.Generic;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>Used when the server has quick booking switched off: the menus stay hidden and empty.</summary>
    public class NullQuickBookingRenderer : IQuickBookingRenderer
    {
        public bool ShowsMenus { get { return false; } }
        public event EventHandler<ResourceChosenEventArgs> ResourceChosen { add { } remove { } }
        public void RenderOther(IList<ResourceDescription> resources, IOutlookPopupMenu menu) { }
        public void RenderRooms(IList<ResourceDescription> resources, IOutlookPopupMenu menu) { }
    }
}
