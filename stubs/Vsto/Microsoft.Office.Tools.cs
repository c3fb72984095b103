// Stands in for the VSTO runtime (Microsoft.Office.Tools.Common): the task pane collection the add-in creates.
using System;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPaneCollection : IDisposable
    {
        void BeginInit();
        void EndInit();
    }

    /// <summary>The add-in shows no task panes; the collection only follows the designer's init calls.</summary>
    public sealed class HostCustomTaskPaneCollection : CustomTaskPaneCollection
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}
