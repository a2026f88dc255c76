/*
 * Exposes app settings as properties backed by the cross-platform settings store, which is read
 * through CrossSettings.Current on each access, so the object caches no values. A single shared
 * instance comes from Current. Each property reads its key with a default. On set it raises
 * PropertyChanged with the property's name only when the store's write returns true, so bindings
 * can follow changes.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace My4DApp.Helper
{
    /// <summary>
    /// Holds the app settings, each with a getter and a setter.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        static Settings settings;

        private const string IsForegroundKey = "IsForeground_key";
        /// <summary>
        /// Never assigned, so it holds false, and IsForeground reads false until it is first set.
        /// </summary>
        private readonly bool IsForegroundDefault;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, for example "ResID" when
        /// that setter calls this.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #region Setting Constants

        private const string ResIDKey = "ResID_key";
        /// <summary>
        /// ResID returns an empty string while no value is stored.
        /// </summary>
        private readonly string ResIDDefault = "";

        private const string ServerURLKey = "ServerURL_key";
        private readonly string ServerURLDefault = "https://lottery-results.example/api/public/";

        #endregion

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The current.</value>
        public static Settings Current
        {
            get
            {
                // Created on first access, with the same instance returned afterward.
                if (settings == null)
                {
                    settings = new Settings();
                }

                return settings;
            }
        }

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }
        
        public bool IsForeground
        {
            get => AppSettings.GetValueOrDefault(IsForegroundKey, IsForegroundDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(IsForegroundKey, value))
                    OnPropertyChanged();
            }
        }

        public string ResID
        {
            get => AppSettings.GetValueOrDefault(ResIDKey, ResIDDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(ResIDKey, value))
                    OnPropertyChanged();
            }
        }


        public string ServerURL
        {
            // Stored like the other settings, so a host can point the app at another server.
            get => AppSettings.GetValueOrDefault(ServerURLKey, ServerURLDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(ServerURLKey, value))
                    OnPropertyChanged();
            }
        }
    }
}
