/*
 * Request body for a password change. newPassword is required, while token and oldPassword may
 * each be absent.
 */
namespace Frigg.Model
{
    public class ChangePassword
    {
        public string? token { get; set; }

        public string? oldPassword { get; set; }

        public string newPassword { get; set; } = null!;
    }
}
