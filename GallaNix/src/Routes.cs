namespace GallaNix {
    /// <summary>
    /// Маршруты доступные в приложении.
    /// </summary>
    public static class Routes
    {
        /// <summary>
        /// Начало работы.
        /// </summary>
        public static string OnboardingPage => nameof(OnboardingPage);

        /// <summary>
        /// Покупка.
        /// </summary>
        public static string BillingPage => nameof(BillingPage);

        /// <summary>
        /// Основные нормы.
        /// </summary>
        public static string SleepNormsListPage => nameof(SleepNormsListPage);

        /// <summary>
        /// Изменение норм сна.
        /// </summary>
        public static string SleepNormsEditorPage => nameof(SleepNormsEditorPage);

        /// <summary>
        /// О приложении.
        /// </summary>
        public static string AboutPage => nameof(AboutPage);

        /// <summary>
        /// Консультанты.
        /// </summary>
        public static string AdvisersPage => nameof(AdvisersPage);

        /// <summary>
        /// Подробности консультанта.
        /// </summary>
        public static string AdviserDetailsPage => nameof(AdviserDetailsPage);

        /// <summary>
        /// Редактировать сна.
        /// </summary>
        public static string SleepEditorPage => nameof(SleepEditorPage);

        /// <summary>
        /// Редактировать профиль.
        /// </summary>
        public static string ChildEditorPage => nameof(ChildEditorPage);

        /// <summary>
        /// Настройки.
        /// </summary>
        public static string SettingsPage => nameof(SettingsPage);

        /// <summary>
        /// Настройки внешнего вида.
        /// </summary>
        public static string AppearanceSettingsPage => nameof(AppearanceSettingsPage);

        /// <summary>
        /// Настройки списка снов.
        /// </summary>
        public static string SleepListSettingsPage => nameof(SleepListSettingsPage);

        /// <summary>
        /// Настройки таблицы снов.
        /// </summary>
        public static string SleepTableSettingsPage => nameof(SleepTableSettingsPage);

        /// <summary>
        /// Настройки диаграммы снова.
        /// </summary>
        public static string SleepChartSettingsPage => nameof(SleepChartSettingsPage);

        /// <summary>
        /// Настройки базы знаний.
        /// </summary>
        public static string SettingsKnowledgeBasePage => nameof(SettingsKnowledgeBasePage);

        /// <summary>
        /// Настройки языка.
        /// </summary>
        public static string LanguageSettingsPage => nameof(LanguageSettingsPage);

        /// <summary>
        /// Настройки резервной копии.
        /// </summary>
        public static string SettingsBackupPage => nameof(SettingsBackupPage);

        /// <summary>
        /// Настройки виджета.
        /// </summary>
        public static string WidgetSettingsPage => nameof(WidgetSettingsPage);
        /// <summary>
        /// Every route here is built with nameof, so its string always equals the property name.
        /// Renaming a property therefore changes the route text itself, and any place that
        /// registers or navigates by the old text must change with it. Route strings must also stay
        /// unique, since two pages sharing one string could not both be registered under it.
        /// </summary>
        public static string RatioDiagramSettingsPage => nameof(RatioDiagramSettingsPage);

        /// <summary>
        /// Напоминания.
        /// </summary>
        public static string NotificationListPage => nameof(NotificationListPage);

        /// <summary>
        /// Редактирование напоминания.
        /// </summary>
        public static string NotificationEditorPage => nameof(NotificationEditorPage);

        /// <summary>
        /// Калькулятор времени.
        /// </summary>
        public static string TimeCalcPage => nameof(TimeCalcPage);
    }
}
