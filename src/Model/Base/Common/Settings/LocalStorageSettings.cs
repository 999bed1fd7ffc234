/*
 * Parses the local-storage factor and the minimum collection interval from a sign-in parameter,
 * and leaves the feature disabled when no such entry exists.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System;
    using System.Globalization;

    using Assets.Model.Base.Gameplay.Login;

    public class LocalStorageSettings
    {
        public bool Enabled;
        public double LocalStorageFactor;
        public double MinimumCollectionIntervalMinutes;

        public LocalStorageSettings(SignInResultDto dto)
        {
            Enabled = false;
            var data = dto.SignInParameters.Find(p => p != null && p.Contains("local_storage"));
            if (data == null)
            {
                return;
            }

            // Expects "...:factor;minutes": "local_storage:1.5;30" gives factor 1.5, interval 30
            // and Enabled true. A parse failure throws before Enabled is set.
            var stats = data.Split(':')[1].Split(';');
            LocalStorageFactor = float.Parse(stats[0], CultureInfo.InvariantCulture);
            MinimumCollectionIntervalMinutes = Int32.Parse(stats[1], CultureInfo.InvariantCulture);
            Enabled = true;
        }
    }
}
