/*
 * Checks that a ReactiveContentPage exposes its BindingContext as ViewModel and ties ReactiveUI
 * activation to the page appearing. SendAppearing runs the WhenActivated block once, and
 * SendDisappearing disposes what that block registered, which sets Deactivated.
 */
using System.Reactive.Disposables;
using Core.FE.XAM.Pages.Reactive;
using ReactiveUI;
using Xunit;

namespace Dalberex.Tests.CoreFeXam
{
    public sealed class PageTests
    {
        [Fact]
        public void View_model_follows_binding_context_and_activation_follows_appearing()
        {
            var page = new SamplePage();
            var viewModel = new SampleModel();
            page.BindingContext = viewModel;
            Assert.Same(viewModel, page.ViewModel);

            page.SendAppearing();
            Assert.Equal(1, page.Activations);
            page.SendDisappearing();
            Assert.True(page.Deactivated);
        }

        private sealed class SampleModel : ReactiveObject
        {
        }

        private sealed class SamplePage : ReactiveContentPage<SampleModel>
        {
            public SamplePage()
            {
                this.WhenActivated(disposables =>
                {
                    Activations++;
                    // Adding this to disposables makes the callback run on deactivation.
                    Disposable.Create(() => Deactivated = true).DisposeWith(disposables);
                });
            }

            public int Activations { get; private set; }

            public bool Deactivated { get; private set; }
        }
    }
}
