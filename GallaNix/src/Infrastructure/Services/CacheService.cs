using GallaNix.DAL.Models.Children;
using GallaNix.DAL.Models.Norms;
using GallaNix.DAL.Repositories;
using GallaNix.Infrastructure.Helpers;

namespace GallaNix.Infrastructure.Services
{
    public sealed class CacheService : ICacheService
    {
        private ChildItemDb? _currentProfile;
        private SleepNormDb[] _norms;
        private SleepNormDb _normForCurrentAge;
        private readonly IChildRepository _childRepository;
        private readonly ISleepTagRepository _sleepTagRepository;
        private readonly ISleepNormRepository _sleepNormRepository;

        public ChildItemDb? SelectedChild
        {
            get => _currentProfile ?? (_currentProfile = _childRepository.FindSelected());
            set
            {
                _currentProfile = value;
                _normForCurrentAge = null;
            }
        }

        public SleepNormDb[] Norms
        {
            get => _norms ?? (_norms = _sleepNormRepository.GetAll());
            set => _norms = value;
        }

        public SleepNormDb NormForCurrentAge
        {
            get => _normForCurrentAge ??
                   (_normForCurrentAge = _sleepNormRepository.GetEnabledNormByAge(AgeHelper.GetAgeInMonth(SelectedChild.Birthday)));
            set => _normForCurrentAge = value;
        }

        public CacheService(IChildRepository childRepository,
            ISleepTagRepository sleepTagRepository,
            ISleepNormRepository sleepNormRepository)
        {
            _childRepository = childRepository;
            _sleepTagRepository = sleepTagRepository;
            _sleepNormRepository = sleepNormRepository;
        }
    }
}
