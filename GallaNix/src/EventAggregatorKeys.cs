namespace GallaNix {
    /// <summary>
    /// Содержит константы, описывающие ключи событий, используемых в приложении.
    /// </summary>
    public static class EventAggregatorKeys
    {

        /// <summary>
        /// Суффикс ключа используемого для отправки запроса на обновления данных.
        /// </summary>
        public static string CheckAdvKey => "CheckAdv";

        /// <summary>
        /// Ключ события обновления панели инструментов экрана сна.
        /// </summary>
        public static string UpdateSleepEditorToolbar => "UpdateSleepEditorToolbar";

        /// <summary>
        /// Ключ события обновления списка резервных записей.
        /// </summary>
        public static string UpdateBackupListKey => "UpdateBackupList";

        /// <summary>
        /// Ключ события восстановление данных из резервной записи.
        /// </summary>
        public static string RestoreDataKey => "RestoreData";

        /// <summary>
        /// Ключ события сохранения резервной записи.
        /// </summary>
        public static string BackupDataKey => "BackupData";

        /// <summary>
        /// Ключ события останова анимации в диалоговом окне пользовательских операций выполняемых  в облаке.
        /// </summary>
        public static string CloudOperationHideAnimationKey => "CloudOperationHideAnimation";

        /// <summary>
        /// Ключ события обновления иконок панели инструментов экрана снов.
        /// </summary>
        public static string UpdateToolbarIconOnDreamsView => "UpdateToolbarIconOnDreamsView";

        
        /// <summary>
        /// Ключ события выбора сегмента в диаграмме снов.
        /// </summary>
        public static string SelectSegmentInDiagramKey => "SelectWakeInDiagram";

        /// <summary>
        /// Ключ события выбора сегмента в диаграмме снов.
        /// </summary>
        public static string SelectDateInDiagramKey => "SelectDateInDiagram";

        /// <summary>
        /// Ключ события отображения рекламного ролика с вознаграждением.
        /// </summary>
        public static string ShowRewardedAdvKey => "ShowRewardedAdvKey";

        /// <summary>
        /// Ключ события завершения отображения рекламного ролика с вознаграждением.
        /// </summary>
        public static string RewardedAdvResult => "RewardedAdvResult";

        /// <summary>
        /// Ключ собитмия возобновления работы приложения.
        /// </summary>
        public static string ApplicationResume => "ApplicationResume";

        /// <summary>
        /// Ключ собитмия запуска спящего режима приложения.
        /// </summary>
        public static string ApplicationSleep => "ApplicationSleep";

        /// <summary>
        /// Subscribers match on the string value, not on the property name, so each value must stay
        /// unique across this class. Two keys with the same string would deliver one event's
        /// messages to the other's handlers. Renaming a property leaves its key unchanged, while
        /// editing a string breaks every sender or subscriber that still uses the old text. The
        /// segment selection key above already differs from its property name, so always compare
        /// values rather than names.
        /// </summary>
        public static string PinWidgetKey => "PinWidgetKey";
        public static string SleepStatsToolbarUpdateKey => "SleepStatsToolbarUpdateKey";
        public static string TimerTickKey => "TimerTickKey";
        public static string SleepEditorFoodNewItem => "SleepEditorFoodNewItem";
        public static string SleepEditorFoodEditItem => "SleepEditorFoodEditItem";
    }
}
