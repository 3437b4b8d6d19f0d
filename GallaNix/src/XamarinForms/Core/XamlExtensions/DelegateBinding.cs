using Xamarin.Forms;

namespace XamarinForms.Core.XamlExtensions
{
    /// <summary>
    /// Describes a binding to Path on DelegateSource that shows DefaultValue when the path gives
    /// nothing. Forms bindings cannot be subclassed, so it converts to a Binding.
    /// </summary>
    public class DelegateBinding<TSource>
    {
        public DelegateBinding(string path, BindingMode mode)
        {
            Path = path;
            Mode = mode;
        }

        public string Path { get; }

        public BindingMode Mode { get; }

        public object DelegateSource { get; set; }

        public object DefaultValue { get; set; }

        public static implicit operator BindingBase(DelegateBinding<TSource> binding)
        {
            return new Binding(binding.Path, binding.Mode, source: binding.DelegateSource)
            {
                FallbackValue = binding.DefaultValue,
                TargetNullValue = binding.DefaultValue
            };
        }
    }
}
