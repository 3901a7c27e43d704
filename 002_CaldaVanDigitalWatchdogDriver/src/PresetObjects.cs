/*
 * Deserialization shapes for the PTZ get-presets reply. AddPresets treats error "0" as success,
 * and errorString explains any other error.
 */
using System.Collections.Generic;

namespace CaldaVan.DigitalWatchdog.Driver
{
    public class PresetObject
    {
        public string error { get; set; }

        public string errorString { get; set; }

        public List<PresetReply> reply { get; set; }
    }

    public class PresetReply
    {
        public string id { get; set; }

        public string name { get; set; }
    }
}
