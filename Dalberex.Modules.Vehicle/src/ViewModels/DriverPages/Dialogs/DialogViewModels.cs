/*
 * Bindable state for three dialogs: invoice lines with a payment-area flag and an open flag, a
 * collection of features and accessories, and a map position that meets Prism's dialog contract.
 * Each property raises change notifications only when its value actually changes, through
 * SetProperty.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages.Dialogs
{
    public sealed class InvoiceGroupComponentDialogViewModel : BindableBase
    {
        private IEnumerable _invoiceLines;
        private bool _showPaymentArea;
        /// <summary>
        /// The dialog starts open; the close command is the only code here that changes this flag.
        /// </summary>
        private bool _isOpen = true;

        public IEnumerable InvoiceLines
        {
            get => _invoiceLines;
            set => SetProperty(ref _invoiceLines, value);
        }

        public bool ShowPaymentArea
        {
            get => _showPaymentArea;
            set => SetProperty(ref _showPaymentArea, value);
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        /// <summary>
        /// A new command is built on each read, and every instance only sets IsOpen to false.
        /// </summary>
        public DelegateCommand CloseDialogCommand => new DelegateCommand(() => IsOpen = false);
    }

    public sealed class FeaturesAndAccessoriesDialogViewModel : BindableBase
    {
        /// <summary>
        /// The reference is read-only, so callers fill and clear this same collection and bound
        /// lists follow its change notifications.
        /// </summary>
        public ObservableCollection<object> FeaturesAndAccessories { get; } = new ObservableCollection<object>();
    }

    public sealed class MapDialogViewModel : BindableBase, IDialogAware
    {
        private double _latitude;
        private double _longitude;

        public event Action<IDialogParameters> RequestClose;

        public double Latitude
        {
            get => _latitude;
            set => SetProperty(ref _latitude, value);
        }

        public double Longitude
        {
            get => _longitude;
            set => SetProperty(ref _longitude, value);
        }

        /// <summary>
        /// The dialog never refuses to close, and opening or closing it needs no extra work.
        /// </summary>
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
