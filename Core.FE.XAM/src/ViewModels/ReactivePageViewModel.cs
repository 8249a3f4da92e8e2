/*
 * A base view model for Prism pages built on ReactiveUI, plus a small base for region view models.
 * The executing observables passed to RegisterNonParallelCommands feed one shared stream,
 * NoCommandsIsExecuting, which is true only while none of them reports true. A derived class can
 * route that stream into IsBusy through SetIsBusyFromIsNoCommandsExecutingObservable. ShowLoading
 * and HideLoading also drive IsBusy, using their own counter. Destroy disposes every subscription
 * kept in Disposal and completes Exceptions, so it belongs at the end of the page's life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Prism.Navigation;
using INavigationContext = Prism.Regions.Navigation.INavigationContext;
using IRegionNavigationAware = Prism.Regions.Navigation.INavigationAware;
using ReactiveUI;

namespace Core.FE.XAM.ViewModels.Reactive
{
    public abstract class ReactivePageViewModel : ReactiveObject, IInitialize, IInitializeAsync, INavigationAware, IDestructible,
        INavigationServiceHolder, ILoadingIndicatorHolder
    {
        /// <summary>
        /// Holds every registered executing observable. It starts with an empty array so that
        /// NoCommandsIsExecuting emits true before anything is registered.
        /// </summary>
        private readonly BehaviorSubject<IObservable<bool>[]> _nonParallelCommands = new BehaviorSubject<IObservable<bool>[]>(Array.Empty<IObservable<bool>>());
        private bool _isBusy;
        private string _title;
        private int _loadingCount;

        protected ReactivePageViewModel()
        {
            // Switch drops the previous combination whenever a new list arrives. An empty list
            // gives true; otherwise CombineLatest gives true only when each observable's latest
            // value is false. Replay(1).RefCount() shares one subscription and hands late
            // subscribers the last value.
            NoCommandsIsExecuting = _nonParallelCommands
                .Select(executing => executing.Length == 0
                    ? System.Reactive.Linq.Observable.Return(true)
                    : executing.CombineLatest(values => values.All(value => !value)))
                .Switch()
                .DistinctUntilChanged()
                .Replay(1)
                .RefCount();
        }

        protected ReactivePageViewModel(INavigationService navigationService, ICultureManager cultureManager) : this()
        {
            NavigationService = navigationService;
            CultureManager = cultureManager;
        }

        public INavigationService NavigationService { get; }

        public ICultureManager CultureManager { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public string Title
        {
            get => _title;
            set => this.RaiseAndSetIfChanged(ref _title, value);
        }

        protected CompositeDisposable Disposal { get; } = new CompositeDisposable();

        protected Subject<Exception> Exceptions { get; } = new Subject<Exception>();

        protected IObservable<bool> NoCommandsIsExecuting { get; }

        /// <summary>
        /// Each observable gets StartWith(false) because CombineLatest emits nothing until every
        /// input has produced a value. Without it, one command that has not reported yet would
        /// stall the stream. Registrations append, so registering the same observable twice lists
        /// it twice.
        /// </summary>
        protected void RegisterNonParallelCommands(params IObservable<bool>[] isExecuting) =>
            _nonParallelCommands.OnNext(_nonParallelCommands.Value.Concat(isExecuting.Select(observable => observable.StartWith(false))).ToArray());

        /// <summary>
        /// Turns idle into busy and sets IsBusy on the main thread scheduler. The subscription goes
        /// into Disposal, so it ends at Destroy.
        /// </summary>
        protected void SetIsBusyFromIsNoCommandsExecutingObservable(IObservable<bool> noCommandsExecuting) =>
            noCommandsExecuting
                .Select(idle => !idle)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(busy => IsBusy = busy)
                .DisposeWith(Disposal);

        public virtual void Initialize(INavigationParameters parameters)
        {
        }

        public virtual Task InitializeAsync(INavigationParameters parameters) => Task.CompletedTask;

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
            // Once Disposal is disposed, anything added to it later is disposed at once.
            Disposal.Dispose();
            Exceptions.OnCompleted();
        }

        /// <summary>
        /// Calls nest: only the step from 0 to 1 sets IsBusy. Two ShowLoading calls therefore need
        /// two HideLoading calls before IsBusy turns false. The message argument is not read here.
        /// </summary>
        public void ShowLoading(string message = null)
        {
            if (Interlocked.Increment(ref _loadingCount) == 1)
            {
                IsBusy = true;
            }
        }

        public void HideLoading()
        {
            // Extra calls push the count below zero, so it is reset to 0. Example: at 0,
            // HideLoading decrements to -1 and resets to 0, and the next ShowLoading again reaches
            // 1.
            if (Interlocked.Decrement(ref _loadingCount) <= 0)
            {
                _loadingCount = 0;
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Base for region view models. IsNavigationTarget reports every navigation context as a
    /// target; override it to be selective.
    /// </summary>
    public abstract class ReactiveRegionViewModel : ReactiveObject, IRegionNavigationAware
    {
        protected CompositeDisposable Disposal { get; } = new CompositeDisposable();

        public virtual void OnNavigatedTo(INavigationContext navigationContext)
        {
        }

        public virtual bool IsNavigationTarget(INavigationContext navigationContext) => true;

        public virtual void OnNavigatedFrom(INavigationContext navigationContext)
        {
        }
    }
}
