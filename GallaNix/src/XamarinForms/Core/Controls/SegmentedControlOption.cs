namespace XamarinForms.Core.Controls
{
    /// <summary>
    /// One segment of a SegmentedControl.
    /// </summary>
    public class SegmentedControlOption
    {
        public SegmentedControlOption(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
