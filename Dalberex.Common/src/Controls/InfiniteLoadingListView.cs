/*
 * A list view that runs a bound command whenever the last item of an indexable items source
 * appears, so more items can be loaded.
 */
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed class InfiniteLoadingListView : ListView
{
    #region Properties

    public static readonly BindableProperty LoadMoreCommandProperty =
        BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteLoadingListView));

    public ICommand LoadMoreCommand
    {
        get => (ICommand) GetValue(LoadMoreCommandProperty);
        set => SetValue(LoadMoreCommandProperty, value);
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Row views are kept per item rather than recycled.
    /// </summary>
    public InfiniteLoadingListView() : base(ListViewCachingStrategy.RetainElement)
    {
        ItemAppearing += InfiniteLoadingListView_ItemAppearing;
    }

    #endregion

    #region Event handlers

    private void InfiniteLoadingListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
    {
        if (sender is not InfiniteLoadingListView view) return;

        // Sources that are not an IList never trigger loading, because the last item cannot be
        // indexed.
        if (view.ItemsSource is not System.Collections.IList items)
        {
            return;
        }

        // A one-item list has the same first and last item, so it never triggers loading.
        if (items.Count > 0 && e.Item == items[^1] && e.Item != items[0])
        {
            LoadMoreCommand.TryExecuteCommand();
        }
    }

    #endregion
}
