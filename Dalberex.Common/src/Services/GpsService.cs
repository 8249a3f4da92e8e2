/*
 * Gets the device position through the Geolocator plugin and turns it into an address, either by
 * the plugin's own reverse geocoding or through PlacesService (Google), mapping each kind of
 * result into a GpsAddressResponse. Every entry point that starts from the current location first
 * calls GetCurrentLocationWithSuccessStatus and only geocodes when it reports AddressFound; other
 * statuses are passed back in an otherwise empty response. The static locator and the two time
 * limits are set once in the static constructor and shared by all calls. The last group of methods
 * builds a latitude/longitude box a given number of kilometres around a center point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Models;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models.Address;
using GoogleApi.Entities.Common.Enums;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Address = Plugin.Geolocator.Abstractions.Address;
using Prism.Ioc;
using Position = Dalberex.Common.Models.Address.Position;

namespace Dalberex.Common.Services
{
    public static class GpsService
    {
        /// <summary>
        /// Earth's radius in kilometres, so the offset helpers below take distances in km and turn
        /// them into degrees.
        /// </summary>
        private const double RadiusOfEarth = 6378d;
        /// <summary>
        /// Upper bound for a fresh fix requested through GetPositionAsync.
        /// </summary>
        private static readonly TimeSpan _locationTimeout;
        /// <summary>
        /// A last known location older than this is not reused and a fresh fix is requested
        /// instead.
        /// </summary>
        private static readonly TimeSpan _locationCacheExpiry;
        /// <summary>
        /// Shared plugin instance used both for reading positions and for reverse geocoding.
        /// </summary>
        private static readonly IGeolocator _locator;

        #region Static CTor

        static GpsService()
        {
            _locationTimeout     = TimeSpan.FromSeconds(30);
            _locationCacheExpiry = TimeSpan.FromMinutes(10);
            _locator             = CrossGeolocator.Current;
        }

        #endregion Static CTor

        #region Internal Methods

        /// <summary>
        /// Copies a plugin address into the response. The plugin gives no boundary or country
        /// codes, so those stay null. Several response fields share one source: AdminArea fills
        /// PoliticalAdministrative, CountrySubdivision and AdminArea, and SubAdminArea fills City,
        /// PoliticalAdministrative2 and SubAdminArea. MunicipalitySubdivision is built by
        /// StringUtilities.Join from SubThoroughfare and Thoroughfare with ", " as the separator.
        /// </summary>
        private static GpsAddressResponse GetAddressDetailsFromGeolocatorPluginAddress(Address address)
        {
            var gpsAddressResponse = new GpsAddressResponse
            {
                ResponseType          = ResponseType.AddressFound,
                Center                = new Position(address.Latitude, address.Longitude),
                LocationBoundary      = null,
                FeatureName           = address.FeatureName,
                Detail                = address.ToPlainAddress(),
                CountryName           = address.CountryName,
                CountryCode           = null,
                CountryCodeIso3       = null,
                PoliticalAdministrative = address.AdminArea,
                CountrySubdivision    = address.AdminArea,
                City                  = address.SubAdminArea,
                PoliticalAdministrative2 = address.SubAdminArea,
                MunicipalitySubdivision = StringUtilities.Join(", ", address.SubThoroughfare, address.Thoroughfare),
                AddressDetail         = address.ToPlainAddress(),
                AdminArea             = address.AdminArea,
                SubAdminArea          = address.SubAdminArea,
                Locality              = address.Locality,
                SubLocality           = address.SubLocality,
                Name                  = address.SubThoroughfare,
            };

            return gpsAddressResponse;
        }

        /// <summary>
        /// Fills center, viewport and formatted address from the geocoding result, then scans its
        /// address components in order. A component can carry several types and so set several
        /// fields, and a later component with the same type overwrites an earlier one. Fields with
        /// no matching component stay unset, and CountryCodeIso3 is always left null. For example,
        /// a component typed [locality, political] sets only Locality.
        /// </summary>
        private static GpsAddressResponse GetAddressDetailsFromGoogleAddress(GoogleApi.Entities.Maps.Geocoding.Common.Result address)
        {
            var addressResponse = new GpsAddressResponse
            {
                ResponseType     = ResponseType.AddressFound,
                Center           = address.Geometry.Location.ToDalberexPosition(),
                LocationBoundary = address.Geometry.ViewPort.ToDalberexLocationBoundry(),
                FeatureName      = address.FormattedAddress,
                Detail           = address.FormattedAddress
            };

            foreach (var addressComponent in address.AddressComponents)
            {
                if (addressComponent.Types.Contains(AddressComponentType.Country))
                {
                    addressResponse.CountryName     = addressComponent.LongName;
                    // ShortName is the short country code, while LongName gives the full country
                    // name.
                    addressResponse.CountryCode     = addressComponent.ShortName;
                    addressResponse.CountryCodeIso3 = null;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_1))
                {
                    addressResponse.CountrySubdivision      = addressComponent.LongName;
                    addressResponse.PoliticalAdministrative = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_2))
                {
                    addressResponse.PoliticalAdministrative2 = addressComponent.LongName;
                    addressResponse.City                     = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_3))
                {
                    addressResponse.AddressDetail = addressComponent.LongName;
                    addressResponse.AdminArea     = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_4))
                {
                    addressResponse.MunicipalitySubdivision = addressComponent.LongName;
                    addressResponse.SubAdminArea            = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Locality))
                {
                    addressResponse.Locality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality))
                {
                    addressResponse.SubLocality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Street_Number))
                {
                    addressResponse.Name = addressComponent.LongName;
                }
            }

            return addressResponse;
        }

        /// <summary>
        /// Same component mapping as the geocoding version, applied to a Places details result; a
        /// change to one mapping has to be copied to the other to keep both sources giving the same
        /// fields.
        /// </summary>
        private static GpsAddressResponse GetAddressDetailsFromGoogleDetailsResult(GoogleApi.Entities.Places.Details.Response.DetailsResult address)
        {
            var addressResponse = new GpsAddressResponse
            {
                ResponseType     = ResponseType.AddressFound,
                Center           = address.Geometry.Location.ToDalberexPosition(),
                LocationBoundary = address.Geometry.ViewPort.ToDalberexLocationBoundry(),
                FeatureName      = address.FormattedAddress,
                Detail           = address.FormattedAddress
            };

            foreach (var addressComponent in address.AddressComponents)
            {
                if (addressComponent.Types.Contains(AddressComponentType.Country))
                {
                    addressResponse.CountryName     = addressComponent.LongName;
                    addressResponse.CountryCode     = addressComponent.ShortName;
                    addressResponse.CountryCodeIso3 = null;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_1))
                {
                    addressResponse.CountrySubdivision      = addressComponent.LongName;
                    addressResponse.PoliticalAdministrative = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_2))
                {
                    addressResponse.PoliticalAdministrative2 = addressComponent.LongName;
                    addressResponse.City                     = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_3))
                {
                    addressResponse.AddressDetail = addressComponent.LongName;
                    addressResponse.AdminArea     = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Administrative_Area_Level_4))
                {
                    addressResponse.MunicipalitySubdivision = addressComponent.LongName;
                    addressResponse.SubAdminArea            = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Locality))
                {
                    addressResponse.Locality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality))
                {
                    addressResponse.SubLocality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Street_Number))
                {
                    addressResponse.Name = addressComponent.LongName;
                }
            }

            return addressResponse;
        }

        #endregion Internal Methods

        #region Location Retrievers

        /// <summary>
        /// Checks run in order: location permission, then whether geolocation is both available and
        /// enabled, then a position read. Any position obtained is reported as AddressFound. Any
        /// exception raised in the try block, including one from resolving the permission handler
        /// or a failed or timed-out fix, gives a null position with NoAddressFound.
        /// </summary>
        public static async Task<(Position position, ResponseType successStatus)> GetCurrentLocationWithSuccessStatus(bool useCached = false)
        {
            try
            {
                // The permission handler is resolved from the Prism container on every call rather
                // than held in a field.
                var permissionHandler = ContainerLocator.Container.Resolve<IPermissionHandler>();

                var hasPermission = await permissionHandler.CheckPermission(Permission.Location).ConfigureAwait(false);

                if (!hasPermission)
                    return (null, ResponseType.NoLocationPermission);

                // IsGeolocationAvailable and IsGeolocationEnabled must both be true; either one
                // false counts as GPS disabled.
                if (!(_locator.IsGeolocationAvailable && _locator.IsGeolocationEnabled))
                    return (null, ResponseType.GpsDisabled);

                Plugin.Geolocator.Abstractions.Position position;
                ResponseType                            successStatus;

                // With useCached, the last known fix is kept unless it is missing or older than
                // the cache expiry; for example, a fix taken 12 minutes ago is older than 10
                // minutes, so a new fix is requested with the 30 second timeout.
                if (useCached)
                {
                    position      = await _locator.GetLastKnownLocationAsync().ConfigureAwait(false);
                    successStatus = ResponseType.AddressFound;

                    if (position == null || position.Timestamp < DateTimeOffset.Now.Subtract(_locationCacheExpiry))
                    {
                        position      = await _locator.GetPositionAsync(_locationTimeout).ConfigureAwait(false);
                        successStatus = ResponseType.AddressFound;
                    }
                }
                else
                {
                    position      = await _locator.GetPositionAsync(_locationTimeout).ConfigureAwait(false);
                    successStatus = ResponseType.AddressFound;
                }

                return (position.ToDalberexPosition(), successStatus);
            }
            catch (Exception)
            {
                return (null, ResponseType.NoAddressFound);
            }
        }

        /// <summary>
        /// Reduces the status to a plain result: the position for AddressFound, null for the four
        /// failure statuses, and an InvalidEnumArgumentException for any other status value.
        /// </summary>
        public static async Task<Position> GetCurrentLocation(bool useCached = false)
        {
            var (position, successStatus) = await GetCurrentLocationWithSuccessStatus(useCached).ConfigureAwait(false);

            return successStatus switch
            {
                ResponseType.GpsDisabled             => null,
                ResponseType.NoLocationPermission    => null,
                ResponseType.UnableToDetectLocation  => null,
                ResponseType.NoAddressFound          => null,
                ResponseType.AddressFound            => position,
                _ => throw new InvalidEnumArgumentException(nameof(successStatus), (int)successStatus, typeof(ResponseType))
            };
        }

        #endregion Location Retrievers

        #region Geolocator Plugin

        /// <summary>
        /// Reverse geocodes through the plugin and keeps only the first address returned. An
        /// exception from the plugin, a null list or an empty list all end in a response with just
        /// NoAddressFound set.
        /// </summary>
        public static async Task<GpsAddressResponse> GetAddressFromLocationUsingGeolocatorPlugin(Position position)
        {
            var addressResponse = new GpsAddressResponse{ ResponseType = ResponseType.NoAddressFound };
            IEnumerable<Address> foundAddresses;

            try
            {
                // The app's Position is converted to the plugin's own Position type before the
                // call.
                foundAddresses = await _locator.GetAddressesForPositionAsync(position.ToGeolocatorPluginPosition()).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return addressResponse;
            }

            // The sequence is materialised once, so Any and FirstOrDefault below do not enumerate
            // the plugin's result twice.
            var addresses = foundAddresses?.ToArray();

            if (addresses != null && !addresses.Any())
                return addressResponse;

            var address = addresses?.FirstOrDefault();

            if (address != null)
                return GetAddressDetailsFromGeolocatorPluginAddress(address);

            return addressResponse;
        }

        /// <summary>
        /// Failure statuses are copied into an empty response. Unlike the Google and mixed
        /// variants, a status outside the listed values returns null here rather than a response.
        /// </summary>
        public static async Task<GpsAddressResponse> GetCurrentAddressUsingGeolocatorPlugin(bool useCached = false)
        {
            var (position, successStatus) = await GetCurrentLocationWithSuccessStatus(useCached).ConfigureAwait(false);

            return successStatus switch
            {
                ResponseType.GpsDisabled            => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoLocationPermission   => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.UnableToDetectLocation => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoAddressFound         => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.AddressFound           => await GetAddressFromLocationUsingGeolocatorPlugin(position).ConfigureAwait(false),
                _ => null
            };
        }

        #endregion Geolocator Plugin

        #region Google

        /// <summary>
        /// Takes a plugin Position and passes its latitude and longitude to PlacesService. A null
        /// response, null Results or an empty list give NoAddressFound; otherwise only the first
        /// result is mapped. Exceptions from PlacesService are not caught in this method and reach
        /// the caller.
        /// </summary>
        public static async Task<GpsAddressResponse> GetAddressFromLocationUsingGoogle(Plugin.Geolocator.Abstractions.Position position)
        {
            var addressResponse = new GpsAddressResponse{ ResponseType = ResponseType.NoAddressFound };
            var addresses       = (await PlacesService.GetAddressesFromLocation(position.Latitude, position.Longitude).ConfigureAwait(false))?.Results?.ToArray();

            if (addresses != null && !addresses.Any())
                return addressResponse;

            var address = addresses?.FirstOrDefault();

            if (address != null)
                return GetAddressDetailsFromGoogleAddress(address);

            return addressResponse;
        }

        /// <summary>
        /// Same status handling as the plugin variant, except that the position is converted to the
        /// plugin type first because the Google lookup takes that type.
        /// </summary>
        public static async Task<GpsAddressResponse> GetCurrentAddressUsingGoogle(bool useCached = false)
        {
            var (position, successStatus) = await GetCurrentLocationWithSuccessStatus(useCached).ConfigureAwait(false);

            return successStatus switch
            {
                ResponseType.GpsDisabled            => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoLocationPermission   => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.UnableToDetectLocation => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoAddressFound         => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.AddressFound           => await GetAddressFromLocationUsingGoogle(position.ToGeolocatorPluginPosition()).ConfigureAwait(false),
                _ => new GpsAddressResponse{ResponseType = successStatus}
            };
        }

        #endregion Google

        #region Mix

        /// <summary>
        /// Picks the geocoder per call: isGoogleUsed, which is true by default, uses Google, and
        /// false uses the plugin. Failure statuses are handled as in the single-source methods.
        /// </summary>
        public static async Task<GpsAddressResponse> GetCurrentAddressUsingMultipleSources(bool useCached = false, bool isGoogleUsed = true)
        {
            var (position, successStatus) = await GetCurrentLocationWithSuccessStatus(useCached).ConfigureAwait(false);

            return successStatus switch
            {
                ResponseType.GpsDisabled            => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoLocationPermission   => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.UnableToDetectLocation => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.NoAddressFound         => new GpsAddressResponse{ResponseType = successStatus},
                ResponseType.AddressFound           => isGoogleUsed? await GetAddressFromLocationUsingGoogle(position.ToGeolocatorPluginPosition()).ConfigureAwait(false) : await GetAddressFromLocationUsingGeolocatorPlugin(position).ConfigureAwait(false),
                _ => new GpsAddressResponse{ResponseType = successStatus}
            };
        }

        #endregion Mix
        
        #region Defined Location

        /// <summary>
        /// When PlacesService returns no place, this returns null rather than a response with
        /// NoAddressFound, so callers must check for null.
        /// </summary>
        public static async Task<GpsAddressResponse> GetAddressFromPlaceId(string placeId)
        {
            var place = await PlacesService.GetPlace(placeId).ConfigureAwait(false);

            return place != null ? GetAddressDetailsFromGoogleDetailsResult(place) : null;
        }

        /// <summary>
        /// Moves the center radius km north and south to get the latitude edges and east and west
        /// to get the longitude edges, then passes them in the order north, west, south, east. For
        /// radius 10 km, 360 × 10 / (2π × 6378) ≈ 0.0898°, so a center at latitude 30 gives north ≈
        /// 30.0898 and south ≈ 29.9102. GetValueOrDefault turns a null coordinate into 0.
        /// </summary>
        public static LocationBoundary CreateBoundaryFromCenter(Position center, double radius)
        {
            AssertPosition(center);

            var north = FromKmToNPosition(center, radius).Lat.GetValueOrDefault();
            var south = FromKmToSPosition(center, radius).Lat.GetValueOrDefault();
            var east  = FromKmToEPosition(center, radius).Lon.GetValueOrDefault();
            var west  = FromKmToWPosition(center, radius).Lon.GetValueOrDefault();

            return new LocationBoundary(north, west, south, east);
        }

        /// <summary>
        /// One degree of latitude is about the same length everywhere, so km is turned into degrees
        /// as 360 × km / circumference and added to Lat. No AssertPosition is done here; a null Lat
        /// keeps the nullable sum null. The result is not clamped to the ±90 range.
        /// </summary>
        public static Position FromKmToNPosition(Position p, double km)
        {
            //C=2*π*R => 1 km = 360/C
            double? lat = p.Lat + (360.0d * km) / (2d * Math.PI * RadiusOfEarth);

            return new Position(lat, p.Lon);
        }

        /// <summary>
        /// Degrees of longitude shrink toward the poles, so the circumference is scaled by
        /// cos(latitude). At latitude 60, cos = 0.5, and 10 km becomes about 0.1797° instead of
        /// 0.0898°.
        /// </summary>
        public static Position FromKmToEPosition(Position p, double km)
        {
            AssertPosition(p);

            double? lon = p.Lon + (360.0d * km) / (2d * Math.PI * RadiusOfEarth * Math.Cos(p.Lat.GetValueOrDefault() * Math.PI / 180d));

            return new Position(p.Lat, lon);
        }

        /// <summary>
        /// Mirror of the north offset: the same degree amount is subtracted from Lat, with no
        /// position check.
        /// </summary>
        public static Position FromKmToSPosition(Position p, double km)
        {
            double? lat = p.Lat - (360.0d * km) / (2d * Math.PI * RadiusOfEarth);

            return new Position(lat, p.Lon);
        }

        /// <summary>
        /// Mirror of the east offset: the cos(latitude) scaled amount is subtracted from Lon after
        /// the position check.
        /// </summary>
        public static Position FromKmToWPosition(Position p, double km)
        {
            AssertPosition(p);

            double? lon = p.Lon - (360.0d * km) / (2d * Math.PI * RadiusOfEarth * Math.Cos(p.Lat.GetValueOrDefault() * Math.PI / 180d));

            return new Position(p.Lat, lon);
        }

        /// <summary>
        /// A null position and one whose IsValid is false both raise ArgumentNullException.
        /// </summary>
        public static void AssertPosition(Position position)
        {
            if (position == null || !position.IsValid) throw new ArgumentNullException(nameof(position));
        }

        #endregion Defined Location
    }
}
