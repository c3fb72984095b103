using System.Drawing;

namespace QuabeLio
{
    /// <summary>A popup menu of the add-in in the Outlook explorer's menu bar.</summary>
    public abstract class OutlookMenu
    {
        protected OutlookMenu(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public OutlookMenuItem AddItem(string id, string caption, Image enabledIcon = null, Image enabledIconMask = null)
        {
            return CreateMenuItem(id, caption, enabledIcon, enabledIconMask);
        }

        protected abstract OutlookMenuItem CreateMenuItem(string id, string caption, Image enabledIcon, Image enabledIconMask);
    }
}
