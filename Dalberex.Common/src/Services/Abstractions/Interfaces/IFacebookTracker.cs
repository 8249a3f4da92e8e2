/*
 * Identify takes a user id and contact fields, and Logout takes no arguments. Track sends an event
 * name with properties for a user; options defaults to null.
 */
using System.Collections.Generic;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
	public interface IFacebookTracker
	{
		void Identify(string userId, string email, string firstName, string lastName, string phone);
		void Logout();
		void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null);
	}
}
