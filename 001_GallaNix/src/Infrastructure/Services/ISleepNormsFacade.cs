using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;
using System;

namespace GallaNix.Infrastructure.Services
{
    public interface ISleepNormsFacade
    {
        SleepNormDb GetNormForDate(DateTime date);
    }
}
