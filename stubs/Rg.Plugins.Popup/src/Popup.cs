// Stand-in for Rg.Plugins.Popup 2.x: popup pages, their animations and the popup stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Enums")]

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public virtual void Preparing(View content, PopupPage page)
        {
        }

        public virtual void Disposing(View content, PopupPage page)
        {
        }

        /// <summary>
        /// These return completed tasks at once, so no animation runs in this stub, unlike the
        /// library, whose Fade, Move and Scale animations play visible transitions over the set
        /// durations.
        /// </summary>
        public virtual Task Appearing(View content, PopupPage page) => Task.CompletedTask;

        public virtual Task Disappearing(View content, PopupPage page) => Task.CompletedTask;
    }

    public class FadeAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; } = true;

        public override void Preparing(View content, PopupPage page)
        {
            if (HasBackgroundAnimation)
            {
                page.Opacity = 1;
            }
        }
    }

    public class MoveAnimation : FadeAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            if (content != null)
            {
                content.TranslationX = 0;
                content.TranslationY = 0;
            }
        }
    }

    public class ScaleAnimation : MoveAnimation
    {
        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            if (content != null)
            {
                content.Scale = 1;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), new Animations.ScaleAnimation());
        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        protected override bool OnBackButtonPressed() => false;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        internal async Task AppearingAnimation()
        {
            if (IsAnimationEnabled && Animation != null)
            {
                Animation.Preparing(Content, this);
                await Animation.Appearing(Content, this);
            }
        }

        internal async Task DisappearingAnimation()
        {
            if (IsAnimationEnabled && Animation != null)
            {
                await Animation.Disappearing(Content, this);
                Animation.Disposing(Content, this);
            }
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly Lazy<IPopupNavigation> _instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => _instance.Value;

        private sealed class PopupNavigationImpl : IPopupNavigation
        {
            private readonly List<PopupPage> _popupStack = new List<PopupPage>();

            public event EventHandler<PopupNavigationEventArgs> Pushed;

            public event EventHandler<PopupNavigationEventArgs> Popped;

            public IReadOnlyList<PopupPage> PopupStack => _popupStack.ToList();

            /// <summary>
            /// Pushing here only records the page, parents it and raises its events; nothing is
            /// shown on screen, unlike the library, which displays the popup over the app.
            /// </summary>
            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                }

                _popupStack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
                if (animate)
                {
                    await page.AppearingAnimation();
                }

                Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page = _popupStack.LastOrDefault() ?? throw new IndexOutOfRangeException("No Page in PopupStack");
                return RemovePageAsync(page, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                if (_popupStack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                }

                foreach (PopupPage page in _popupStack.AsEnumerable().Reverse().ToList())
                {
                    await RemovePageAsync(page, animate);
                }
            }

            public async Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                }

                if (animate)
                {
                    await page.DisappearingAnimation();
                }

                _popupStack.Remove(page);
                page.SendDisappearing();
                page.Parent = null;
                Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }

            if (!popup.SendBackButtonPressed())
            {
                PopupNavigation.Instance.RemovePageAsync(popup);
            }

            return true;
        }
    }
}
