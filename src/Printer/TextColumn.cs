using System.Drawing;

namespace Printer
{
    // One column of a receipt line: its text, its share of the width, its alignment and its font size.
    public class TextColumn
    {
        public string Text { get; }
        public float RelativeWidth { get; }
        public StringAlignment Alignment { get; }
        public float FontSize { get; }

        public TextColumn(string text, float relativeWidth, StringAlignment alignment, float fontSize)
        {
            Text = text; RelativeWidth = relativeWidth; Alignment = alignment; FontSize = fontSize;
        }
    }
}
