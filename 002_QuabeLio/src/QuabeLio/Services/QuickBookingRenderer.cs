/*
 * Fills a popup menu with one submenu per group and one item per resource, and raises
 * ResourceChosen when an available resource's item is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>Rooms grouped by location, other resources by category; a resource not available for the period is disabled.</summary>
    public class QuickBookingRenderer : IQuickBookingRenderer
    {
        public bool ShowsMenus { get { return true; } }

        public event EventHandler<ResourceChosenEventArgs> ResourceChosen;

        public void RenderRooms(IList<ResourceDescription> resources, IOutlookPopupMenu menu)
        {
            Render(resources.Where(r => r.IsRoom), r => r.Location, menu);
        }

        public void RenderOther(IList<ResourceDescription> resources, IOutlookPopupMenu menu)
        {
            Render(resources.Where(r => !r.IsRoom), r => r.Category, menu);
        }

        void Render(IEnumerable<ResourceDescription> resources, Func<ResourceDescription, string> groupBy, IOutlookPopupMenu menu)
        {
            // A null group key becomes "", which sorts before every named group.
            foreach (var group in resources.GroupBy(r => groupBy(r) ?? "").OrderBy(g => g.Key))
            {
                var subMenu = menu.AddSubMenu(group.Key);
                foreach (var resource in group.OrderBy(r => r.Name))
                {
                    // The item key is "resource" plus the id, for example "resource17".
                    var item = subMenu.AddMenuItem("resource" + resource.Id, resource.Name);
                    item.Enabled = resource.Available;
                    // Available is read again at click time from the captured resource, so a
                    // resource that stops being available is not chosen.
                    item.Click += (sender, e) => { if (resource.Available) ResourceChosen?.Invoke(this, new ResourceChosenEventArgs(resource)); };
                }
            }
        }
    }
}
