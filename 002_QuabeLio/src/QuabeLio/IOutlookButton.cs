/*
 * Contract for a clickable Outlook button with a label, image, tooltip and state; because it is
 * IDisposable, its holder must dispose it.
 */
using System;
using System.Drawing;

namespace QuabeLio
{
    public interface IOutlookButton : IDisposable
    {
        event EventHandler Click;
        bool Enabled { get; set; }
        Image Image { get; set; }
        string Label { get; set; }
        string Name { get; set; }
        bool ShowImage { get; set; }
        string ToolTip { get; set; }
        bool Visible { get; set; }
    }
}
