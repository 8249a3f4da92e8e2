/*
 * Event-name constants for Firebase tracking. Each value is spelled the same as its member name,
 * and the seven names match FacebookEvents one for one.
 */
using System;
namespace Dalberex.Common.Constants.Firebase
{
    public static class FirebaseEvents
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
