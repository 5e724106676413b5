/*
 * One photo rule: a TypePhoto with a min and a max integer, stored in Client's config_photo JSON.
 */
using Frigg.Model.Enum;

namespace Frigg.Model
{
    public class ConfigPhoto
    {
        public TypePhoto type { get; set; }
        public int min { get; set; }
        public int max { get; set; }
        public ConfigPhoto(){}
    }
}
