using System;
using System.Collections.Generic;
using System.Linq;
using GallaNix.Areas.SleepList.Models;
using GallaNix.Areas.SleepList.ViewModels.Items;
using GallaNix.DAL.Models.Events;
using GallaNix.DAL.Models.Sleeps;
using GallaNix.DAL.Repositories;
using GallaNix.DAL.Repositories.Criterias;
using GallaNix.Infrastructure.Helpers;
using GallaNix.Models;
using GallaNix.Models.Enums;
using Xamarin.Core.Extensions;
using Xamarin.Core.Helpers;

namespace GallaNix.Infrastructure.Services {
  public sealed class SleepFacade : ISleepFacade {
    public SleepFacade(ISleepRepository sleepRepository, IEventsRepository eventsRepository, ICacheService cacheService) {
      _sleepRepository = sleepRepository;
      _eventsRepository = eventsRepository;
      _cacheService = cacheService;
    }

    private readonly ISleepRepository _sleepRepository;
    private readonly IEventsRepository _eventsRepository;
    private readonly ICacheService _cacheService;

    #region Sleep

    public SleepItemDb GetSleepWithoutEnd(SleepSearchCriteria criteria) => _sleepRepository.GetSleepWithoutEnd(criteria);

    /// <summary>
    /// Builds one day's timeline of sleeps and wake periods, newest first, including the previous
    /// day's last night sleep and the wake period after it.
    /// </summary>
    public IDurationItem[] GenerateSleepList(SleepListCriteria criteria) {
      var sleepsFromDb = GetRawSleeps(criteria.Date, criteria.ChildId);
      var list = ProcessSleeps(sleepsFromDb, criteria.WithFuture);

      foreach(var item in list) {
        item.PresentationDate = criteria.Date;
      }

      // The previous day's night sleep is added so the morning wake after it appears on this day.
      var prevSleepsFromDb = GetRawSleeps(criteria.Date.AddDays(-1), criteria.ChildId);
      if(prevSleepsFromDb.Any() == true) {
        var lastPrevSleepItemDb = prevSleepsFromDb.LastOrDefault(x => x.IsNight);
        if(lastPrevSleepItemDb != null) {
          if(lastPrevSleepItemDb.EndTime.HasValue == true) {
            var presEventDate = list.FirstOrDefault(x => x.TimeState == SleepState.Present)?.StartTime ?? DateTime.Now;

            var duration = TimeSpanHelper.GetDuration(lastPrevSleepItemDb.EndTime.Value, presEventDate);
            // A gap over 23 hours is treated as not connected, so no wake item is drawn for it.
            if(duration <= TimeSpan.FromHours(23)) {
              var prevWakeItem = new WakeItemViewModel(lastPrevSleepItemDb.EndTime.Value, presEventDate) {TimeState = SleepState.Present, PresentationDate = criteria.Date};

              list.Insert(0, prevWakeItem);
            }
          }

          // Inserted after the wake item so both sit at the front; the final sort by start time
          // fixes the order anyway.
          var prevSleepItem = new SleepItemViewModel(lastPrevSleepItemDb) {TimeState = SleepState.Past, PresentationDate = criteria.Date.AddDays(-1)};
          list.Insert(0, prevSleepItem);
        }
      }

      if(list.Any() == true) {
        var lastSleepItem = list.Last();

        // Only a finished sleep that already began gets a trailing wake period running up to now.
        if(lastSleepItem is ISleep) {
          if(lastSleepItem.EndTime.HasValue == true && lastSleepItem.StartTime <= DateTime.Now) {
            // The running wake is shown only on today's timeline, not on past days.
            if(criteria.Date.Date == DateTime.Today) {
              var durationPresent = TimeSpanHelper.GetDuration(lastSleepItem.EndTime.Value, DateTime.Now);
              if(durationPresent <= TimeSpan.FromHours(23)) {
                var wakeItem = new WakeItemViewModel(lastSleepItem.EndTime.Value, DateTime.Now) {IsNight = false, PresentationDate = criteria.Date};
                list.Insert(0, wakeItem);
              }
            }
          }
        }
      }
      else {
        // With no sleeps on this day, the wake after last night's sleep is still shown, running up
        // to now.
        if(prevSleepsFromDb.Any() == true) {
          var lastPrevSleepItemDb2 = prevSleepsFromDb.LastOrDefault(x => x.IsNight);
          if(lastPrevSleepItemDb2 != null) {
            if(lastPrevSleepItemDb2.EndTime.HasValue == true) {
              var duration = TimeSpanHelper.GetDuration(lastPrevSleepItemDb2.EndTime.Value, DateTime.Now);
              if(duration.TotalHours <= 23) {
                var wakeItem = new WakeItemViewModel(lastPrevSleepItemDb2.EndTime.Value, DateTime.Now) {PresentationDate = criteria.Date};
                var todayStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
                // The wake counts as night only while it began before today's night-end time.
                wakeItem.IsNight = lastPrevSleepItemDb2.IsNight && wakeItem.StartTime < todayStart;
                list.Insert(0, wakeItem);
              }
            }
          }
        }
      }

      // Items are inserted at the front in any order, so sorting by start time is what fixes the
      // final order.
      return list.OrderByDescending(x => x.StartTime).ToArray();
    }

    /// <summary>
    /// Picks the sleeps that belong to one day. A day runs from its first non-night sleep up to the
    /// next day's first non-night sleep, or falls back to the night-end time on each side. The
    /// result is ordered by start time.
    /// </summary>
    private IList<SleepItemDb> GetRawSleeps(DateTime currentDate, int childId) {
      if(DateHelper.IsDateIntersected(DateTime.MinValue, DateTime.MaxValue, currentDate) == true) {
        var source = _sleepRepository.GetAllSleepsBetweenTodayAndTomorrow(currentDate, childId);
        var nextDate = currentDate.AddDays(1);
        var todayStartItem = source.FirstOrDefault(x => x.StartTime.Date == currentDate.Date && x.IsNight == false);
        var nextDayStartItem = source.FirstOrDefault(x => x.StartTime.Date == nextDate.Date && x.IsNight == false);
        var list = new List<SleepItemDb>();
        // Both day starts are known, so the day is the slice of the source between them, by index;
        // this relies on the source being in time order.
        if(todayStartItem != null && nextDayStartItem != null) {
          var indexStart = source.IndexOf(todayStartItem);
          var indexEnd = source.IndexOf(nextDayStartItem);
          list = source.Where((_, i) => indexStart <= i && i < indexEnd).ToList();
        }
        else if(nextDayStartItem != null) {
          var todayStart = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
          var indexEnd = source.IndexOf(nextDayStartItem);
          list = source.Where((x, i) => todayStart <= x.StartTime && i < indexEnd).ToList();
        }
        else if(todayStartItem != null) {
          var todayEnd = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
          foreach(var item in source) {
            if(item.IsNight == true) {
              if(item.StartTime.Date == currentDate.Date) {
                if(item.StartTime > todayStartItem.StartTime) {
                  list.Add(item);
                }
              }
              else {
                if(item.StartTime.Date == nextDate.Date && DateHelper.IsDateIntersected(todayStartItem.StartTime, todayEnd, item.StartTime) == true) {
                  list.Add(item);
                }
              }
            }
            else {
              if(item.StartTime.Date == currentDate.Date) {
                list.Add(item);
              }
            }
          }
        }
        else {
          var todayStart = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
          var todayEnd = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, NightTimeHelper.NightTimeEnd.Hours, NightTimeHelper.NightTimeEnd.Minutes, 0);
          foreach(var item in source) {
            if(item.IsNight == true) {
              if(DateHelper.IsDateIntersected(todayStart, todayEnd, item.StartTime) == true) {
                list.Add(item);
              }
            }
            else {
              if(item.StartTime.Date == currentDate.Date) {
                list.Add(item);
              }
            }
          }
        }

        return list.OrderBy(x => x.StartTime).ToArray();
      }

      return Array.Empty<SleepItemDb>();
    }

    /// <summary>
    /// Pairs each sleep with a wake item built from the following record's end time to this sleep's
    /// start; the list is read as newest first.
    /// </summary>
    private List<IDurationItem> CreateDurationList(IList<SleepItemDb> sleepsFromDb, SleepState state, System.Windows.Input.ICommand command) {
      var list = new List<IDurationItem>();

      // The first record wins for each repeated Id.
      var map = new Dictionary<int, SleepItemDb>();
      foreach(var item in sleepsFromDb) {
        if(map.ContainsKey(item.Id) == false) {
          map.Add(item.Id, item);
        }
      }

      sleepsFromDb = map.Select(pair => pair.Value).ToArray();
      for(var i = 0; i < sleepsFromDb.Count; i++) {
        var sleepItemDb = sleepsFromDb[i];
        var sleepItem = new SleepItemViewModel(sleepItemDb) {
          TapCommand = command, TimeState = state
        };

        list.Add(sleepItem);
        if(sleepsFromDb.Count > i + 1) {
          var sleepItemDbExt = sleepsFromDb[i + 1];

          if(sleepItemDbExt.EndTime.HasValue == true) {
            var wakeItem = new WakeItemViewModel(sleepItemDbExt.EndTime.Value, sleepItemDb.StartTime) {
              TapCommand = command, IsNight = sleepItemDbExt.IsNight, TimeState = state
            };

            list.Add(wakeItem);
          }
        }
      }

      return list;
    }

    /// <summary>
    /// Turns sleeps in time order into sleep and wake items. A wake runs from a sleep's end to the
    /// next sleep's start, capped at now.
    /// </summary>
    private List<IDurationItem> ProcessSleeps(IList<SleepItemDb> sleepsFromDb, bool withFuture) {
      var resultList = new List<IDurationItem>();

      sleepsFromDb = sleepsFromDb.DistinctBy(x => x.Id).ToArray();

      for(var i = 0; i < sleepsFromDb.Count; i++) {
        var sleepItemDb = sleepsFromDb[i];
        var sleepItem = new SleepItemViewModel(sleepItemDb) {
          TimeState = sleepItemDb.StartTime < DateTime.Now ? SleepState.Present : SleepState.Future,
        };

        var needToAdd = true;
        // A future sleep is skipped when future items are not wanted, but its wake gap is still
        // added.
        if(sleepItem.IsFuture == true && withFuture == false) {
          needToAdd = false;
        }

        if(needToAdd == true) {
          resultList.Add(sleepItem);
        }

        var nextSleepItem = sleepsFromDb.ElementAtOrDefault(i + 1);
        if(sleepItemDb.EndTime.HasValue == true && nextSleepItem != null) {
          var startTime = sleepItemDb.EndTime.Value;
          var endTime = nextSleepItem.StartTime <= DateTime.Now
            ? nextSleepItem.StartTime
            : DateTime.Now;

          var wakeItem = new WakeItemViewModel(startTime, endTime) {
            IsNight = sleepItemDb.IsNight, TimeState = SleepState.Present
          };

          resultList.Add(wakeItem);
        }
      }

      return resultList;
    }

    public void AddOrUpdate(SleepItemDb sleep) => _sleepRepository.AddOrUpdate(sleep);
    public void Remove(SleepItemDb sleep) => _sleepRepository.Remove(sleep);
    public void Remove(int sleepId) => _sleepRepository.Remove(sleepId);
    public void RemoveSleepsByChildId(int sleepId) => _sleepRepository.RemoveSleepsByChildId(sleepId);

    #endregion

    #region Events

    public SleepFoodDb[] GetFoodsBySleep(int sleepId) => _eventsRepository.GetEventsBySleep(sleepId);

    public void AddOrUpdateEvent(SleepFoodDb foodToSave) => _eventsRepository.AddOrUpdate(foodToSave);

    public void AddOrUpdateSleepEvents(IEnumerable<SleepFoodDb> foodsToSave) => _eventsRepository.AddOrUpdate(foodsToSave);

    public void RemoveSleepFood(IEnumerable<SleepFoodDb> foodsToRemove) => _eventsRepository.Remove(foodsToRemove);

    public void RemoveSleepEventsForSleep(int sleepId) {
      var foodsFromDb = _eventsRepository.GetEventsBySleep(sleepId);

      _eventsRepository.Remove(foodsFromDb);
    }

    public bool HasEventsForDate(int sleepId, DateTime date) => _eventsRepository.HasFoodForDate(sleepId, date);

    #endregion

    #region Etc

    public int CalculateAverageSleepDurationFromLastMonth(bool isNight) {
      var avgDuration = _sleepRepository.CalculateAverageSleepDurationFromLastMonth(isNight);
      //если слипов нет, на деф ставим час
      if(avgDuration == 0) {
        avgDuration = 60;
      }

      return avgDuration;
    }

    /// <summary>
    /// Nothing happens when the Id is not found.
    /// </summary>
    public void UpdateSleepComment(int sleepId, string comment) {
      var sleepFromDb = _sleepRepository.GetById(sleepId);

      if(sleepFromDb != null) {
        sleepFromDb.Comment = comment;
        _sleepRepository.AddOrUpdate(sleepFromDb);
      }
    }

    public int? GetLastSleepPlace(bool isNight) => _sleepRepository.GetLastSleepPlace(isNight, _cacheService.SelectedChild.Id);

    public bool HasSleepsForChild(int childId) => _sleepRepository.HasSleepsForChild(childId);

    #endregion
  }
}
