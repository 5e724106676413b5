/*
 * Request body pairing one client id with a list of prestation ids; the list has no default, so
 * the request has to supply it.
 */
namespace Frigg.Model
{
    public class ClientPrestation
    {
        public int idClient { get; set; }       
        public List<int> idPrestation { get; set; } = null!;
       
    }
}
