/*
 * Builds this view's content in code as two highlighted stacks, one for pick-up and one for
 * drop-off, and sets a root stack holding them as Content. Every visible string comes from a
 * translation key through Translate. Most rows pair a leading icon or bullet with a label through
 * CreateRow.
 */
using System;
using Dalberex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    public partial class CarOwnerInstructionsOfUseContentView : ContentView
    {
        private void InitializeComponent()
        {
            var pickUpSection = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["HighLightNotes"],
                Padding = new Thickness(20),
                Spacing = 10,
                Margin = new Thickness(0, 0, 0, 20)
            };

            pickUpSection.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = Color.Black,
                Text = Translate("pickUp")
            });

            pickUpSection.Children.Add(new Label
            {
                Style = (Style)Application.Current.Resources["DarkGrayLabel"],
                FontSize = 12,
                Text = Translate("beforeEachTrip"),
                Margin = new Thickness(0, 0, 0, 10)
            });

            pickUpSection.Children.Add(CreateRow(
                CreateIcon("verify", 18, false),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = Color.Black,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = Translate("oneCopyOfThe") },
                            new Span { Text = Translate("depositOfTrust"), TextColor = Color.Red }
                        }
                    }
                }));

            pickUpSection.Children.Add(CreateRow(
                CreateIcon("verify", 18, false),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = Color.Black,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = Translate("twoCopyOfThe") },
                            new Span { Text = Translate("rentalAgreement"), TextColor = Color.Red }
                        }
                    }
                },
                new Thickness(0, 0, 0, 15)));

            pickUpSection.Children.Add(new Label
            {
                TextColor = Color.Black,
                FontSize = 12,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("fillOutRequired") },
                        CreateBoldSpan("rentalAgreement"),
                        new Span { Text = Translate("andOnThe") },
                        CreateBoldSpan("depositOfTrust"),
                        new Span { Text = Translate("beforeRequesting") }
                    }
                }
            });

            pickUpSection.Children.Add(CreateRow(
                CreateIcon("wrong_icon", 20, true),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 10,
                    LineHeight = 1.2,
                    TextColor = Color.Black,
                    Text = Translate("dontFillOutDropOff")
                }));

            pickUpSection.Children.Add(CreateRow(
                CreateIcon("wrong_icon", 20, true),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 10,
                    LineHeight = 1.2,
                    TextColor = Color.Black,
                    Text = Translate("dontFillOutRelease")
                }));

            pickUpSection.Children.Add(new Label
            {
                Margin = new Thickness(20, 0, 0, 10),
                FontSize = 10,
                TextColor = Color.Gray,
                Text = Translate("thisWillBe")
            });

            pickUpSection.Children.Add(CreateRow(
                CreateBullet(),
                new Label
                {
                    FontSize = 11,
                    LineHeight = 1.2,
                    TextColor = Color.Black,
                    Text = Translate("onceTheRenter")
                }));

            pickUpSection.Children.Add(CreateRow(
                CreateBullet(),
                new Label
                {
                    TextColor = Color.Black,
                    FontSize = 11,
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = Translate("keepBoth") },
                            CreateBoldSpan("rentalAgreement"),
                            new Span { Text = Translate("andThe") },
                            CreateBoldSpan("depositOfTrust"),
                            new Span { Text = Translate("untilDropOff") }
                        }
                    }
                }));

            var renterNote = CreateRow(
                CreateIcon("alert", 20, true),
                new Label
                {
                    FontSize = 11,
                    LineHeight = 1.2,
                    TextColor = Color.Black,
                    Text = Translate("noteRentrer")
                },
                new Thickness(10));
            renterNote.BackgroundColor = Color.FromHex("#EFEFEF");
            renterNote.Padding = new Thickness(5);
            pickUpSection.Children.Add(renterNote);

            var dropOffSection = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["HighLightNotes"],
                Padding = new Thickness(20),
                Spacing = 10,
                Margin = new Thickness(0, 0, 0, 10)
            };

            dropOffSection.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Text = Translate("dropOff")
            });

            dropOffSection.Children.Add(new Label
            {
                TextColor = Color.Black,
                FontSize = 12,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Translate("onceYouSubmitted") },
                        CreateBoldSpan("theReleaseForm"),
                        new Span { Text = Translate("onBothCopies") },
                        CreateBoldSpan("rentalAgreement")
                    }
                }
            });

            dropOffSection.Children.Add(new Label
            {
                Style = (Style)Application.Current.Resources["DarkGrayLabel"],
                FontSize = 9,
                Text = Translate("intOrderToReceiveMust"),
                Margin = new Thickness(0, 0, 0, 5)
            });

            dropOffSection.Children.Add(CreateRow(
                CreateIcon("verify", 18, true),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    LineHeight = 1.2,
                    TextColor = Color.Black,
                    Text = Translate("theDepositSigned")
                }));

            dropOffSection.Children.Add(CreateRow(
                CreateIcon("verify", 18, false),
                new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = Color.Black,
                    Text = Translate("oneCopySigned")
                },
                new Thickness(0, 0, 0, 20)));

            var sections = new StackLayout();
            sections.Children.Add(pickUpSection);
            sections.Children.Add(dropOffSection);

            var root = new StackLayout();
            root.Children.Add(sections);

            Content = root;
        }

        private static string Translate(string key)
        {
            // The extension is called directly with a null service provider, and its result is
            // cast to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Span CreateBoldSpan(string key)
        {
            return new Span
            {
                Text = Translate(key),
                FontAttributes = FontAttributes.Bold,
                FontSize = 11
            };
        }

        private static Image CreateIcon(string source, double size, bool alignTop)
        {
            var icon = new Image
            {
                Source = source,
                WidthRequest = size,
                HeightRequest = size
            };
            // When set, this keeps the icon at the top of its row instead of the default vertical
            // placement.
            if (alignTop)
                icon.VerticalOptions = LayoutOptions.Start;
            return icon;
        }

        private static Label CreateBullet()
        {
            return new Label
            {
                Text = "•",
                TextColor = Color.Black,
                FontSize = 14
            };
        }

        /// <summary>
        /// When no margin is passed, the row gets a zero Thickness.
        /// </summary>
        private static StackLayout CreateRow(View leading, View content, Thickness margin = default(Thickness))
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = margin
            };
            row.Children.Add(leading);
            row.Children.Add(content);
            return row;
        }
    }
}
