/*
 * Wraps a Utilisateur together with a token string and an expiry time. Each constructor copies the
 * user's identity, password and role field by field. The parameterless base constructor runs
 * first, so its defaults apply to anything not copied.
 */
namespace Frigg.Model
{
    public class UtilisateurToken: Utilisateur
    {
        public String token { get; set; }

        public DateTime expire { get; set; }

        /// <summary>
        /// enabled is not copied and stays false. token starts empty and expire is set to the local
        /// time at construction.
        /// </summary>
        public UtilisateurToken(Utilisateur utilisateur) 
        {
            this.id = utilisateur.id;
            this.email = utilisateur.email;
            this.name = utilisateur.name;
            this.forname = utilisateur.forname;
            this.sexe = utilisateur.sexe;
            this.password = utilisateur.password;
            this.mobile = utilisateur.mobile;
            this.role = utilisateur.role;
            
            this.token = "";
            this.expire = DateTime.Now;
        }

        /// <summary>
        /// Copies the same fields as the constructor above, then stores the given token and expiry
        /// unchanged.
        /// </summary>
        public UtilisateurToken(Utilisateur utilisateur, string token, DateTime expire)
        {
            this.id = utilisateur.id;
            this.email = utilisateur.email;
            this.name = utilisateur.name;
            this.forname = utilisateur.forname;
            this.sexe = utilisateur.sexe;
            this.password = utilisateur.password;
            this.mobile = utilisateur.mobile;
            this.role = utilisateur.role;

            this.token = token;
            this.expire = expire;
        }
    }
}
