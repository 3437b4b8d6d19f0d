using Xamarin.Forms;

namespace GallaNix.Resources
{
    /// <summary>
    /// Typed access to the shared icons in the application resources; unlike FontSizes nothing is
    /// cached, so every read looks the key up again and sees replaced resources.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// Each getter throws if its key is missing or the resource is not a FileImageSource, and
        /// needs Application.Current to be set.
        /// </summary>
        public static FileImageSource CloseIcon {
            get {
                // The property name and the resource key match, so renaming one means renaming the
                // other and the resource definition too.
                return (FileImageSource)Application.Current.Resources["CloseIcon"];
            }
        }
        public static FileImageSource DisclosureIcon {
            get {
                return (FileImageSource)Application.Current.Resources["DisclosureIcon"];
            }
        }
        public static FileImageSource NightIcon {
            get {
                return (FileImageSource)Application.Current.Resources["NightIcon"];
            }
        }
        public static FileImageSource DayIcon {
            get {
                return (FileImageSource)Application.Current.Resources["DayIcon"];
            }
        }
        public static FileImageSource PrevDayIcon {
            get {
                return (FileImageSource)Application.Current.Resources["PrevDayIcon"];
            }
        }
        public static FileImageSource DeleteIcon {
            get {
                return (FileImageSource)Application.Current.Resources["DeleteIcon"];
            }
        }
        public static FileImageSource EditIcon {
            get {
                return (FileImageSource)Application.Current.Resources["EditIcon"];
            }
        }
        /// <summary>
        /// The three bottom sheet icons are separate keys and may point at different images.
        /// </summary>
        public static FileImageSource BottomSheetReleaseIcon {
            get {
                return (FileImageSource)Application.Current.Resources["BottomSheetReleaseIcon"];
            }
        }
        public static FileImageSource BottomSheetOnIcon {
            get {
                return (FileImageSource)Application.Current.Resources["BottomSheetOnIcon"];
            }
        }
        public static FileImageSource BottomSheetOffIcon {
            get {
                return (FileImageSource)Application.Current.Resources["BottomSheetOffIcon"];
            }
        }
        public static FileImageSource FoodIcon {
            get {
                return (FileImageSource)Application.Current.Resources["FoodIcon"];
            }
        }
        public static FileImageSource EventIcon {
            get {
                return (FileImageSource)Application.Current.Resources["EventIcon"];
            }
        }
        public static FileImageSource CheckMarkIcon {
            get {
                return (FileImageSource)Application.Current.Resources["CheckMarkIcon"];
            }
        }
        public static FileImageSource PlusIcon {
            get {
                return (FileImageSource)Application.Current.Resources["PlusIcon"];
            }
        }
        public static FileImageSource ErrorIcon {
            get {
                return (FileImageSource)Application.Current.Resources["ErrorIcon"];
            }
        }
        public static FileImageSource SuccessIcon {
            get {
                return (FileImageSource)Application.Current.Resources["SuccessIcon"];
            }
        }
        /// <summary>
        /// PriorityDownIcon and PriorityUpIcon are read independently; neither is derived from the
        /// other.
        /// </summary>
        public static FileImageSource PriorityDownIcon {
            get {
                return (FileImageSource)Application.Current.Resources["PriorityDownIcon"];
            }
        }
        public static FileImageSource PriorityUpIcon {
            get {
                return (FileImageSource)Application.Current.Resources["PriorityUpIcon"];
            }
        }
        public static FileImageSource AlarmIcon {
            get {
                return (FileImageSource)Application.Current.Resources["AlarmIcon"];
            }
        }
        public static FileImageSource CommentIcon {
            get {
                return (FileImageSource)Application.Current.Resources["CommentIcon"];
            }
        }
        public static FileImageSource TagsIcon {
            get {
                return (FileImageSource)Application.Current.Resources["TagsIcon"];
            }
        }
        public static FileImageSource SettingsMenuIcon {
            get {
                return (FileImageSource)Application.Current.Resources["SettingsMenuIcon"];
            }
        }
        /// <summary>
        /// Like every other icon, this key has to be defined in the application resources before
        /// the first read.
        /// </summary>
        public static FileImageSource InstagramIcon {
            get {
                return (FileImageSource)Application.Current.Resources["InstagramIcon"];
            }
        }
    }
}
