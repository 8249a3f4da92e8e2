/*
 * Gives English display labels for user roles, such as "Car Owner". Overloads take a UserRole, a
 * DomainUserRole, their nullable forms, or a raw int that is cast to UserRole. The enum and
 * nullable overloads return an empty string for null or for values their switch does not list. The
 * int overload throws in those cases instead.
 */
using System;

namespace Dalberex.Common.Enums.Helpers
{
    public static class UserRoleExtensions
    {
        public static string ToHumanReadableString(this UserRole userRole)
        {
            switch (userRole)
            {
                case UserRole.CarOwner:
                    return "Car Owner";
                case UserRole.Driver:
                    return "Driver";
                case UserRole.Guest:
                    return "Guest";
                case UserRole.GuestOwner:
                    return "Guest Owner";
                default:
                    // Unlisted values, including ones cast from out-of-range ints elsewhere, give
                    // an empty string rather than an error.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Both is shown as "Driver &amp; Owner" and has no counterpart among the UserRole cases;
        /// Guest and GuestOwner do not appear here.
        /// </summary>
        public static string ToHumanReadableString(this DomainUserRole userRole)
        {
            switch (userRole)
            {
                case DomainUserRole.CarOwner:
                    return "Car Owner";
                case DomainUserRole.Driver:
                    return "Driver";
                case DomainUserRole.Both:
                    return "Driver & Owner";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Null returns an empty string before the switch. The labels repeat those of the
        /// non-nullable overload and must be kept in step by hand.
        /// </summary>
        public static string ToHumanReadableString(this UserRole? userRole)
        {
            if (userRole is null)
            {
                return string.Empty;
            }

            switch (userRole.Value)
            {
                case UserRole.CarOwner:
                    return "Car Owner";
                case UserRole.Driver:
                    return "Driver";
                case UserRole.Guest:
                    return "Guest";
                case UserRole.GuestOwner:
                    return "Guest Owner";
                default:
                    return string.Empty;
            }
        }

        public static string ToHumanReadableString(this DomainUserRole? userRole)
        {
            if (userRole is null)
            {
                return string.Empty;
            }

            switch (userRole.Value)
            {
                case DomainUserRole.CarOwner:
                    return "Car Owner";
                case DomainUserRole.Driver:
                    return "Driver";
                case DomainUserRole.Both:
                    return "Driver & Owner";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Any int casts to UserRole without a check, so the switch decides validity. A value
        /// matching no listed member, for example one beyond the enum's defined values, throws
        /// ArgumentOutOfRangeException carrying the original int.
        /// </summary>
        public static string ToHumanReadableString(this int userRole)
        {
            UserRole role = (UserRole) userRole;

            switch (role)
            {
                case UserRole.CarOwner:
                    return "Car Owner";
                case UserRole.Driver:
                    return "Driver";
                case UserRole.Guest:
                    return "Guest";
                case UserRole.GuestOwner:
                    return "Guest Owner";
                default:
                    throw new ArgumentOutOfRangeException(nameof(userRole), userRole, null);
            }
        }
    }
}
