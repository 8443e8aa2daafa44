using System;
using System.IO;
using FleetApp.Core.Models;
using Newtonsoft.Json;

namespace FleetApp.Core.Services
{
    /// <summary>
    /// Keeps the settings and the remembered account as JSON files in the app's data folder.
    /// </summary>
    internal static class Storage
    {
        /// <summary>
        /// A read-only member whose getter throws (a parse of a missing stamp) is left out.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Formatting = Formatting.Indented, Error = (sender, args) => args.ErrorContext.Handled = true };

        private static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FleetApp");

        public static void Save(string name, object value)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name + ".json"), JsonConvert.SerializeObject(value, Settings));
        }

        /// <summary>
        /// Null when nothing was saved under the name.
        /// </summary>
        public static T Load<T>(string name) where T : class
        {
            var path = Path.Combine(Folder, name + ".json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        /// <summary>
        /// The password is kept only for an account that asked to be remembered.
        /// </summary>
        public static void SaveAccount(AccountModel account)
        {
            var saved = JsonConvert.DeserializeObject<AccountModel>(JsonConvert.SerializeObject(account, Settings));
            if (!saved.RememberMe)
                saved.Password = null;
            Save("account", saved);
        }
    }
}
