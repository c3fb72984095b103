/*
 * A menu entry whose caption, state and click a host-specific class implements.
 */
using System;

namespace QuabeLio
{
    public abstract class OutlookMenuItem
    {
        public abstract string Caption { get; set; }
        public abstract event EventHandler Click;
        public abstract bool Enabled { get; set; }
        public abstract bool Visible { get; set; }
    }
}
