/*
 * Holds one account's connection settings and moves them to and from a per-user encrypted file
 * through ProtectedFile, with each value stored under a key taken from StringTable. Load returns a
 * default object when the file is missing or holds nothing. Save validates first and then rewrites
 * every field. SaveRegistration merges only the dial rule and the two flags into whatever is
 * already stored. Validate trims the text fields in place, so calling it changes the object as
 * well as checking it. ServerAddress, ServerHost and DisplayText build connection and display
 * strings from the fields, with fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resources;

namespace App
{
    internal sealed class AccountSettings
    {
        /// <summary>
        /// Stays false after Load unless its key is present in the stored map and converts to true;
        /// the same holds for Enabled.
        /// </summary>
        internal bool AutoRegister = false;
        internal bool Enabled = false;

        /// <summary>
        /// ProtectedFile returns an empty map for an absent file, so a first run gets the field
        /// defaults unchanged; otherwise each field is read back under the same key Save writes it
        /// with.
        /// </summary>
        internal static AccountSettings Load(string directory)
        {
            Dictionary<string, object> values = ProtectedFile.LoadProtected(Path.Combine(directory, StringTable.GetString372()));
            AccountSettings settings = new AccountSettings();
            if (values.Count == 0)
            {
                return settings;
            }
            settings.Server = SignedApiClient.GetString(values, StringTable.GetString373());
            settings.AuthName = SignedApiClient.GetString(values, StringTable.GetString374());
            settings.DisplayName = SignedApiClient.GetString(values, StringTable.GetString375());
            settings.Password = SignedApiClient.GetString(values, StringTable.GetString376());
            settings.Domain = SignedApiClient.GetString(values, StringTable.GetString377());
            settings.Transport = SignedApiClient.GetString(values, StringTable.GetString378());
            settings.DialRule = SignedApiClient.GetString(values, StringTable.GetString379());
            settings.InputDevice = SignedApiClient.GetString(values, StringTable.GetString380());
            settings.OutputDevice = SignedApiClient.GetString(values, StringTable.GetString381());
            // The stored number is read as a long and narrowed to int; Save writes Port as an int.
            settings.Port = (int)SignedApiClient.GetLong(values, StringTable.GetString382());
            settings.AutoRegister = values.ContainsKey(StringTable.GetString383()) && Convert.ToBoolean(values[StringTable.GetString383()]);
            settings.Enabled = values.ContainsKey(StringTable.GetString384()) && Convert.ToBoolean(values[StringTable.GetString384()]);
            return settings;
        }

        /// <summary>
        /// Validate runs first, so a bad field throws InvalidDataException before anything is
        /// written, and the trimmed values are the ones stored. The map is built fresh from these
        /// twelve fields, so any other key already in the file is dropped.
        /// </summary>
        internal void Save(string directory)
        {
            Validate();
            string path = Path.Combine(directory, StringTable.GetString372());
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add(StringTable.GetString373(), Server);
            values.Add(StringTable.GetString374(), AuthName);
            values.Add(StringTable.GetString375(), DisplayName);
            values.Add(StringTable.GetString376(), Password);
            values.Add(StringTable.GetString377(), Domain);
            values.Add(StringTable.GetString378(), Transport);
            values.Add(StringTable.GetString379(), DialRule);
            values.Add(StringTable.GetString382(), Port);
            values.Add(StringTable.GetString383(), AutoRegister);
            values.Add(StringTable.GetString384(), Enabled);
            values.Add(StringTable.GetString380(), InputDevice);
            values.Add(StringTable.GetString381(), OutputDevice);
            ProtectedFile.SaveProtected(path, values);
        }

        /// <summary>
        /// Updates only the dial rule and the two flags, keeping every other stored value, so it can
        /// run without the full account being valid.
        /// </summary>
        internal void SaveRegistration(string directory)
        {
            // Runs before the file is touched, so if it throws nothing is written; its return
            // value is not used here.
            CallTarget.ResolveDestination(StringTable.GetString354(), DialRule, AutoRegister, Enabled);
            string path = Path.Combine(directory, StringTable.GetString372());
            Dictionary<string, object> values = ProtectedFile.LoadProtected(path);
            values[StringTable.GetString379()] = DialRule;
            values[StringTable.GetString383()] = AutoRegister;
            values[StringTable.GetString384()] = Enabled;
            // A file that never went through a full Save gets the same port and transport defaults
            // that a new object has, so a later Load reads values matching the field defaults.
            if (!values.ContainsKey(StringTable.GetString382())) values[StringTable.GetString382()] = 5060;
            if (!values.ContainsKey(StringTable.GetString378())) values[StringTable.GetString378()] = StringTable.GetString261();
            ProtectedFile.SaveProtected(path, values);
        }

        /// <summary>
        /// Trims the text fields in place, then throws InvalidDataException on the first rule
        /// broken; the limits are server and domain up to 253 chars, auth and display name up to 120,
        /// password up to 512 with no line breaks, port 1 to 65535.
        /// </summary>
        internal void Validate()
        {
            // Password is not trimmed, so leading or trailing spaces in it are kept.
            Server = Server.Trim();
            AuthName = AuthName.Trim();
            Domain = Domain.Trim();
            DisplayName = DisplayName.Trim();
            // The server name must be non-empty; only letters, digits and the listed extra
            // characters pass.
            if (Server.Length == 0 || Server.Length > 253 || Server.Any(delegate(char c)
            {
                return !char.IsLetterOrDigit(c) && StringTable.GetString390().IndexOf(c) < 0;
            }))
            {
                throw new InvalidDataException(StringTable.GetString385());
            }
            // The auth name must be 1 to 120 characters, with no control characters and none of
            // the characters in the listed set.
            if (AuthName.Length == 0 || AuthName.Length > 120 || AuthName.Any(delegate(char c)
            {
                return char.IsControl(c) || StringTable.GetString391().Contains(c);
            }))
            {
                throw new InvalidDataException(StringTable.GetString386());
            }
            // Display name and password may be empty, unlike server and auth name.
            if (DisplayName.Length > 120 || DisplayName.Any(char.IsControl) || Password.Length > 512 || Password.Any(delegate(char c)
            {
                return c == '\r' || c == '\n';
            }))
            {
                throw new InvalidDataException(StringTable.GetString387());
            }
            // Port range and transport share one error message; the transport must equal one of
            // the three listed strings exactly, using ordinal, case-sensitive string equality.
            if (Port < 1 || Port > 65535 || !new string[3]
            {
                StringTable.GetString261(),
                StringTable.GetString262(),
                StringTable.GetString263()
            }.Contains(Transport))
            {
                throw new InvalidDataException(StringTable.GetString388());
            }
            // An empty domain is allowed; ServerHost then falls back to the server.
            if (Domain.Length > 253 || Domain.Any(delegate(char c)
            {
                return !char.IsLetterOrDigit(c) && StringTable.GetString390().IndexOf(c) < 0;
            }))
            {
                throw new InvalidDataException(StringTable.GetString389());
            }
            // The dial rule is checked last, so it is reached only once every other field has
            // passed.
            CallTarget.ValidateRule(StringTable.GetString354(), DialRule);
        }

        internal string Server = StringTable.GetString12();

        internal string AuthName = StringTable.GetString12();

        internal string DisplayName = StringTable.GetString12();

        internal string Password = StringTable.GetString12();

        internal string Domain = StringTable.GetString12();

        internal string Transport = StringTable.GetString261();

        internal string DialRule = StringTable.GetString12();

        internal string InputDevice = StringTable.GetString12();

        internal string OutputDevice = StringTable.GetString12();

        internal int Port = 5060;

        /// <summary>
        /// Joins server and port with a separator from StringTable, using the fields as they stand;
        /// they are trimmed only if Validate has run.
        /// </summary>
        internal string ServerAddress()
        {
            return Server + StringTable.GetString20() + Port;
        }

        internal string ServerHost()
        {
            // A domain of only whitespace also counts as absent here, even though Validate would
            // have trimmed it to empty.
            if (!string.IsNullOrWhiteSpace(Domain))
            {
                return Domain;
            }
            return Server;
        }

        internal string DisplayText()
        {
            // Null, empty and whitespace-only display names all fall back to the auth name.
            if (!string.IsNullOrWhiteSpace(DisplayName))
            {
                return DisplayName;
            }
            return AuthName;
        }
    }
}
