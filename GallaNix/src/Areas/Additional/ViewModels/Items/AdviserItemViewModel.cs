/*
 * Immutable display item for one adviser entry, with values fixed at construction and a tap
 * command the owner can assign later.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace GallaNix.Areas.Additional.ViewModels.Items
{
    public sealed class AdviserItemViewModel
    {
        internal AdviserItemViewModel(String name, String imageUri, String description, String instagram)
        {
            Name = name;
            // The cast goes through FileImageSource's conversion from string, so the image path is
            // turned into an image source once, here, rather than on each binding read.
            ImageUri = (FileImageSource)imageUri;
            Description = description;
            Instagram = instagram;
        }

        public String Name { get; }

        public FileImageSource ImageUri { get; }

        public String Description { get; }

        public String Instagram { get; }

        public ICommand TapCommand { get; set; }
    }
}
