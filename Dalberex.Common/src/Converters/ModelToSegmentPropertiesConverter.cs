/*
 * Builds a Segment Properties collection from user settings. Each text field is added only when it
 * is not blank, and the user role enum is mapped to a readable label.
 */
using System;
using System.Runtime.CompilerServices;
using Dalberex.Common.Models;
using Segment.Model;

namespace Dalberex.Common.Converters
{
    public static class ModelToSegmentPropertiesConverter
    {
        public static Properties GetUserDataProperties(UserSettings userSettings)
        {
            // Null settings give an empty collection instead of an exception, so the method never
            // returns null.
            if (userSettings == null)
                return new Properties();

            var properties = new Properties();
            if (!String.IsNullOrWhiteSpace(userSettings.UserId))
            {
                properties.Add("UserId", userSettings.UserId);
            }
            if (!String.IsNullOrWhiteSpace(userSettings.UserName))
            {
                properties.Add("Username", userSettings.UserName);
            }
            // The same user name is added a second time under the Name key, so a non-blank name
            // produces both a Username and a Name entry.
            if (!String.IsNullOrWhiteSpace(userSettings.UserName))
            {
                properties.Add("Name", userSettings.UserName);
            }
            if (!String.IsNullOrWhiteSpace(userSettings.MobilePhoneNumber))
            {
                properties.Add("Phone Number", userSettings.MobilePhoneNumber);
            }
            switch (userSettings.UserRole)
            {
                case Enums.UserRole.CarOwner:
                    properties.Add("User Role", "Car Owner");
                    break;
                case Enums.UserRole.Driver:
                    properties.Add("User Role", "Driver");
                    break;
                case Enums.UserRole.Guest:
                    properties.Add("User Role", "Guest");
                    break;
                case Enums.UserRole.GuestOwner:
                    properties.Add("User Role", "Guest Owner");
                    break;
                // Any other role value adds no User Role entry.
                default:
                    break;
            }
            return properties;
        }
    }
}
