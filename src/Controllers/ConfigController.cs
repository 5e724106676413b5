/*
 * Exposes api/config/get, which returns a client and its linked users for a given client id, using
 * the same queries as ClientController.getClientId. The caller is resolved from the Authorization
 * header, and only administrators and operators get data. An unknown caller or a disallowed role
 * gets 401, a missing client gets 404, and an NpgsqlException becomes a 400 carrying the exception
 * text.
 */
namespace Frigg.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using Frigg.Model;
    using Frigg.Configuration;
    using Npgsql;

    [Route("api/config")]
    [ApiController]
    public class ConfigController : Controller
    {
        /// <summary>
        /// The client id is read from the idClient query parameter.
        /// </summary>
        [HttpGet("get")]
        public IActionResult getConfig(int idClient)
        {
            try
            {
                var authHeader = this.HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authHeader);

                if (user != null)
                {
                    if (user.role == Model.Enum.RoleUser.ADMINISTRATEUR || user.role == Model.Enum.RoleUser.OPERATEUR)
                    {
                        string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                        List<ClientUtilisateur> list = new List<ClientUtilisateur>();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");
                            connection.Open();
                            string sql = "SELECT * FROM Client WHERE id = @id;";
                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", idClient);
                                NpgsqlDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    list.Add(new ClientUtilisateur(reader));
                                }
                                // The reader is closed before the user query reuses the same
                                // connection, since only one reader may be open on it at a time.
                                reader.Close();

                                foreach (ClientUtilisateur clientUtilisateur in list)
                                {
                                    // This loads every user linked to the client through
                                    // Client_Utilisateur, together with their role row, and adds
                                    // each one to the client.
                                    string sql2 = "SELECT * FROM Utilisateur INNER JOIN Client_Utilisateur ON Utilisateur.id = Client_Utilisateur.id_user INNER JOIN RoleUser ON Utilisateur.id_role = RoleUser.id WHERE Client_Utilisateur.id_client = @id;";
                                    using (NpgsqlCommand command2 = new NpgsqlCommand(sql2, connection))
                                    {
                                        command2.Parameters.AddWithValue("@id", idClient);
                                        Console.WriteLine("Check Token Data Successfully");
                                        NpgsqlDataReader reader2 = command2.ExecuteReader();

                                        while (reader2.Read())
                                        {
                                            clientUtilisateur.addUtilisateur(reader2);
                                        }
                                        reader2.Close();
                                    }
                                }
                                Console.WriteLine("Inserting Prestation Data Successfully");

                                connection.Close();
                                // Returns the first client read, or 404 when the id matched
                                // nothing.
                                return list.Count > 0 ? Ok(list[0]) : NotFound();
                            }

                        }
                    }
                    else
                    {
                        return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
                    }
                }
                else
                {
                    return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
                }

            }
            catch (NpgsqlException exp)
            {
                Console.WriteLine(exp.ToString());
                return BadRequest(exp.ToString());
            }
        }
    }
}
