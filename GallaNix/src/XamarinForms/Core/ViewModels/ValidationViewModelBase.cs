using System;
using System.Collections.Generic;
using System.Linq;

namespace XamarinForms.Core.ViewModels
{
    /// <summary>
    /// A view model with per-property validation rules:
    /// AddValidationFor(name).When(isInvalid).Show(message).
    /// </summary>
    public abstract class ValidationViewModelBase : ViewModelBase
    {
        private readonly List<ValidationRule> _rules = new List<ValidationRule>();
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public bool HasErrors => _errors.Values.Any(x => x.Count > 0);

        /// <summary>
        /// The first message of the property's failed rules; null when it is valid.
        /// </summary>
        public string GetFirstError(string propertyName)
        {
            return _errors.TryGetValue(propertyName, out var messages) ? messages.FirstOrDefault() : null;
        }

        protected ValidationRule AddValidationFor(string propertyName)
        {
            var rule = new ValidationRule(propertyName);
            _rules.Add(rule);
            return rule;
        }

        /// <summary>
        /// Evaluates the property's rules and stores the messages of those that fail.
        /// </summary>
        protected void ValidateProperty(string propertyName)
        {
            _errors[propertyName] = _rules
                .Where(x => x.PropertyName == propertyName && x.IsInvalid != null && x.IsInvalid())
                .Select(x => x.Message)
                .ToList();

            OnPropertyChanged(nameof(HasErrors));
        }

        public sealed class ValidationRule
        {
            internal ValidationRule(string propertyName)
            {
                PropertyName = propertyName;
            }

            internal string PropertyName { get; }

            internal Func<bool> IsInvalid { get; private set; }

            internal string Message { get; private set; }

            /// <summary>
            /// The rule fails when the predicate returns true.
            /// </summary>
            public ValidationRule When(Func<bool> isInvalid)
            {
                IsInvalid = isInvalid;
                return this;
            }

            public ValidationRule Show(string message)
            {
                Message = message;
                return this;
            }
        }
    }
}
