/*
 * Pairs an integer id with a name, both passed to its constructor.
 */
namespace Frigg.Model
{
    public class Prestation
    {
        public int id { get; set; }
        public string name { get; set; }

        public Prestation(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

    }
}
