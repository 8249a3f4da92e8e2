/*
 * Code-behind for a reactive page typed to the credit note transaction details view model, whose
 * layout is defined in the paired XAML markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels;

namespace Dalberex.Modules.Payment.Views
{
    public sealed partial class CreditNoteTransactionDetailsPage : ReactiveContentPage<CreditNoteTransactionDetailsPageViewModel>
    {
        /// <summary>Initializes a new instance of the <see cref="T:Dalberex.Modules.Payment.Views.CreditNoteTransactionDetailsPage" /> class.</summary>
        public CreditNoteTransactionDetailsPage()
        {
            // Builds the XAML-defined layout, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
