/*
 * An id and name pair set through its constructor, which takes both values.
 */
namespace Frigg.Model
{
    public class ConfigItem
    {
        public int id { get; set; }
        public string name { get; set; } = null!;
        public ConfigItem(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
