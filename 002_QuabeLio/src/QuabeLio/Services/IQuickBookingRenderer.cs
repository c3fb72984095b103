using System;
using System.Collections.Generic;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>Fills the quick-booking menus and reports the resource chosen from them.</summary>
    public interface IQuickBookingRenderer
    {
        /// <summary>Whether the quick-booking menus are shown at all.</summary>
        bool ShowsMenus { get; }
        event EventHandler<ResourceChosenEventArgs> ResourceChosen;
        void RenderOther(IList<ResourceDescription> resources, IOutlookPopupMenu menu);
        void RenderRooms(IList<ResourceDescription> resources, IOutlookPopupMenu menu);
    }

    public class ResourceChosenEventArgs : EventArgs
    {
        public ResourceChosenEventArgs(ResourceDescription resource) { Resource = resource; }
        public ResourceDescription Resource { get; private set; }
    }
}
