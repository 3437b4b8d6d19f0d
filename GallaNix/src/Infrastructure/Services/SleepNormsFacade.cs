using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Repositories;
using System;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.Infrastructure.Services {
  public sealed class SleepNormsFacade : ISleepNormsFacade {
    public SleepNormsFacade(ICacheService cacheService, ISleepNormRepository sleepNormRepository) {
      _cacheService = cacheService;
      _sleepNormRepository = sleepNormRepository;
    }

    private readonly ICacheService _cacheService;
    private readonly ISleepNormRepository _sleepNormRepository;

    /// <summary>
    /// Returns null when the date is before the selected child's birthday; otherwise looks up the
    /// enabled norm for the age in months.
    /// </summary>
    public SleepNormDb GetNormForDate(DateTime date) {
      SleepNormDb result = null;
      if(_cacheService.SelectedChild.Birthday <= date) {
        var age = AgeHelper.GetAgeInMonth(_cacheService.SelectedChild.Birthday, date);
        result = _sleepNormRepository.GetEnabledNormByAge(age);
      }

      return result;
    }
  }
}
