namespace GallaNix.Areas.SleepList.Views.Dialogs
{
    /// <summary>
    /// Day of a comparison cell in SleepListStatsInfoDialog.
    /// </summary>
    public enum StatsDayType
    {
        Yesterday = 0,
        Today = 1,
        Tomorrow = 2
    }
}
