namespace XamarinForms.Core.XamlExtensions
{
    public partial class XamlResource
    {
        /// <summary>
        /// The value a XamlResourceExtension binding shows; its name is the binding path.
        /// </summary>
        public object SourceValue { get; set; }

        /// <summary>
        /// A new source for a XamlResourceExtension binding.
        /// </summary>
        public static object InitializePathSource()
        {
            return new XamlResource();
        }
    }
}
