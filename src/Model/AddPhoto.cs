using Frigg.Model.Enum;
using Microsoft.AspNetCore.Http;

namespace Frigg.Model
{
    public class AddPhoto
    {
        public IFormFile? photo { get; set; } = null!;
        public TypePhoto type { get; set; }

    }
}
