/*
 * Pairs one uploaded file from a form request with the TypePhoto it is filed under.
 */
using Frigg.Model.Enum;

namespace Frigg.Model
{
    public class AddPhoto
    {
        public IFormFile? photo { get; set; }
        public TypePhoto type { get; set; }

    }
}
