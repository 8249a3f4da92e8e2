/*
 * Covers identity rules: bearer token claims fill the token data, role strings map to UserRole
 * values, and login requests serialize with OAuth field names. It also checks that the translate
 * extension falls back to its key, that missing documents are worked out from user settings, and
 * that own reviews page through a scripted service. Tokens are built by hand as unsigned JWTs so
 * any claim value can be set.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Helpers.Jwt;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.Utilities;
using Dalberex.Modules.Identity.ViewModels.Profile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalberex.Tests.Identity
{
    public sealed class IdentityRulesTests
    {
        private static string Token(object claims)
        {
            // Base64url encoding: the padding is removed, and + and / become - and _; the token is
            // header.payload followed by an empty signature after the last dot.
            static string Encode(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

            return $"{Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}")}.{Encode(JsonConvert.SerializeObject(claims))}.";
        }

        [Fact]
        public void Bearer_token_claims_fill_the_token_data()
        {
            // The role claim is a JSON array held in a string; UberDriver maps to UserRole.Driver
            // and the order of roles is kept.
            var token = Token(new System.Collections.Generic.Dictionary<string, object>
            {
                ["sub"] = "u-1001",
                ["name"] = "Sam",
                ["phone_number"] = "+201000000001",
                ["country_code"] = "EG",
                ["terms_acceptance_date"] = "1/15/2026 10:00:00 AM",
                ["role"] = "[\"UberDriver\", \"CarOwner\"]",
                ["exp"] = 4102444800
            });

            var decoded = JWT.DecodeBearerToken(token);
            var data = new TokenDataExtractor(decoded.Payload).GetTokenData();

            Assert.Equal("u-1001", data.UserId);
            Assert.Equal("Sam", data.FirstName);
            Assert.Equal("EG", data.CountryCode);
            Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), data.TermsAndConditionsAcceptanceDate);
            Assert.Equal(new[] { UserRole.Driver, UserRole.CarOwner }, data.UserRoles);
            Assert.True(decoded.Payload.ValidTo > DateTime.UtcNow);
        }

        [Fact]
        public void Roles_are_read_by_name_or_description_and_unknown_ones_dropped()
        {
            // Names are comma-separated: UberDriver maps to Driver, the unknown Astronaut is
            // dropped, order follows the input, and null gives an empty sequence.
            var roles = JwtHelpers.GetUserRolesFromTokenValue("CarOwner,UberDriver,Astronaut").ToArray();

            Assert.Equal(new[] { UserRole.CarOwner, UserRole.Driver }, roles);
            Assert.Empty(JwtHelpers.GetUserRolesFromTokenValue(null));
        }

        [Fact]
        public void Login_request_is_posted_with_the_oauth_field_names()
        {
            // OAuth fields serialize in snake case, while UserCountry keeps its own name.
            var form = JObject.FromObject(new LoginRequest
            {
                ClientId = "xamarin",
                GrantType = "password",
                Username = "+201000000001",
                Password = "secret",
                UserCountry = "EG"
            });

            Assert.Equal("xamarin", (string)form["client_id"]);
            Assert.Equal("password", (string)form["grant_type"]);
            Assert.Equal("+201000000001", (string)form["username"]);
            Assert.Equal("secret", (string)form["password"]);
            Assert.Equal("EG", (string)form["UserCountry"]);
        }

        [Fact]
        public void Translate_returns_the_resource_text_or_the_key()
        {
            // ProvideValue needs no service provider here; a missing key returns the key itself,
            // and a null Text gives an empty string.
            Assert.Equal(AppResource.submit, new TranslateExtension { Text = "submit" }.ProvideValue(null));
            Assert.Equal("noSuchKey", new TranslateExtension { Text = "noSuchKey" }.ProvideValue(null));
            Assert.Equal(string.Empty, new TranslateExtension().ProvideValue(null));
        }

        [Fact]
        public async Task Missing_documents_are_reported_for_a_driver_without_picture_or_id()
        {
            var settings = new UserSettings
            {
                UserRole = UserRole.Driver,
                ImageUrl = string.Empty,
                IsIdentificationSubmitted = false,
                IsDriverLicenseSubmitted = true,
                DrivingLicenseStatus = VerificationStatus.Verified
            };

            // Trace: the empty ImageUrl needs a picture and the unsubmitted identification needs
            // identity; the submitted and verified license needs nothing, and the card is not
            // required.
            var (picture, identity, license, card) = await UserDocumentStatusCalculator.GetRequiredActionsStatusesAsync(settings, null);

            Assert.True(picture);
            Assert.True(identity);
            Assert.False(license);
            Assert.False(card);
        }

        [Fact]
        public async Task Own_reviews_load_the_next_page_and_a_full_refresh_offers_more_again()
        {
            var data = new ScriptedDataService();
            var count = 4;
            // Each answer builds count reviews whose codes start at four times the number of calls
            // so far, so pages do not repeat codes; count is read when the request is answered.
            data.Answers["identity/reviewee_ratings_and_reviews"] = () => new { SuccessCode = 0, Data = new { RatingsAndReviews = Enumerable.Range(data.Calls.Count * 4, count).Select(i => new { Code = "R" + i }) } };
            var viewModel = new DriverViewSelfPageViewModel(new IdentityService(data, null, null), new ExceptionHandler(), null, null, null, null);

            await viewModel.RefreshReviewsCommand.Execute();
            count = 2;
            // The first refresh got four reviews; load-more now gets only two and asks for page
            // index 1, which ends further paging.
            await viewModel.LoadMoreReviewsCommand.Execute();
            Assert.Equal(1, ((RatingCriteria)data.Bodies.Last()).PageIndex);
            Assert.False(viewModel.IsThereMoreRatings);

            count = 4;
            // A refresh that returns a full page of four turns IsThereMoreRatings back on.
            await viewModel.RefreshReviewsCommand.Execute();
            Assert.True(viewModel.IsThereMoreRatings);
        }
    }
}
