/*
 * Exposes the filters page's view model to bindings through static accessor functions, one group
 * per bound property path. Each group has a getter that returns the property value paired with a
 * flag saying whether a view model was present. It may also have a setter that writes back only
 * when a view model is present, and it has a source function that returns the object whose changes
 * matter for that path. The command and title paths have only getters and sources, so they flow
 * from view model to view only, while the year and transmission paths can also be written back.
 * The signatures match the getter, setter and handler functions that Xamarin.Forms TypedBinding
 * takes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseFiltersPage : ContentPage
    {
        /// <summary>
        /// Reads the command that opens the makes list. The flag tells "no view model" apart from
        /// "view model with no command". A null view model gives (null, false), while a view model
        /// whose OpenMakesCommand is null gives (null, true).
        /// </summary>
        private static (ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool) GetOpenMakesCommand(
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? viewModel)
        {
            // model is the same reference as viewModel. The null test below is made on viewModel
            // and the read on model, and the two always agree.
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            // Casting to object makes this a plain reference comparison, so no equality operator
            // the view model type might define is consulted.
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>(model.OpenMakesCommand, true);
            }
            // The default of this tuple is (null, false). The false flag is what reports that the
            // path could not be resolved.
            return default(ValueTuple<ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>);
        }

        /// <summary>
        /// Returns the view model unchanged as the object whose property changes are relevant to
        /// this path. A null input comes back as null.
        /// </summary>
        private static object OpenMakesCommandSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the makes title. The parameter is declared non-nullable, yet null is still
        /// checked, so a missing view model yields (null, false) instead of throwing.
        /// </summary>
        private static (string, bool) GetMakeTitle(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                // A present view model gives (MakeTitle, true) even when the title is null or
                // empty; only a missing view model clears the flag.
                return new System.ValueTuple<string, bool>(model.MakeTitle, true);
            }
            return default(ValueTuple<string, bool>);
        }

        /// <summary>
        /// The view model is the only object in this path, so it is also the one returned as the
        /// path's source.
        /// </summary>
        private static object MakeTitleSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Same pattern as the makes command, applied to the models list. With no setter, this
        /// command is only read from the view model and never assigned from the view.
        /// </summary>
        private static (ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool) GetOpenModelsCommand(
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>(model.OpenModelsCommand, true);
            }
            return default(ValueTuple<ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>);
        }

        /// <summary>
        /// Source for the models command path; it returns its input, including null.
        /// </summary>
        private static object OpenModelsCommandSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads ModelTitle with the same flag rule: the flag is true whenever the view model
        /// exists, whatever the title holds.
        /// </summary>
        private static (string, bool) GetModelTitle(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<string, bool>(model.ModelTitle, true);
            }
            return default(ValueTuple<string, bool>);
        }

        private static object ModelTitleSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the command for the types list. A null view model produces (null, false) through
        /// the tuple default.
        /// </summary>
        private static (ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool) GetOpenTypesCommand(
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>(model.OpenTypesCommand, true);
            }
            return default(ValueTuple<ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>);
        }

        private static object OpenTypesCommandSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads TypeTitle. As with the other titles there is no setter, so the view cannot change
        /// this text on the view model.
        /// </summary>
        private static (string, bool) GetTypeTitle(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<string, bool>(model.TypeTitle, true);
            }
            return default(ValueTuple<string, bool>);
        }

        private static object TypeTitleSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the minimum year held for the entry field. The value is a nullable double. A view
        /// model with MinYearEntryValue 2010 gives (2010, true), one with null gives (null, true),
        /// and no view model gives (null, false).
        /// </summary>
        private static (double?, bool) GetMinYearEntryValue(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYearEntryValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes a value coming from the view into MinYearEntryValue. With a null view model the
        /// write is dropped silently rather than throwing, so values pushed before a view model
        /// exists are lost.
        /// </summary>
        private static void SetMinYearEntryValue(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYearEntryValue = value;
                return;
            }
        }

        /// <summary>
        /// Source for MinYearEntryValue; the view model itself is the object to watch.
        /// </summary>
        private static object MinYearEntryValueSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads MaxYearSliderValue. Variants 1 to 4 of this getter have identical bodies, so
        /// whichever one is used, it reports the same property.
        /// </summary>
        private static (double?, bool) GetMaxYearSliderValue1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes MaxYearSliderValue. Variants 1 to 4 all assign this single property, so a write
        /// through any of them shows up in every MaxYearSliderValue getter.
        /// </summary>
        private static void SetMaxYearSliderValue1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYearSliderValue = value;
                return;
            }
        }

        /// <summary>
        /// Source for the first MaxYearSliderValue group.
        /// </summary>
        private static object MaxYearSliderValueSource1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads MinYearSliderValue, the first of four readers with the same body.
        /// </summary>
        private static (double?, bool) GetMinYearSliderValue1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes MinYearSliderValue. A null value is stored as given; only a null view model turns
        /// the call into a no-op.
        /// </summary>
        private static void SetMinYearSliderValue1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYearSliderValue = value;
                return;
            }
        }

        private static object MinYearSliderValueSource1(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Second MinYearSliderValue reader; a slider value of 2015 on a present view model gives
        /// (2015, true), as it does through the other variants.
        /// </summary>
        private static (double?, bool) GetMinYearSliderValue2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Second MinYearSliderValue writer, targeting the same property as variants 1, 3 and 4.
        /// </summary>
        private static void SetMinYearSliderValue2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYearSliderValue = value;
                return;
            }
        }

        private static object MinYearSliderValueSource2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads MaxYearEntryValue. Nothing in these accessors copies a value between the entry and
        /// slider properties; each accessor touches only its own property.
        /// </summary>
        private static (double?, bool) GetMaxYearEntryValue(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYearEntryValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes MaxYearEntryValue under the same null rule: no view model, no write, no
        /// exception.
        /// </summary>
        private static void SetMaxYearEntryValue(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYearEntryValue = value;
                return;
            }
        }

        private static object MaxYearEntryValueSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Second MaxYearSliderValue reader, identical in effect to the first.
        /// </summary>
        private static (double?, bool) GetMaxYearSliderValue2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Second MaxYearSliderValue writer; it assigns the same property as the first.
        /// </summary>
        private static void SetMaxYearSliderValue2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYearSliderValue = value;
                return;
            }
        }

        private static object MaxYearSliderValueSource2(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Third MinYearSliderValue reader; it reads the same property as the others.
        /// </summary>
        private static (double?, bool) GetMinYearSliderValue3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Third MinYearSliderValue writer; a write here is visible through every
        /// MinYearSliderValue getter.
        /// </summary>
        private static void SetMinYearSliderValue3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYearSliderValue = value;
                return;
            }
        }

        private static object MinYearSliderValueSource3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Third MaxYearSliderValue reader.
        /// </summary>
        private static (double?, bool) GetMaxYearSliderValue3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Third MaxYearSliderValue writer, sharing its target property with variants 1, 2 and 4.
        /// </summary>
        private static void SetMaxYearSliderValue3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYearSliderValue = value;
                return;
            }
        }

        private static object MaxYearSliderValueSource3(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Fourth MinYearSliderValue reader, with the same (value, true) or (null, false) result as
        /// the others.
        /// </summary>
        private static (double?, bool) GetMinYearSliderValue4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Fourth MinYearSliderValue writer.
        /// </summary>
        private static void SetMinYearSliderValue4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYearSliderValue = value;
                return;
            }
        }

        private static object MinYearSliderValueSource4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Fourth MaxYearSliderValue reader.
        /// </summary>
        private static (double?, bool) GetMaxYearSliderValue4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYearSliderValue, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Fourth MaxYearSliderValue writer; the last group to assign MaxYearSliderValue.
        /// </summary>
        private static void SetMaxYearSliderValue4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYearSliderValue = value;
                return;
            }
        }

        private static object MaxYearSliderValueSource4(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads MinYear, a property separate from both the entry and slider minimum values, with
        /// the usual flag: present view model gives true, missing gives (null, false).
        /// </summary>
        private static (double?, bool) GetMinYear(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MinYear, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes MinYear. A null value is stored as given, unlike a missing view model, which
        /// makes the call do nothing.
        /// </summary>
        private static void SetMinYear(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MinYear = value;
                return;
            }
        }

        private static object MinYearSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads MaxYear. For a view model with MaxYear 2020 this gives (2020, true).
        /// </summary>
        private static (double?, bool) GetMaxYear(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<double?, bool>(model.MaxYear, true);
            }
            return default(ValueTuple<double?, bool>);
        }

        /// <summary>
        /// Writes MaxYear under the same rule as MinYear: a null value is assigned, and a null view
        /// model skips the assignment.
        /// </summary>
        private static void SetMaxYear(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, double? value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.MaxYear = value;
                return;
            }
        }

        /// <summary>
        /// Source for MaxYear; the view model is returned unchanged.
        /// </summary>
        private static object MaxYearSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the collection of transmission choices and hands back the reference the view model
        /// holds. Adding or removing items raises the collection's own CollectionChanged events and
        /// leaves this getter's result as the same reference.
        /// </summary>
        private static (System.Collections.ObjectModel.ObservableCollection<Dalberex.Modules.Vehicle.Models.Filters.CheckedModel>, bool) GetTransmissionTypeOptions(
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                // A present view model with a null collection still yields (null, true), so a
                // consumer can tell an unset collection from a missing view model.
                return new System.ValueTuple<System.Collections.ObjectModel.ObservableCollection<Dalberex.Modules.Vehicle.Models.Filters.CheckedModel>, bool>(model.TransmissionTypeOptions, true);
            }
            return default(ValueTuple<System.Collections.ObjectModel.ObservableCollection<Dalberex.Modules.Vehicle.Models.Filters.CheckedModel>, bool>);
        }

        /// <summary>
        /// Replaces the whole collection reference on the view model instead of merging items, so
        /// anything still holding the previous collection keeps the old instance.
        /// </summary>
        private static void SetTransmissionTypeOptions(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel, System.Collections.ObjectModel.ObservableCollection<Dalberex.Modules.Vehicle.Models.Filters.CheckedModel> value)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                model.TransmissionTypeOptions = value;
                return;
            }
        }

        /// <summary>
        /// Source for TransmissionTypeOptions. Replacing the collection is a change on the view
        /// model, while item changes happen inside the collection.
        /// </summary>
        private static object TransmissionTypeOptionsSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the command that applies the chosen filters. As with the other commands there is
        /// no setter, and a null view model gives (null, false).
        /// </summary>
        private static (ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool) GetApplyFilterCommand(
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? viewModel)
        {
            Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel? model = viewModel;
            if ((object)viewModel != null)
            {
                return new System.ValueTuple<ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>(model.ApplyFilterCommand, true);
            }
            return default(ValueTuple<ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>, bool>);
        }

        /// <summary>
        /// Source for the apply command path; it returns the view model, or null when none is
        /// given.
        /// </summary>
        private static object ApplyFilterCommandSource(Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.BrowseFiltersPageViewModel viewModel)
        {
            return viewModel;
        }
    }
}
