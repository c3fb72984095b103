// Stands in for the Office core type library (office.dll): the command bar declarations the add-in uses.
namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj
    {
    }

    public interface _IMsoOleAccDispObj
    {
    }

    public interface CommandBarButton : CommandBarControl
    {
        string Caption { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        string Tag { get; set; }
        stdole.IPictureDisp Picture { get; set; }
        stdole.IPictureDisp Mask { get; set; }
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarControl
    {
    }

    public interface CommandBars
    {
        CommandBar ActiveMenuBar { get; }
    }
}
