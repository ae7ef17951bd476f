/*
 * Reads Outlook profile names from the current user's registry. It tries the Office 16.0, 15.0 and
 * 14.0 profile keys in that order and returns the subkey names of the first key that has any. An
 * empty list means no profiles were found.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace SelvaDex.Models
{
    public static class GetOutlookProfile
    {
        public static List<string> GetOutlookProfiles()
        {
            List<string> profiles = new List<string>();

            string[] officeVersions = new string[]
            {
            "16.0",
            "15.0",
            "14.0"
            };

            foreach (var version in officeVersions)
            {
                string profilesPath =
                    $@"Software\Microsoft\Office\{version}\Outlook\Profiles";

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(profilesPath))
                {
                    if (key != null)
                    {
                        // Each subkey of a Profiles key is one profile name.
                        profiles.AddRange(key.GetSubKeyNames());

                        // The list is empty before this key's names are added, so the loop stops
                        // at the first key that holds profiles, and a key that exists but is empty
                        // falls through to the next older version.
                        if (profiles.Count > 0)
                            break;
                    }
                }
            }

            return profiles;
        }
    }
}
