/*
 * Bindable item holding a selection flag, a display name, an integer and a string identifier, an
 * image URL, and separate icons for the selected and unselected states. Every setter goes through
 * Prism's SetProperty, so PropertyChanged fires only when the new value differs from the stored
 * one. Nothing here links IsSelected to the icons, so choosing which icon to show is left to the
 * binding side.
 */
using Prism.Mvvm;

namespace Dalberex.Modules.Vehicle.Models.Filters
{
    public sealed class CheckedModel : BindableBase
    {
        private bool _selected;

        public bool IsSelected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        /// <summary>
        /// Name starts as an empty string, while the other string properties stay null until
        /// assigned.
        /// </summary>
        private string _name = string.Empty;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private int _id;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);

        }

        private string _imageUrl;

        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(ref _imageUrl, value);
        }

        private string _idString;
        public string IdString
        {
            get => _idString;
            set => SetProperty(ref _idString, value);
        }

        private string _selectedIcon;

        public string SelectedIcon
        {
            get => _selectedIcon;
            set => SetProperty(ref _selectedIcon, value);
        }

        private string _unSelectedIcon;

        public string UnSelectedIcon
        {
            get => _unSelectedIcon;
            set => SetProperty(ref _unSelectedIcon, value);
        }
    }
}
