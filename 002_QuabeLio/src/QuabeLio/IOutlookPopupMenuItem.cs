/*
 * A disposable menu entry with a fixed Id, an Enabled flag and a Click event.
 */
using System;

namespace QuabeLio
{
    public interface IOutlookPopupMenuItem : IDisposable
    {
        event EventHandler Click;
        bool Enabled { get; set; }
        string Id { get; }
    }
}
