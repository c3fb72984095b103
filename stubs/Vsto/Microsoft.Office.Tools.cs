using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPaneCollection : IDisposable
    {
        void BeginInit();
        void EndInit();
    }
}
