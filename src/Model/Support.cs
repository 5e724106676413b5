/*
 * Pairs an integer id with a name; there is no parameterless constructor, so both must be given.
 */
namespace Frigg.Model
{
    public class Support
    {
        public int id { get; set; }
        public string name { get; set; }

        public Support(int id, string name)
        {
            this.id = id; 
            this.name = name; 
        } 
    }
}
