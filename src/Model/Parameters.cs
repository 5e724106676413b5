/*
 * Holds two settings: a dataConnection string and an idLyon integer.
 */
namespace Frigg.Model
{
    public class Parameters
    {
        public string dataConnection { get; set; }
        public int idLyon { get; set; }
    }
}
