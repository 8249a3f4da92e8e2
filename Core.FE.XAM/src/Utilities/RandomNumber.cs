/*
 * Builds a string of the requested number of decimal digits, each digit being a cryptographically
 * random byte modulo 10. Zero digits give an empty string.
 */
using System.Security.Cryptography;

namespace Core.FE.XAM.Utilities
{
    public static class RandomNumber
    {
        public static string Generate(int digits = 10)
        {
            var bytes = new byte[digits];
            RandomNumberGenerator.Fill(bytes);
            var chars = new char[digits];
            for (var i = 0; i < digits; i++)
            {
                chars[i] = (char)('0' + bytes[i] % 10);
            }

            return new string(chars);
        }
    }
}
