// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. The enums the views use; each renders as its camelCase name, the value the
// DevExtreme client widgets take.
namespace DevExtreme.AspNet.Mvc
{
    // String comes first: callers test "DataType != default(GridColumnDataType)" to mean "a type was set".
    public enum GridColumnDataType { String, Number, Date, Boolean }
    public enum SummaryType { Custom, Sum }
    public enum ToolbarItemLocation { After }
    public enum GridCommandColumnType { Buttons }
    public enum GridColumnButtonName { Edit }
    public enum Orientation { Horizontal }
    public enum GridEditMode { Batch, Cell, Form, Popup, Row }
    public enum GridScrollingMode { Standard, Virtual }
    public enum GridNewRowPosition { ViewportBottom }
    public enum FormLabelLocation { Left }
    public enum FormLabelMode { Static }
    public enum ButtonType { Normal, Default, Danger, Success }
    public enum ButtonStylingMode { Text, Outlined }
    public enum TextBoxMode { Text }
    public enum StateStoringType { SessionStorage }
    public enum SelectionMode { Single }
    public enum ColumnResizingMode { Widget }
    public enum TextEditorButtonLocation { Before }
    public enum HorizontalAlignment { Center }
    public enum VerticalAlignment { Center }
    public enum Toolbar { Bottom }
}
