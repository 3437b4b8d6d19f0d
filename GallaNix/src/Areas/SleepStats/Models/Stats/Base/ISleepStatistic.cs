using System;
using System.Windows.Input;
using GallaNix.Models;

namespace GallaNix.Areas.SleepStats.Models.Stats.Base
{
    /// <summary>
    /// Text and Value are read-only; Date, IsLast and Command can be set after construction.
    /// </summary>
    public interface ISleepStatistic
    {
        string Text { get; }

        StatisticValueBase Value { get; }

        DateTime Date { get; set; }

        bool IsLast { get; set; }

        ICommand Command { get; set; }
    }

    public interface ISleepStatisticWithNorm : ISleepStatistic
    {
        string Bounds { get; }

        string DialogMessage { get; }
    }
}
