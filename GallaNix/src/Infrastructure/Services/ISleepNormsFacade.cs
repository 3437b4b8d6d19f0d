using GallaNix.DAL.Models.Norms;
using System;

namespace GallaNix.Infrastructure.Services
{
    public interface ISleepNormsFacade
    {
        SleepNormDb GetNormForDate(DateTime date);
    }
}
