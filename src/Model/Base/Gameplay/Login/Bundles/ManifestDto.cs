namespace Assets.Model.Base.Gameplay.Login.Bundles
{
    /// <summary>
    /// The manifest as the login reply carries it: the manifest's own JSON text, plus what is
    /// specific to this device.
    /// </summary>
    public class ManifestDto
    {
        [Json.JsonAttribute("m")]
        public string ManifestSerialized;
        [Json.JsonAttribute("d")]
        public ManifestDto.DeviceInfo DeviceSpecificInfo;

        public class DeviceInfo
        {
            [Json.JsonAttribute("s")]
            public string Suffix;
        }
    }
}
