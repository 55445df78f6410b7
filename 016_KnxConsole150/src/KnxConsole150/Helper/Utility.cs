using KnxConsole150.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Cryptography;

namespace KnxConsole150.Helper
{
    static class Utility
    {
        /// <summary>
        /// Connection to the PostgreSQL database named by the DbConnectionString setting.
        /// </summary>
        internal static DbConnection GetDbConnection()
        {
            return new NpgsqlConnection(Settings.Default.DbConnectionString);
        }

        /// <summary>
        /// "key=value" -> (key, value); an argument without '=' is a key with an empty value.
        /// </summary>
        internal static KeyValuePair<string, string> parseArgument(string argument)
        {
            int index = argument.IndexOf('=');
            if (index < 0)
            {
                return new KeyValuePair<string, string>(argument.Trim(), string.Empty);
            }
            return new KeyValuePair<string, string>(argument.Substring(0, index).Trim(), argument.Substring(index + 1).Trim());
        }

        private static string getUrl(ushort port, bool https)
        {
            return (https ? Resources.WSS_URL_PREFIX : Resources.WS_URL_PREFIX) + port + Resources.WS_URL_SUFFIX;
        }

        private static void runNetsh(string arguments)
        {
            var psi = new ProcessStartInfo("netsh.exe", arguments)
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(psi))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Reserves the server URL of the port for everyone (HTTP.sys URL ACL).
        /// </summary>
        internal static void reserveUrl(ushort port, bool https = false)
        {
            runNetsh("http add urlacl url=" + getUrl(port, https) + " user=Everyone");
        }

        internal static void removeUrlReservation(ushort port, bool https = false)
        {
            runNetsh("http delete urlacl url=" + getUrl(port, https));
        }

        internal static SecureString ToSecureString(string text)
        {
            if (text == null)
            {
                return null;
            }
            SecureString secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        internal static string generateRandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return RandomNumberGenerator.GetString(chars, length);
        }

        /// <summary>
        /// e.g. { 0x01, 0xAF } -> "01-AF".
        /// </summary>
        internal static string getHexRepresentation(byte[] data)
        {
            return data == null ? string.Empty : BitConverter.ToString(data);
        }

        /// <summary>
        /// Copy of a message with every password and passphrase value replaced, for logs.
        /// </summary>
        internal static JObject removePassword(JObject json)
        {
            JObject copy = (JObject)json.DeepClone();
            foreach (JProperty property in copy.Descendants().OfType<JProperty>().ToList())
            {
                if ((property.Name.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0 ||
                     property.Name.IndexOf("passphrase", StringComparison.OrdinalIgnoreCase) >= 0) &&
                    property.Value.Type != JTokenType.Null)
                {
                    property.Value = "***";
                }
            }
            return copy;
        }

        /// <summary>
        /// Deserializes a request; returns null (default) when the text doesn't fit T.
        /// </summary>
        internal static T DeserializeRequest<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException ex)
            {
                ConsoleWrapper.WriteWarning("Request could not be deserialized as " + typeof(T).Name + ": " + ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Individual address in the form area.line.device, e.g. "1/1/5" or " 1.01.5" -> "1.1.5".
        /// Null stays null; text that is no address is returned unchanged.
        /// </summary>
        internal static string standarizePhysicalAddress(string address)
        {
            if (address == null)
            {
                return null;
            }
            string[] parts = address.Trim().Split('.', '/', '-');
            if (parts.Length == 3 && parts.All(p => int.TryParse(p, out _)))
            {
                return string.Join(".", parts.Select(p => int.Parse(p).ToString()));
            }
            return address;
        }

        /// <summary>
        /// Constant-time comparison of an entered hash with the stored one.
        /// </summary>
        internal static bool verifyInput(byte[] entered, byte[] stored)
        {
            if (entered == null || stored == null || entered.Length != stored.Length)
            {
                return false;
            }
            return CryptographicOperations.FixedTimeEquals(entered, stored);
        }
    }
}
