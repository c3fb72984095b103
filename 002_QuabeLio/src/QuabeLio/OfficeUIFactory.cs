/*
 * Builds menu-bar popups and their buttons on the active Outlook explorer for the abstract menu
 * types of OutlookUIFactory. CreateMenu returns a Menu, whose constructor finds or adds a
 * temporary popup tagged with the menu id. Its CreateMenuItem override then adds a temporary
 * button under that popup. MenuItem keeps no caption, visibility or enabled state of its own; it
 * passes these through to the button and re-raises the button's click as its own Click event.
 * Creating a menu needs Globals.ThisAddIn.Application to have at least one explorer open, or the
 * constructor throws.
 */
using System;
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace QuabeLio
{
    internal class OfficeUIFactory : OutlookUIFactory
    {
        /// <summary>
        /// Each call builds a new Menu wrapper; whether a new popup control appears depends on
        /// whether one with the same tag already exists on the menu bar.
        /// </summary>
        public override OutlookMenu CreateMenu(string id, string caption)
        {
            return new Menu(id, caption);
        }

        private class Menu : OutlookMenu
        {
            /// <summary>
            /// Either the existing popup found by tag or the one this constructor adds; every
            /// MenuItem of this menu is added under it.
            /// </summary>
            private readonly CommandBarPopup menu;

            public Menu(string id, string caption)
                : base(id)
            {
                if (caption == null)
                    throw new ArgumentNullException("caption");

                if (Globals.ThisAddIn.Application.Explorers.Count == 0)
                    throw new NotSupportedException("Cannot create a menu, because there is no Explorer to attach it to");

                // Explorers is 1-based, so index 1 is the first open explorer; activating it is
                // meant to give ActiveExplorer a value, and the second check throws if there is
                // still none.
                if (Globals.ThisAddIn.Application.ActiveExplorer() == null)
                {
                    // Make sure one explorer is in place
                    Globals.ThisAddIn.Application.Explorers[1].Activate();
                }

                if (Globals.ThisAddIn.Application.ActiveExplorer() == null)
                    throw new NotSupportedException("Cannot create a menu, because there is no active Explorer");

                if (Globals.ThisAddIn.Application.ActiveExplorer().CommandBars == null)
                    throw new NotSupportedException("Cannot create a menu, because there is no CommandBar to attach it to");

                if (Globals.ThisAddIn.Application.ActiveExplorer().CommandBars.ActiveMenuBar == null)
                    throw new NotSupportedException("Cannot create a menu, because there is no MenuBar to attach it to");

                // Looks for a visible popup whose Tag equals id, searching recursively under the
                // menu bar, so constructing two menus with one id reuses a single control.
                menu = (CommandBarPopup) Globals.ThisAddIn.Application.ActiveExplorer().CommandBars.ActiveMenuBar.FindControl(
                    MsoControlType.msoControlPopup,
                    Type.Missing,
                    id,
                    true,
                    true);

                if (menu == null)
                {
                    var parent = Globals.ThisAddIn.Application.ActiveExplorer().CommandBars.ActiveMenuBar;

                    object before = Type.Missing;

                    // The Ribbon Migration Guide https://msdn.microsoft.com/en-us/library/office/cc508956.aspx lists 
                    // the menu bar implementation as one of the parts of the object model that are NOT compatible
                    // with the new ribbon - in Office 2007 possibly/partially so.
                    // From Outlook 2010 on, before may have trouble with NaN if not left at its default
                    // Type.Missing value, so it is only set for older versions.
                    if (OutlookContext.Current.OfficeVersion < OfficeVersion.Office_2010)
                        before = parent.Controls.Count;

                    // The final true marks the popup as temporary, so Office does not keep it once
                    // the application closes.
                    menu = (CommandBarPopup) parent.Controls.Add(
                        MsoControlType.msoControlPopup,
                        Type.Missing,
                        Type.Missing,
                        before,
                        true);

                    // Caption and Tag are set only on a newly added popup; a reused popup keeps
                    // the caption it already had, and the Tag is what lets FindControl match it
                    // next time.
                    menu.Caption = caption;
                    menu.Tag = id;
                }
            }

            protected override OutlookMenuItem CreateMenuItem(string id, string caption, Image enabledIcon, Image enabledIconMask)
            {
                return new MenuItem(menu, id, caption, enabledIcon, enabledIconMask);
            }
        }

        private class MenuItem : OutlookMenuItem
        {
            private readonly CommandBarButton button;
            private Image enabledIcon;
            private Image enabledIconMask;

            public MenuItem(CommandBarPopup menu, string id, string caption, Image enabledIcon, Image enabledIconMask)
            {
                // Every call adds a new temporary button at the end of the popup's controls;
                // nothing checks for an existing button with the same id.
                button = (CommandBarButton) menu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
                button.Caption = caption;
                button.Tag = id;
                this.enabledIcon = enabledIcon;
                this.enabledIconMask = enabledIconMask;
                // Picture and Mask are converted separately, each only when supplied, so a null
                // mask leaves the button's mask unset.
                if (enabledIcon != null)
                    button.Picture = ConvertImage.Convert(enabledIcon);
                if (enabledIconMask != null)
                    button.Mask = ConvertImage.Convert(enabledIconMask);
                button.Click += button_Click;
            }

            #region OutlookMenu members overrides

            public override event EventHandler Click;

            /// <summary>
            /// Re-raises the Office button click as this object's Click, with this MenuItem as
            /// sender; CancelDefault is left unchanged. The handler is copied to a local so an
            /// unsubscribe between the null check and the call cannot null it.
            /// </summary>
            private void button_Click(CommandBarButton Ctrl, ref bool CancelDefault)
            {
                var handler = Click;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            /// <summary>
            /// Caption, Visible and Enabled each read and write the underlying button directly, so
            /// changes made elsewhere to the button show up here.
            /// </summary>
            public override string Caption
            {
                get { return button.Caption; }
                set { button.Caption = value; }
            }

            public override bool Visible
            {
                get { return button.Visible; }
                set { button.Visible = value; }
            }

            public override bool Enabled
            {
                get { return button.Enabled; }
                set { button.Enabled = value; }
            }

            #endregion
        }
    }
}
