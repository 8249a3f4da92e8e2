/*
 * Code-behind that only builds its XAML-declared layout when constructed.
 */
using Dalberex.Modules.Payment.Resources;

namespace Dalberex.Modules.Payment.Views.Popups
{
    public sealed partial class CreditCardChoicePopUp : CreditCardChoicePopUpBase
    {
        public CreditCardChoicePopUp()
        {
            // Named XAML elements stay null until this generated call runs.
            InitializeComponent();
        }
    }
}
