using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace XamarinForms.Core.XamlExtensions
{
    [ContentProperty(nameof(Key))]
    public class XamlResourceExtension : IMarkupExtension<BindingBase>, IMarkupExtension<string>
    {
        /// <summary>
        /// The sentinel key marks an extension whose key was never given.
        /// </summary>
        public static readonly string KeyFieldName = $"<Unspecified{nameof(XamlResourceExtension)}<Key>>";
        public static readonly XamlResourceExtension Unspecified = new XamlResourceExtension();

        public string Key { get; set; } = KeyFieldName;
        public FormatExtension Format { get; set; }
        public FormatExtension Light { get; set; }
        public FormatExtension Dark { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public object DefaultValue { get; set; } = null;

        public XamlResourceExtension()
        {
        }

        public XamlResourceExtension(string key)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            // When no DefaultValue is set, the binding falls back to showing the key text.
            var result = new DelegateBinding<XamlResource>(nameof(XamlResource.SourceValue), this.Mode)
            {
                DelegateSource = XamlResource.InitializePathSource(),
                DefaultValue = DefaultValue ?? this.Key,
            };
            return result;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Used as a string, the extension returns just the key without any lookup.
        /// </summary>
        string IMarkupExtension<string>.ProvideValue(IServiceProvider serviceProvider)
        {
            return this.Key;
        }
    }
}
