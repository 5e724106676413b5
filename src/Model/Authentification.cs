/*
 * Request body for signing in: email, password and an integer tokenExpire.
 */
namespace Frigg.Model
{
    public class Authentification
    {
        public string email { get; set; }
        public string password { get; set; }
        public int tokenExpire { get; set; }

    }
}
