using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Dalberex.Modules.Identity.Helpers
{
	/// <summary>
	///     A static class containing string helper functions
	/// </summary>
	public static class UserHelpers
	{
		/// <summary>
		///     A method to concatenate 2 name parts
		/// </summary>
		/// <param name="firstName">String of the first name</param>
		/// <param name="lastname">String of the last name</param>
		/// <returns>A string of firstName + " " + lastname trimmed and whitespace escaped</returns>
		[return: NotNull]
		public static string CreateFullName([MaybeNull] string firstName, [MaybeNull] string lastname)
		{
			// Using a LINQ query to catch errors if a name part is null
			string[] nameParts =
			{
				firstName,
				lastname
			};

			var nonEmptyNameParts = nameParts
				.Where(namePart => !string.IsNullOrWhiteSpace(namePart))
				.Select(namePart => namePart.Trim())
				.Where(namePart => !string.IsNullOrWhiteSpace(namePart));

			return string.Join(" ", nonEmptyNameParts);
		}
	}
}
