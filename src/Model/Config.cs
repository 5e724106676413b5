/*
 * Configuration sent for a client: a detection flag, prestations and supports as id and name
 * pairs, and the list of photo rules.
 */
namespace Frigg.Model
{
    public class Config
    {
        public bool isDetection { get; set; }
        public List<ConfigItem> prestations { get; set; } = null!;
        public List<ConfigItem> supports { get; set; } = null!;

        public List<ConfigPhoto> photos { get; set; } = null!;
    }
}
