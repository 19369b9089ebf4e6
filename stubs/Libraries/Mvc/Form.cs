// Stand-in for DevExtreme's ASP.NET server library (DevExtreme.AspNet.Mvc), written here from the callers,
// since no registry serves it. The Form builder, its items (simple, group, empty, button), labels, editors
// and validation rules; each method sets the dxForm option of the same (camelCase) name.
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace DevExtreme.AspNet.Mvc.Builders
{
    public sealed class FormBuilder<T> : WidgetBuilder<FormBuilder<T>>
    {
        internal FormBuilder() { }
        internal override string WidgetName => "dxForm";

        public FormBuilder<T> ID(string id) => Ident(id);
        public FormBuilder<T> Items(Action<FormItemsFactory<T>> configure) { configure(new FormItemsFactory<T>(List("items"))); return this; }
        public FormBuilder<T> FormData(object data) => Set("formData", data);
        public FormBuilder<T> ValidationGroup(string v) => Set("validationGroup", v);
        public FormBuilder<T> ColCount(int v) => Set("colCount", v);
        public FormBuilder<T> LabelLocation(FormLabelLocation v) => Set("labelLocation", v);
        public FormBuilder<T> LabelMode(FormLabelMode v) => Set("labelMode", v);
        public FormBuilder<T> ElementAttr(object attributes) => Attrs(attributes);
        public FormBuilder<T> OnContentReady(string handler) => Fn("onContentReady", handler);
        public FormBuilder<T> AlignItemLabels(bool v) => Set("alignItemLabels", v);
        public FormBuilder<T> AlignItemLabelsInAllGroups(bool v) => Set("alignItemLabelsInAllGroups", v);
        public FormBuilder<T> ReadOnly(bool v) => Set("readOnly", v);
        public FormBuilder<T> RtlEnabled(bool v) => Set("rtlEnabled", v);
        public FormBuilder<T> ShowRequiredMark(bool v) => Set("showRequiredMark", v);
    }

    public sealed class FormItemsFactory<T>
    {
        readonly List<object> _list;
        internal FormItemsFactory(List<object> list) { _list = list; }
        TItem Add<TItem>(TItem item, string type) where TItem : OptionsBuilder { item.Options["itemType"] = type; _list.Add(item); return item; }

        public FormSimpleItemBuilder AddSimple() => Add(new FormSimpleItemBuilder(), "simple");

        public FormSimpleItemBuilder AddSimpleFor<TValue>(Expression<Func<T, TValue>> member)
        {
            // This stub reads only [Required] from the member, and uses it just to set isRequired.
            // The real AddSimpleFor also takes the label text from display attributes, and turns
            // other data-annotation attributes, such as Range or StringLength, into validation
            // rules.
            var item = AddSimple().DataField(MemberPath.Of(member));
            var body = member.Body is UnaryExpression u ? u.Operand : member.Body;
            if (body is MemberExpression m && m.Member.IsDefined(typeof(RequiredAttribute), true)) item.IsRequired(true);
            return item;
        }

        public FormGroupItemBuilder<T> AddGroup() => Add(new FormGroupItemBuilder<T>(), "group");
        public FormEmptyItemBuilder AddEmpty() => Add(new FormEmptyItemBuilder(), "empty");
        public FormButtonItemBuilder AddButton() => Add(new FormButtonItemBuilder(), "button");
    }

    public sealed class FormSimpleItemBuilder : OptionsBuilder<FormSimpleItemBuilder>
    {
        internal FormSimpleItemBuilder() { }
        public FormSimpleItemBuilder DataField(string v) => Set("dataField", v);
        public FormSimpleItemBuilder Label(Action<FormItemLabelBuilder> configure) => Nest("label", () => new FormItemLabelBuilder(), configure);
        public FormSimpleItemBuilder Editor(Action<EditorFactory> configure)
        {
            var f = new EditorFactory();
            configure(f);
            Options["editorType"] = f.Name;
            Options["editorOptions"] = f.Widget;
            return this;
        }
        public FormSimpleItemBuilder Visible(bool v) => Set("visible", v);
        public FormSimpleItemBuilder ValidationRules(Action<ValidationRuleCollectionFactory> configure) { configure(new ValidationRuleCollectionFactory(List("validationRules"))); return this; }
        public FormSimpleItemBuilder ColSpan(int v) => Set("colSpan", v);
        public FormSimpleItemBuilder Name(string v) => Set("name", v);
        public FormSimpleItemBuilder Template(RazorBlock template) => Set("template", template);
        public FormSimpleItemBuilder IsRequired(bool v) => Set("isRequired", v);
        public FormSimpleItemBuilder CssClass(string v) => Set("cssClass", v);
    }

    public sealed class FormGroupItemBuilder<T> : OptionsBuilder<FormGroupItemBuilder<T>>
    {
        internal FormGroupItemBuilder() { }
        public FormGroupItemBuilder<T> Items(Action<FormItemsFactory<T>> configure) { configure(new FormItemsFactory<T>(List("items"))); return this; }
        public FormGroupItemBuilder<T> ColCount(int v) => Set("colCount", v);
        public FormGroupItemBuilder<T> Caption(string v) => Set("caption", v);
        public FormGroupItemBuilder<T> CssClass(string v) => Set("cssClass", v);
        public FormGroupItemBuilder<T> ColSpan(int v) => Set("colSpan", v);
        public FormGroupItemBuilder<T> Name(string v) => Set("name", v);
    }

    public sealed class FormEmptyItemBuilder : OptionsBuilder<FormEmptyItemBuilder>
    {
        internal FormEmptyItemBuilder() { }
        public FormEmptyItemBuilder Name(string v) => Set("name", v);
    }

    public sealed class FormButtonItemBuilder : OptionsBuilder<FormButtonItemBuilder>
    {
        internal FormButtonItemBuilder() { }
        public FormButtonItemBuilder ButtonOptions(Action<ButtonBuilder> configure) => Nest("buttonOptions", () => new ButtonBuilder(), configure);
    }

    public sealed class FormItemLabelBuilder : OptionsBuilder<FormItemLabelBuilder>
    {
        internal FormItemLabelBuilder() { }
        public FormItemLabelBuilder Text(string v) => Set("text", v);
        public FormItemLabelBuilder Visible(bool v) => Set("visible", v);
    }

    /// <summary>Chooses the editor of a form item: sets editorType and gathers editorOptions.</summary>
    public sealed class EditorFactory
    {
        internal string Name;
        internal WidgetBuilder Widget;
        internal EditorFactory() { }
        TB Use<TB>(TB b) where TB : WidgetBuilder { Name = b.WidgetName; Widget = b; return b; }
        public SelectBoxBuilder SelectBox() => Use(new SelectBoxBuilder());
        public TextBoxBuilder TextBox() => Use(new TextBoxBuilder());
        public NumberBoxBuilder NumberBox() => Use(new NumberBoxBuilder());
        public RadioGroupBuilder RadioGroup() => Use(new RadioGroupBuilder());
        public DateBoxBuilder DateBox() => Use(new DateBoxBuilder());
        public CheckBoxBuilder CheckBox() => Use(new CheckBoxBuilder());
    }

    /// <summary>Chooses the widget of a toolbar item: sets widget and gathers its options.</summary>
    public sealed class ToolbarWidgetFactory
    {
        internal string Name;
        internal WidgetBuilder Widget;
        internal ToolbarWidgetFactory() { }
        public ButtonBuilder Button() { var b = new ButtonBuilder(); Name = b.WidgetName; Widget = b; return b; }
    }

    public sealed class ValidationRuleCollectionFactory
    {
        readonly List<object> _list;
        internal ValidationRuleCollectionFactory(List<object> list) { _list = list; }
        TRule Add<TRule>(TRule rule, string type) where TRule : OptionsBuilder { rule.Options["type"] = type; _list.Add(rule); return rule; }
        public RequiredRuleBuilder AddRequired() => Add(new RequiredRuleBuilder(), "required");
        public CustomRuleBuilder AddCustom() => Add(new CustomRuleBuilder(), "custom");
        public PatternRuleBuilder AddPattern() => Add(new PatternRuleBuilder(), "pattern");
        public RangeRuleBuilder AddRange() => Add(new RangeRuleBuilder(), "range");
    }

    public sealed class RequiredRuleBuilder : OptionsBuilder<RequiredRuleBuilder>
    {
        internal RequiredRuleBuilder() { }
        public RequiredRuleBuilder Message(string v) => Set("message", v);
    }

    public sealed class CustomRuleBuilder : OptionsBuilder<CustomRuleBuilder>
    {
        internal CustomRuleBuilder() { }
        public CustomRuleBuilder ValidationCallback(string handler) => Fn("validationCallback", handler);
        public CustomRuleBuilder Message(string v) => Set("message", v);
    }

    public sealed class PatternRuleBuilder : OptionsBuilder<PatternRuleBuilder>
    {
        internal PatternRuleBuilder() { }
        public PatternRuleBuilder Pattern(string v) => Set("pattern", v);
        public PatternRuleBuilder Message(string v) => Set("message", v);
    }

    public sealed class RangeRuleBuilder : OptionsBuilder<RangeRuleBuilder>
    {
        internal RangeRuleBuilder() { }
        public RangeRuleBuilder Max(double v) => Set("max", v);
        public RangeRuleBuilder Message(string v) => Set("message", v);
    }
}
