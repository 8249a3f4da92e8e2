/*
 * Builds the visual tree for one tier card: a rounded, fixed-size card that stacks a badge image
 * above a question-mark icon. Every difference between tiers comes from DataTriggers made by
 * CreateTierTrigger. Each trigger watches the TierCategory value of the card's binding context and
 * applies one setter while that value equals a given enum member. This switches the card
 * background, the badge's SVG source, and whether the badge or the icon is shown. Each call to
 * LoadDataTemplate returns a new, separate tree.
 */
#pragma warning disable 1591

namespace Dalberex.Views.SideMenu {
	
	public sealed partial class IncentiveHelpPage : global::Core.FE.XAM.Pages.Reactive.ReactiveContentPage<global::Dalberex.ViewModels.SideMenu.IncentiveHelpPageViewModel> {
		
		private sealed partial class an {
			internal object LoadDataTemplate() {
				global::Xamarin.Forms.PancakeView.PancakeView tierCard = new global::Xamarin.Forms.PancakeView.PancakeView();
				global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
				// Gives every card instance its own name scope, so names resolved inside one card
				// stay apart from the other cards made by this template.
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(tierCard, nameScope);
				tierCard.SetValue(global::Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, new global::Xamarin.Forms.CornerRadius(15));
				tierCard.WidthRequest = 115.0;
				tierCard.HeightRequest = 115.0;
				tierCard.Margin = new global::Xamarin.Forms.Thickness(0.0);
				tierCard.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				tierCard.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				// On a 115-unit card, 33 units of padding on each side leaves 115 − 66 = 49 units
				// for the content.
				tierCard.Padding = new global::Xamarin.Forms.Thickness(33.0);

				// There is one background trigger per tier. If TierCategory matches none of these
				// values, no setter applies and the card keeps its default background.
				tierCard.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.VisualElement), global::Dalberex.Common.Enums.TierCategory.Bronze,
					global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromHex("#F1CAA3")));
				tierCard.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.VisualElement), global::Dalberex.Common.Enums.TierCategory.Silver,
					global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromHex("#F7F8FF")));
				tierCard.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.VisualElement), global::Dalberex.Common.Enums.TierCategory.Gold,
					global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromHex("#FCEFD2")));
				tierCard.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.VisualElement), global::Dalberex.Common.Enums.TierCategory.Platinum,
					global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.FromHex("#F7F8FF")));
				// None gets a color of its own, so a card without a tier is still drawn filled.
				tierCard.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.VisualElement), global::Dalberex.Common.Enums.TierCategory.None,
					global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.WhiteSmoke));

				global::Xamarin.Forms.StackLayout content = new global::Xamarin.Forms.StackLayout {
					Margin = new global::Xamarin.Forms.Thickness(0.0),
					HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					Padding = new global::Xamarin.Forms.Thickness(0.0),
					Spacing = 0.0,
				};

				global::FFImageLoading.Svg.Forms.SvgCachedImage badge = new global::FFImageLoading.Svg.Forms.SvgCachedImage {
					WidthRequest = 60.0,
					HeightRequest = 60.0,
					Margin = new global::Xamarin.Forms.Thickness(0.0),
					HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					Aspect = global::Xamarin.Forms.Aspect.AspectFit,
				};
				// The file-name string is turned into an image source once, when the tree is
				// built. Each tier from Bronze to Platinum swaps in its own badge file.
				badge.Triggers.Add(CreateTierTrigger(typeof(global::FFImageLoading.Svg.Forms.SvgCachedImage), global::Dalberex.Common.Enums.TierCategory.Bronze,
					global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("bronze_badge.svg")));
				badge.Triggers.Add(CreateTierTrigger(typeof(global::FFImageLoading.Svg.Forms.SvgCachedImage), global::Dalberex.Common.Enums.TierCategory.Silver,
					global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("silver_badge.svg")));
				badge.Triggers.Add(CreateTierTrigger(typeof(global::FFImageLoading.Svg.Forms.SvgCachedImage), global::Dalberex.Common.Enums.TierCategory.Gold,
					global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("gold_badge.svg")));
				badge.Triggers.Add(CreateTierTrigger(typeof(global::FFImageLoading.Svg.Forms.SvgCachedImage), global::Dalberex.Common.Enums.TierCategory.Platinum,
					global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("platinum_badge.svg")));
				// For None the badge gets no source and is hidden instead, and the question-mark
				// icon below takes its place.
				badge.Triggers.Add(CreateTierTrigger(typeof(global::FFImageLoading.Svg.Forms.SvgCachedImage), global::Dalberex.Common.Enums.TierCategory.None,
					global::Xamarin.Forms.VisualElement.IsVisibleProperty, false));
				content.Children.Add(badge);

				// The icon starts hidden, and only the None trigger makes it visible. When
				// TierCategory changes away from None, the trigger reverts IsVisible to false, so
				// exactly one of badge and icon shows.
				global::Xamarin.Forms.Image unknownTierIcon = new global::Xamarin.Forms.Image {
					IsVisible = false,
					WidthRequest = 30.0,
					HeightRequest = 30.0,
					Margin = new global::Xamarin.Forms.Thickness(0.0),
					HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
					Aspect = global::Xamarin.Forms.Aspect.AspectFit,
					Source = new global::Xamarin.Forms.FontImageSource {
						FontFamily = "FA-S",
						Color = global::Xamarin.Forms.Color.Black,
						Size = 30.0,
						Glyph = "?",
					},
				};
				unknownTierIcon.Triggers.Add(CreateTierTrigger(typeof(global::Xamarin.Forms.Image), global::Dalberex.Common.Enums.TierCategory.None,
					global::Xamarin.Forms.VisualElement.IsVisibleProperty, true));
				content.Children.Add(unknownTierIcon);

				tierCard.Content = content;
				return tierCard;
			}

			/// <summary>
			/// Returns a DataTrigger for targetType that binds to the TierCategory path on the
			/// element's binding context. While the bound value equals tier, the trigger sets
			/// property to value, and it reverts the property when the match ends. The value must
			/// suit the property's type, such as an image source for SourceProperty or a bool for
			/// IsVisibleProperty.
			/// </summary>
			private static global::Xamarin.Forms.DataTrigger CreateTierTrigger(global::System.Type targetType, global::Dalberex.Common.Enums.TierCategory tier, global::Xamarin.Forms.BindableProperty property, object value) {
				global::Xamarin.Forms.DataTrigger trigger = new global::Xamarin.Forms.DataTrigger(targetType) {
					// The path is a plain string, so renaming the view-model property makes every
					// trigger stop matching, with no error raised.
					Binding = new global::Xamarin.Forms.Binding("TierCategory"),
					Value = tier,
				};
				trigger.Setters.Add(new global::Xamarin.Forms.Setter {
					Property = property,
					Value = value,
				});
				return trigger;
			}
		}
	}
}

#pragma warning restore 1591
