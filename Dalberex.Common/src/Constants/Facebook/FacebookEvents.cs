/*
 * Event-name constants for Facebook tracking. Each value is spelled the same as its member name,
 * and the seven names match FirebaseEvents one for one.
 */
using System;
namespace Dalberex.Common.Constants.Facebook
{
    public static class FacebookEvents
    {
        public const String SignUp = "SignUp";
        public const String Login = "Login";
        public const String ViewItem = "ViewItem";
        public const String Search = "Search";
        public const String AddToCart = "AddToCart";
        public const String BeginCheckout = "BeginCheckout";
        public const String Purchase = "Purchase";
    }
}
