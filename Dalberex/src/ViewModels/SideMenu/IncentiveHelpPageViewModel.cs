/*
 * Drives an incentive help page where the user browses owner tiers and compares them with their
 * own. InitializeAsync loads the tier list from the shared state store and the user's settings,
 * then sets CurrentTier, AllTiers and SelectedTier. The reactive pipelines built in the
 * constructor recompute the flag and three display strings whenever CurrentTier or SelectedTier
 * changes. The pipelines must exist before those properties are set, so the constructor has to run
 * first, which it always does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Prism.Navigation;
using Dalberex.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.ViewModels.SideMenu
{
    public sealed class IncentiveHelpPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Supplies the user's settings, from which InitializeAsync reads the user's tier category.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;

        /// <summary>
        /// Starts as an empty list, then holds the loaded tiers with OwnerTier.Empty prepended at
        /// index 0.
        /// </summary>
        [Reactive] public List<OwnerTier> AllTiers { get; set; }

        [Reactive] public OwnerTier CurrentTier { get; set; }

        [Reactive] public OwnerTier SelectedTier { get; set; }

        /// <summary>
        /// True when CurrentTier == SelectedTier. Both are null until InitializeAsync sets them, so
        /// the flag reads true at first.
        /// </summary>
        [ObservableAsProperty] public bool IsCurrentTierSelected { get; }

        [ObservableAsProperty] public string IntroductoryTitle { get; }

        [ObservableAsProperty] public string TierTitle { get; }

        /// <summary>
        /// Empty string while SelectedTier is null, because of the null arm in pipeline 4.
        /// </summary>
        [ObservableAsProperty] public string ExpectedRewardTimeline { get; }

        public IncentiveHelpPageViewModel([NotNull] INavigationService navigationService, ICultureManager cultureManager, IUserSettingsManager userSettingsManager) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;

            AllTiers = new List<OwnerTier>();

            IObservable<OwnerTier> currentTier = this.WhenAnyValue(vm => vm.CurrentTier);

            IObservable<OwnerTier> selectedTier = this.WhenAnyValue(vm => vm.SelectedTier);

            // Watches the derived flag itself, so titles 2 and 3 update after step 1 recomputes
            // it.
            IObservable<bool> isCurrentTierSelected = this.WhenAnyValue(vm => vm.IsCurrentTierSelected);

            //  <1> Calculate if current selected tier is the actual tier of the user
            currentTier.CombineLatest(selectedTier, (currentTier, selectedTier) => currentTier == selectedTier).ToPropertyEx(this, vm => vm.IsCurrentTierSelected).DisposeWith(Disposal);

            //  <2> Calculate IntroductoryTitle
            isCurrentTierSelected.Select(isCurrentTierSelected => isCurrentTierSelected ? AppResource.youreA : AppResource.moreAbout)
                .ToPropertyEx(this, vm => vm.IntroductoryTitle, string.Empty).DisposeWith(Disposal);

            //  <3> Calculate TierTitle
            isCurrentTierSelected.CombineLatest(currentTier, selectedTier,
                    (isCurrentTierSelected, currentTier, selectedTier) => isCurrentTierSelected ? currentTier?.TierCategory switch
                    {
                        TierCategory.None => AppResource.notCarOwner,
                        TierCategory.Bronze => AppResource.bronzeCarOwner,
                        TierCategory.Silver => AppResource.silverCarOwner,
                        TierCategory.Gold => AppResource.goldCarOwner,
                        TierCategory.Platinum => AppResource.platinumCarOwner,
                        _ => AppResource.notCarOwner
                    } : selectedTier?.TierCategory switch
                    {
                        TierCategory.None => AppResource.noMembership,
                        TierCategory.Bronze => AppResource.bronzeMembership,
                        TierCategory.Silver => AppResource.silverMembership,
                        TierCategory.Gold => AppResource.goldMembership,
                        TierCategory.Platinum => AppResource.platinumMembership,
                        _ => AppResource.noMembership
                    })
                .ToPropertyEx(this, vm => vm.TierTitle, string.Empty).DisposeWith(Disposal);

            //  <4> Calculate ExpectedRewardTimeline
            selectedTier.Select(selectedTier => selectedTier?.TierCategory switch
                {
                    TierCategory.None => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.noMembershipInclude)),
                    TierCategory.Bronze => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.bronzeMembershipsInclude, selectedTier.Award)),
                    TierCategory.Silver => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.silverMembershipsInclude, selectedTier.Award)),
                    TierCategory.Gold => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.goldMembershipsInclude, selectedTier.Award)),
                    TierCategory.Platinum => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.platinumMembershipsInclude, selectedTier.Award)),
                    null => string.Empty,
                    _ => NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.noMembershipInclude))
                }).ToPropertyEx(this, vm => vm.ExpectedRewardTimeline)
                .DisposeWith(Disposal);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        /// <summary>
        /// Exits early on a missing or empty stored list, leaving AllTiers empty and both tiers
        /// null. The cast throws if the stored item is some other type.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            List<OwnerTier> tiersList = (List<OwnerTier>)Singleton<StateManager>.Instance.GetItem("OwnerTier");

            if (tiersList is null || tiersList.Count <= 0)
            {
                return;
            }

            // Settings are read only after the list check, so an empty list skips this call
            // entirely.
            UserSettings userSettings = await _userSettingsManager.GetSettings();

            // Finds the stored tier whose category matches the user's setting. If none matches, it
            // falls back to OwnerTier.Empty, which keeps CurrentTier non-null for the switches.
            CurrentTier = tiersList.FirstOrDefault(tier => tier.TierCategory == userSettings.CurrentTier) ?? OwnerTier.Empty;

            // Copies the stored list so that the prepended entry never shows up in the item kept
            // by the state manager.
            List<OwnerTier> newTiersList = tiersList.ToList();

            newTiersList = newTiersList.Prepend(OwnerTier.Empty).ToList();

            AllTiers = newTiersList;

            // Set last, after CurrentTier, so the page opens on the user's own tier, with
            // IsCurrentTierSelected true and the car-owner title shown.
            SelectedTier = CurrentTier;
        }
    }
}
