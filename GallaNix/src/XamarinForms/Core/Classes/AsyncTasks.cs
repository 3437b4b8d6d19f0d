using System;
using System.Threading.Tasks;

namespace XamarinForms.Core.Classes
{
    /// <summary>
    /// Runs a submitted task once, without the caller waiting for it.
    /// </summary>
    public class AsyncTasks<T>
    {
        private readonly Func<Task<T>> _submit;

        public AsyncTasks(Func<Task<T>> submit)
        {
            _submit = submit;
        }

        public void Execute()
        {
            _ = _submit();
        }
    }
}
