namespace XamarinForms.Core.Infrastructure.Interfaces
{
    /// <summary>
    /// A view model that reloads its time-dependent values on request (the app calls it on resume).
    /// </summary>
    public interface ITimerUpdatable
    {
        void ForceRefresh();
    }
}
