/*
 * Reacts to a city choice by loading that city's areas into the view model. It then clears any
 * chosen area, since that area belonged to the previous city's list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Validations.Rules;
using Dalberex.Common.Models;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal class SelectedCityCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public SelectedCityCommandHandler(ChooseCarLocationViewModel context) : base(nameof(Vehicle),
            nameof(SelectedCityCommandHandler), context)
        {
        }

        protected override Task DoHandle()
        {
            // Takes the first CityAreas entry whose CityCode matches the selected city. DoValidate
            // checks that CityAreas and SelectedCityArea are set.
            var areas = Context.CityAreas.FirstOrDefault(m => m.CityCode == Context.SelectedCityArea.CityCode).Areas;

            Context.Areas = new List<Area>(areas);

            // Clearing both the area and its value, then running ValidateAreaCommand, re-checks
            // the area field against its now empty state.
            Context.SelectedArea = null;
            Context.SelectedAreaValue.Value = null;
            Context.ValidateAreaCommand.Execute();

            return Task.FromResult(0);
        }

        protected override bool DoValidate()
        {
            return Context.SelectedCityValue.Validate()
                   && Context.CityAreas is not null
                   && Context.SelectedCityArea is not null;
        }
    }
}
