/*
 * When a model is chosen, narrows the year list to the years that model covers and clears any
 * chosen year.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    public sealed class SelectedModelCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        public SelectedModelCommandHandler(AddVehicleInfoPageViewModel context) : base(nameof(Vehicle),
            nameof(SelectedModelCommandHandler), context)
        {
        }

        /// <summary>
        /// Each entry's Name is parsed as an integer and compared with inclusive bounds. For
        /// example, with 2010 to 2015, both 2010 and 2015 are kept.
        /// </summary>
        protected override Task DoHandle()
        {
            // A missing start year counts as 0. For a range 2010 to 2015 only those years stay; a
            // missing end year leaves the range open at the top.
            Context.Years = new ObservableCollection<Common.Models.BaseLookup>(from y in
                    Context.AllYears
                let year = int.Parse(y.Name)
                let fromYear = Context.SelectedModel.EligibleFromYear.GetValueOrDefault(0)
                let toYear = Context.SelectedModel.ManufactureToYear.GetValueOrDefault(int.MaxValue)
                where (year >= fromYear && year <= toYear)
                select y);

            // The earlier year may lie outside the new range, so both the year and its value are
            // cleared.
            Context.SelectedYear = null;
            Context.SelectedYearValue.Value = null;
            return Task.CompletedTask;
        }

        protected override bool DoValidate()
        {
            // Fails when no models are loaded or the model name does not validate. Otherwise the
            // selected model needs a non-blank ModelCode.
            if (Context.Models is not null && Context.Models.Count > 0 && Context.SelectedModelName.Validate())
            {
                return !string.IsNullOrWhiteSpace(Context.SelectedModel?.ModelCode);
            }

            return false;
        }
    }
}
