// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. Editors (SelectBox, TextBox, NumberBox, DateBox, RadioGroup, CheckBox),
// Button, Popup and TabPanel; each method sets the client option of the same (camelCase) name.
using System.Collections;

namespace DevExtreme.AspNet.Mvc.Builders
{
    public sealed class SelectBoxBuilder : WidgetBuilder<SelectBoxBuilder>
    {
        internal SelectBoxBuilder() { }
        internal override string WidgetName => "dxSelectBox";
        public SelectBoxBuilder ID(string id) => Ident(id);
        public SelectBoxBuilder DataSource(Func<DataSourceFactory, object> configure) => Source(configure);
        public SelectBoxBuilder DataSource(IEnumerable data) => Set("dataSource", data);
        public SelectBoxBuilder ValueExpr(string v) => Set("valueExpr", v);
        public SelectBoxBuilder DisplayExpr(string v) => Set("displayExpr", v);
        public SelectBoxBuilder RtlEnabled(bool v) => Set("rtlEnabled", v);
        public SelectBoxBuilder DeferRendering(bool v) => Set("deferRendering", v);
        public SelectBoxBuilder ShowClearButton(bool v) => Set("showClearButton", v);
        public SelectBoxBuilder Placeholder(string v) => Set("placeholder", v);
        public SelectBoxBuilder NoDataText(string v) => Set("noDataText", v);
        public SelectBoxBuilder Width(string v) => Set("width", v);
        public SelectBoxBuilder Value(object v) => Set("value", v);
        public SelectBoxBuilder Disabled(bool v) => Set("disabled", v);
        public SelectBoxBuilder AcceptCustomValue(bool v) => Set("acceptCustomValue", v);
        public SelectBoxBuilder SearchEnabled(bool v) => Set("searchEnabled", v);
        public SelectBoxBuilder Buttons(Action<CollectionFactory<TextEditorButtonBuilder>> configure) { configure(new CollectionFactory<TextEditorButtonBuilder>(List("buttons"), () => new TextEditorButtonBuilder())); return this; }
        public SelectBoxBuilder OnValueChanged(string handler) => Fn("onValueChanged", handler);
        public SelectBoxBuilder OnInitialized(string handler) => Fn("onInitialized", handler);
        public SelectBoxBuilder OnContentReady(string handler) => Fn("onContentReady", handler);
        public SelectBoxBuilder OnCustomItemCreating(string handler) => Fn("onCustomItemCreating", handler);
    }

    public sealed class TextEditorButtonBuilder : OptionsBuilder<TextEditorButtonBuilder>
    {
        internal TextEditorButtonBuilder() { }
        public TextEditorButtonBuilder Name(string v) => Set("name", v);
        public TextEditorButtonBuilder Location(TextEditorButtonLocation v) => Set("location", v);
        public TextEditorButtonBuilder Widget(Action<ToolbarWidgetFactory> configure) { var f = new ToolbarWidgetFactory(); configure(f); Options["options"] = f.Widget; return this; }
    }

    public sealed class TextBoxBuilder : WidgetBuilder<TextBoxBuilder>
    {
        internal TextBoxBuilder() { }
        internal override string WidgetName => "dxTextBox";
        public TextBoxBuilder ID(string id) => Ident(id);
        public TextBoxBuilder Placeholder(string v) => Set("placeholder", v);
        public TextBoxBuilder MaxLength(int v) => Set("maxLength", v);
        public TextBoxBuilder Value(string v) => Set("value", v);
        public TextBoxBuilder Mode(TextBoxMode v) => Set("mode", v);
        public TextBoxBuilder OnKeyDown(string handler) => Fn("onKeyDown", handler);
        public TextBoxBuilder OnValueChanged(string handler) => Fn("onValueChanged", handler);
    }

    public sealed class NumberBoxBuilder : WidgetBuilder<NumberBoxBuilder>
    {
        internal NumberBoxBuilder() { }
        internal override string WidgetName => "dxNumberBox";
        public NumberBoxBuilder Format(string v) => Set("format", v);
        public NumberBoxBuilder Placeholder(string v) => Set("placeholder", v);
        public NumberBoxBuilder ReadOnly(bool v) => Set("readOnly", v);
        public NumberBoxBuilder OnValueChanged(string handler) => Fn("onValueChanged", handler);
    }

    public sealed class DateBoxBuilder : WidgetBuilder<DateBoxBuilder>
    {
        internal DateBoxBuilder() { }
        internal override string WidgetName => "dxDateBox";
        public DateBoxBuilder DisplayFormat(string v) => Set("displayFormat", v);
        public DateBoxBuilder ReadOnly(bool v) => Set("readOnly", v);
        public DateBoxBuilder OnValueChanged(string handler) => Fn("onValueChanged", handler);
    }

    public sealed class RadioGroupBuilder : WidgetBuilder<RadioGroupBuilder>
    {
        internal RadioGroupBuilder() { }
        internal override string WidgetName => "dxRadioGroup";
        public RadioGroupBuilder DataSource(Func<DataSourceFactory, object> configure) => Source(configure);
        public RadioGroupBuilder ValueExpr(string v) => Set("valueExpr", v);
        public RadioGroupBuilder DisplayExpr(string v) => Set("displayExpr", v);
        public RadioGroupBuilder Layout(Orientation v) => Set("layout", v);
        public RadioGroupBuilder OnValueChanged(string handler) => Fn("onValueChanged", handler);
    }

    public sealed class CheckBoxBuilder : WidgetBuilder<CheckBoxBuilder>
    {
        internal CheckBoxBuilder() { }
        internal override string WidgetName => "dxCheckBox";
        public CheckBoxBuilder ID(string id) => Ident(id);
        public CheckBoxBuilder Text(string v) => Set("text", v);
        public CheckBoxBuilder Value(bool v) => Set("value", v);
        public CheckBoxBuilder RtlEnabled(bool v) => Set("rtlEnabled", v);
        public CheckBoxBuilder Width(string v) => Set("width", v);
        public CheckBoxBuilder Disabled(bool v) => Set("disabled", v);
    }

    public sealed class ButtonBuilder : WidgetBuilder<ButtonBuilder>
    {
        internal ButtonBuilder() { }
        internal override string WidgetName => "dxButton";
        public ButtonBuilder ID(string id) => Ident(id);
        public ButtonBuilder Icon(string v) => Set("icon", v);
        public ButtonBuilder Text(string v) => Set("text", v);
        public ButtonBuilder StylingMode(ButtonStylingMode v) => Set("stylingMode", v);
        public ButtonBuilder Type(ButtonType v) => Set("type", v);
        public ButtonBuilder Visible(bool v) => Set("visible", v);
        public ButtonBuilder ElementAttr(string name, object value) => Attr(name, value);
        public ButtonBuilder FocusStateEnabled(bool v) => Set("focusStateEnabled", v);
        public ButtonBuilder ActiveStateEnabled(bool v) => Set("activeStateEnabled", v);
        public ButtonBuilder OnClick(string handler) => Fn("onClick", handler);
    }

    public sealed class PopupBuilder : WidgetBuilder<PopupBuilder>
    {
        internal PopupBuilder() { }
        internal override string WidgetName => "dxPopup";
        public PopupBuilder ID(string id) => Ident(id);
        public PopupBuilder Width(int v) => Set("width", v);
        public PopupBuilder Height(string v) => Set("height", v);
        public PopupBuilder ShowTitle(bool v) => Set("showTitle", v);
        public PopupBuilder Title(string v) => Set("title", v);
        public PopupBuilder DragEnabled(bool v) => Set("dragEnabled", v);
        /// <summary>
        /// This stub's CloseOnOutsideClick sets the client option hideOnOutsideClick, not the
        /// option its name gives. DevExtreme's own builders set the option of the same name, so
        /// there this method sets closeOnOutsideClick.
        /// </summary>
        public PopupBuilder CloseOnOutsideClick(bool v) => Set("hideOnOutsideClick", v);
        public PopupBuilder ShowCloseButton(bool v) => Set("showCloseButton", v);
        public PopupBuilder RtlEnabled(bool v) => Set("rtlEnabled", v);
        public PopupBuilder ContentTemplate(RazorBlock template) => Set("contentTemplate", template);
        public PopupBuilder TitleTemplate(RazorBlock template) => Set("titleTemplate", template);
        public PopupBuilder Position(Action<PositionBuilder> configure) => Nest("position", () => new PositionBuilder(), configure);
        public PopupBuilder ToolbarItems(Action<CollectionFactory<PopupToolbarItemBuilder>> configure) { configure(new CollectionFactory<PopupToolbarItemBuilder>(List("toolbarItems"), () => new PopupToolbarItemBuilder())); return this; }
    }

    public sealed class PositionBuilder : OptionsBuilder<PositionBuilder>
    {
        internal PositionBuilder() { }
        public PositionBuilder At(HorizontalAlignment x, VerticalAlignment y) => Set("at", new Dictionary<string, object> { ["x"] = x, ["y"] = y });
        public PositionBuilder My(HorizontalAlignment x, VerticalAlignment y) => Set("my", new Dictionary<string, object> { ["x"] = x, ["y"] = y });
    }

    public sealed class PopupToolbarItemBuilder : OptionsBuilder<PopupToolbarItemBuilder>
    {
        internal PopupToolbarItemBuilder() { }
        public PopupToolbarItemBuilder Toolbar(Toolbar v) => Set("toolbar", v);
        public PopupToolbarItemBuilder Widget(Action<ToolbarWidgetFactory> configure) { var f = new ToolbarWidgetFactory(); configure(f); Options["widget"] = f.Name; Options["options"] = f.Widget; return this; }
    }

    public sealed class TabPanelBuilder : WidgetBuilder<TabPanelBuilder>
    {
        internal TabPanelBuilder() { }
        internal override string WidgetName => "dxTabPanel";
        public TabPanelBuilder ID(string id) => Ident(id);
        public TabPanelBuilder Width(string v) => Set("width", v);
        public TabPanelBuilder SelectedIndex(int v) => Set("selectedIndex", v);
        public TabPanelBuilder SwipeEnabled(bool v) => Set("swipeEnabled", v);
        public TabPanelBuilder AnimationEnabled(bool v) => Set("animationEnabled", v);
        public TabPanelBuilder ShowNavButtons(bool v) => Set("showNavButtons", v);
        public TabPanelBuilder Loop(bool v) => Set("loop", v);
        public TabPanelBuilder Items(Action<CollectionFactory<TabPanelItemBuilder>> configure) { configure(new CollectionFactory<TabPanelItemBuilder>(List("items"), () => new TabPanelItemBuilder())); return this; }
    }

    public sealed class TabPanelItemBuilder : OptionsBuilder<TabPanelItemBuilder>
    {
        internal TabPanelItemBuilder() { }
        public TabPanelItemBuilder Title(string v) => Set("title", v);
        public TabPanelItemBuilder Template(RazorBlock template) => Set("template", template);
    }
}
