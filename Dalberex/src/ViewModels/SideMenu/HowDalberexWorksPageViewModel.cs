/*
 * Turns the user's role and a lookup of role-specific guide data into a topic list, keeps one
 * topic selected, and resolves a playable URL for the selected topic's video. InitializeAsync
 * loads the role from settings and the guide data from lookups. Reactive pipelines built in the
 * constructor then recompute Topics, mark the selected topic, hide the video and fetch a stream
 * URL whenever those properties change. The three commands only write SelectedTopic or
 * IsVideoShown, so every other effect flows through those pipelines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.HowDalberexWorks;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using YoutubeExplode;

namespace Dalberex.ViewModels.SideMenu
{
    /// <summary>
    ///     На данном экране пользователь видит инструкции о том как правильно пользоваться приложением Dalberex,
    ///     в зависимости от выбраного режима пользователя (водитель/пассажир)
    /// </summary>
    public sealed class HowDalberexWorksPageViewModel : ReactivePageViewModel
    {
        [Reactive]
        public UserRole? UserRole { get; set; }

        [Reactive]
        public List<HowDalberexWork> HowDalberexWorks { get; set; }

        /// <summary>
        /// Output of the first pipeline in the constructor; it starts as an empty list and is never
        /// null.
        /// </summary>
        [ObservableAsProperty]
        public List<HowDalberexWorksTopic> Topics { get; }

        [Reactive]
        public HowDalberexWorksTopic? SelectedTopic { get; set; }

        /// <summary>
        /// Also acts as the trigger for resolving a video URL: VideoSource is recomputed only while
        /// this is true, so closing the video keeps the last VideoSource.
        /// </summary>
        [Reactive]
        public bool IsVideoShown { get; set; }

        [Reactive]
        public Uri? VideoSource { get; set; }

        public ReactiveCommand<HowDalberexWorksTopic, Unit> SelectTopicCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenVideoCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseVideoCommand { get; }

        private readonly IExceptionHandler _exceptionHandler;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly Common.Services.Abstractions.Interfaces.ILookups _lookups;

        public HowDalberexWorksPageViewModel(INavigationService navigationService,
                                          IExceptionHandler exceptionHandler,
                                          Core.FE.XAM.Managers.Abstractions.Interfaces.ICultureManager cultureManager,
                                          IUserSettingsManager userSettingsManager,
                                          Common.Services.Abstractions.Interfaces.ILookups lookups)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _userSettingsManager = userSettingsManager;
            _lookups = lookups;

            /* Handling Exceptions */
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            /*
           * Build list of proper HowDalberexWorksTopic on UserRole or HowDalberexWork change
           */
            this.WhenAnyValue(vm => vm.UserRole, vm => vm.HowDalberexWorks)
                .Select(changed =>
                {
                    // A missing role, missing data or an empty list yields an empty list rather
                    // than null, which the selection pipeline relies on when it reads Count.
                    if (!changed.Item1.HasValue ||
                      changed.Item2 == null ||
                      changed.Item2.Count == 0)
                    {
                        return new List<HowDalberexWorksTopic>();
                    }

                    // Maps the role enum to the string stored in the data: Driver matches Role
                    // "Renter" and CarOwner matches "CarOwner", compared ordinally, and the first
                    // matching entry wins.
                    var userRoleTopics = changed.Item2
                        .FirstOrDefault(x => string.Equals(x.Role, changed.Item1.Value switch
                        {
                            Common.Enums.UserRole.Driver => "Renter",
                            Common.Enums.UserRole.CarOwner => "CarOwner",
                            _ => null
                        },
                                                            StringComparison.Ordinal))
                              ?.Topics;
                    if (userRoleTopics == null || userRoleTopics.Count == 0)
                    {
                        return new List<HowDalberexWorksTopic>();
                    }

                    return userRoleTopics;
                }).ToPropertyEx(this, vm => vm.Topics, new List<HowDalberexWorksTopic>())
                .DisposeWith(Disposal);

            /*
             * Made selected topic marked as IsSelected = true for all topics in collection and vice versa
             * If there is no selected topic, select first one from collection.
             */
            this.WhenAnyValue(vm => vm.Topics, vm => vm.SelectedTopic)
                .Subscribe(changed =>
                {
                    // Before data arrives Topics is empty, so there is nothing to select.
                    if (changed.Item1.Count == 0)
                    {
                        return;
                    }

                    if (changed.Item2 == null)
                    {
                        // Defaults to the first topic; this assignment re-fires the subscription
                        // with a non-null topic, which then sets the flags, and the next pipeline
                        // hides the video.
                        SelectedTopic = changed.Item1.First();
                        return;
                    }

                    foreach (var topic in Topics)
                    {
                        // A topic counts as selected if it is the same object or has the same
                        // Title, so a rebuilt list still matches the old selection by title; every
                        // other topic is cleared.
                        topic.IsSelected = topic == changed.Item2 ||
                                           string.Equals(topic.Title, changed.Item2.Title, StringComparison.Ordinal);
                    }
                })
                .DisposeWith(Disposal);

            /*
             * Close youtube video on topic changed
             */
            this.WhenAnyValue(vm => vm.SelectedTopic)
                .Subscribe(_ => IsVideoShown = false)
                .DisposeWith(Disposal);

            /*
             * Make proper link for youtube video in different case
             */
            this.WhenAnyValue(vm => vm.IsVideoShown,
                              vm => vm.SelectedTopic.VideoLink)
                .Where(changed => changed.Item1)
                .SelectMany(async changed =>
                 {
                   // Any failure while querying YouTube falls back to the raw link, and a blank
                   // link gives a null VideoSource.
                   try
                   {
                     if (string.IsNullOrWhiteSpace(changed.Item2))
                     {
                       return null;
                     }

                     var youtubeClient = new YoutubeClient();
                     var streamManifest = await youtubeClient.Videos.Streams.GetManifestAsync(changed.Item2);

                     // Muxed streams carry audio and video together; when there are none, the link
                     // itself is used.
                     var muxedStreamInfos = streamManifest.GetMuxedStreams().ToArray();
                     if (muxedStreamInfos.Length == 0)
                     {
                       return new Uri(changed.Item2);
                     }

                     // Picks the stream with the largest pixel area: given 640x360 (230400) and
                     // 1280x720 (921600), the 1280x720 URL is used, and on a tie the first listed
                     // stream wins.
                     var maxArea = muxedStreamInfos.Max(muxedStream => muxedStream.VideoResolution.Area);
                     return new Uri(muxedStreamInfos.First(muxedStream => muxedStream.VideoResolution.Area == maxArea).Url);
                   }
                   catch (Exception)
                   {
                     // If the raw link is not an absolute URI, this constructor throws as well,
                     // and the exception leaves the selector for the Catch operator below.
                     return new Uri(changed.Item2);
                   }
                 })
                .Catch(Core.FE.XAM.Utilities.ReactiveHelpers.ExceptionNullHandler<Uri>(exceptionHandler.Handle, null))
                .Subscribe(videoSource => VideoSource = videoSource)
                .DisposeWith(Disposal);

            SelectTopicCommand = Core.FE.XAM.Utilities.ReactiveHelpers.CreateCommandFromTask<HowDalberexWorksTopic>(ExecuteSelectTopic, NoCommandsIsExecuting, Exceptions);
            OpenVideoCommand = Core.FE.XAM.Utilities.ReactiveHelpers.CreateCommandFromTask(async () => { await ExecuteSwitchVideoState(true); }, NoCommandsIsExecuting, Exceptions);
            CloseVideoCommand = Core.FE.XAM.Utilities.ReactiveHelpers.CreateCommandFromTask(async () => { await ExecuteSwitchVideoState(false); }, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(
              OpenVideoCommand.IsExecuting,
              CloseVideoCommand.IsExecuting,
              SelectTopicCommand.IsExecuting);
        }

        private Task ExecuteSwitchVideoState(bool openVideo)
        {
            IsVideoShown = openVideo;
            return Task.CompletedTask;
        }

        private Task ExecuteSelectTopic(HowDalberexWorksTopic topic)
        {
            SelectedTopic = topic;
            return Task.CompletedTask;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
          await base.InitializeAsync(parameters);
          
          // The role is set before the lookup is read, so Topics is recomputed as each value
          // arrives; if the read throws, the error is handled and Topics stays empty on first
          // load.
          var settings = await _userSettingsManager.GetSettings();
          UserRole = settings.UserRole;
          try
          {
            var howDalberexWorkTopics = await _lookups.ReadHowDalberexWorkTopics();
            HowDalberexWorks = howDalberexWorkTopics;
          }
          catch (Exception e)
          {
            _exceptionHandler.Handle(e);
          }
        }
    }
}
