/*
 * Checks whether a password fits the given Wi-Fi cipher. With no cipher, any password is accepted.
 * WEP needs an uppercase hex key of one of three fixed lengths, and TKIP or CCMP need a passphrase
 * of 8 to 63 characters. Any other cipher value falls through to true.
 */
using System.Text.RegularExpressions;
using SimpleWifi.Win32;

namespace SimpleWifi
{
    public static class PasswordHelper
    {
        public static bool IsValid(string password, Dot11CipherAlgorithm cipherAlgorithm)
        {
            switch (cipherAlgorithm)
            {
                case Dot11CipherAlgorithm.None:
                    return true;
                case Dot11CipherAlgorithm.WEP:
                    if (string.IsNullOrEmpty(password))
                        return false;
                    switch (password.Length)
                    {
                        case 10:
                        case 26:
                        case 40:
                            break;
                        default:
                            return false;
                    }
                    // The pattern is uppercase only, with no IgnoreCase option: "0123456789"
                    // passes, but "0123abcdef" is rejected.
                    var hexRegex = new Regex("^[0-9A-F]+$");
                    if (!hexRegex.IsMatch(password))
                        return false;
                    break;
                case Dot11CipherAlgorithm.TKIP:
                case Dot11CipherAlgorithm.CCMP:
                    if (string.IsNullOrEmpty(password))
                        return false;
                    switch (password.Length)
                    {
                        // Lengths 8 and 63 pass, while 7 or 64 return false.
                        case var _ when password.Length < 8 || password.Length > 63:
                            return false;
                    }
                    break;
            }
            return true;
        }
    }
}
