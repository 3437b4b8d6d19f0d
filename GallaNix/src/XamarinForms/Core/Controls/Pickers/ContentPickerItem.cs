namespace XamarinForms.Core.Controls.Pickers
{
    /// <summary>
    /// An entry of a ContentPickerControl.
    /// </summary>
    public class ContentPickerItem
    {
        public string Id { get; set; }

        public string Text { get; set; }
    }
}
