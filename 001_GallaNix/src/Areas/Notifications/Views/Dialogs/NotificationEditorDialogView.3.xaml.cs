namespace GallaNix.Areas.Notifications.Views.Dialogs
{
	public partial class NotificationEditorDialogView : Rg.Plugins.Popup.Pages.PopupPage
	{
	}
}
