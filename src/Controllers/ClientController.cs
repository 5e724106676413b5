/*
 * Exposes api/client endpoints that create, list, read, modify and disable client records in
 * PostgreSQL. Every action resolves the caller from the Authorization header with
 * Routine.checkAuthorization and then checks the role: writes need an administrator, while reads
 * accept an administrator or an operator. Each action opens its own connection, and add and modify
 * leave building the SQL to the request model. A caller with no user or the wrong role gets 401
 * with the same message; an NpgsqlException becomes a 400 carrying the exception text, and other
 * exceptions are not caught here.
 */
namespace Frigg.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using Frigg.Model;
    using Frigg.Configuration;
    using Npgsql;

    /// <summary>
    /// Controller pour tous les traitements concernant les clients
    /// </summary>
    [Route("api/client")]
    [ApiController]
    public class ClientController : ControllerBase
    {
        /// <summary>
        /// Ajoute un client en base de donnée
        /// </summary>
        /// <param name="value">Client a ajouer</param>
        /// <returns>retourne une IActionResult</returns>
        [HttpPost("add")]
        public IActionResult addClient([FromBody] AddClient value)
        {
            // The try block covers both the authorization step and the database work, but only
            // NpgsqlException is turned into a response.
            try
            {
                var authHeader = this.HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authHeader);

                if (user != null)
                {
                    // Creating a client is restricted to administrators; operators get the same
                    // 401 as an unknown caller.
                    if (user.role == Model.Enum.RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");
                            // The connection is opened before the command is built from it,
                            // because that command is executed immediately afterwards.
                            connection.Open();
                            // The AddClient model builds the INSERT command against this
                            // connection, so the columns written are decided there.
                            NpgsqlCommand command = value.generateCommandInsert(connection);
                            command.ExecuteNonQuery();
                            Console.WriteLine("Inserting Client Data Successfully");
                            connection.Close();
                            return Ok();
                        }
                    } else
                    {
                        return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
                    }
                } else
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


        /// <summary>
        /// Retourne la liste des clients
        /// </summary>
        /// <returns>Retourne la liste des clients</returns>
        [ProducesResponseType(typeof(List<ClientShort>), 200)]
        [HttpGet("getList")]
        public IActionResult getListClient()
        {
            try
            {
                var authHeader = this.HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authHeader);

                if (user != null)
                {
                    // Listing clients is open to administrators and operators.
                    if (user.role == Model.Enum.RoleUser.ADMINISTRATEUR || user.role == Model.Enum.RoleUser.OPERATEUR)
                    {
                        string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                        List<ClientShort> list = new List<ClientShort>();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");
                            connection.Open();
                            // Only enabled clients are listed, so clients disabled by removeClient
                            // drop out of this list.
                            string sql = "SELECT * FROM Client WHERE enabled = TRUE;";
                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                NpgsqlDataReader reader = command.ExecuteReader();

                                while (reader.Read())
                                {
                                    // Each row becomes a ClientShort, the reduced shape declared
                                    // as the 200 response.
                                    list.Add(new ClientShort(reader));
                                }
                                Console.WriteLine("Inserting Client Data Successfully");

                                connection.Close();
                                return Ok(list);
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

        /// <summary>
        /// Retourne le clients correspondant
        /// </summary>
        /// <param name="id">id du client a retourner</param>
        /// <returns>client pour pour cette id</returns>
        [ProducesResponseType(typeof(ClientUtilisateur), 200)]
        [HttpGet("get")]
        public IActionResult getClientId(int id)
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
                                command.Parameters.AddWithValue("@id", id);
                                NpgsqlDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    list.Add(new ClientUtilisateur(reader));
                                }
                                // The first reader must be closed before the next command runs,
                                // because Npgsql allows only one open reader per connection at a
                                // time.
                                reader.Close();

                                // For each client read, this loads the users linked through
                                // Client_Utilisateur, joined with RoleUser, and attaches each row
                                // through addUtilisateur.
                                foreach (ClientUtilisateur clientUtilisateur in list)
                                {
                                    string sql2 = "SELECT * FROM Utilisateur INNER JOIN Client_Utilisateur ON Utilisateur.id = Client_Utilisateur.id_user INNER JOIN RoleUser ON Utilisateur.id_role = RoleUser.id WHERE Client_Utilisateur.id_client = @id;";
                                    using (NpgsqlCommand command2 = new NpgsqlCommand(sql2, connection))
                                    {
                                        // The same requested id filters the link table, so the
                                        // users belong to the client read above.
                                        command2.Parameters.AddWithValue("@id", id);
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
                                // Only the first client is returned, even though the lookup fills
                                // a list.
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

        /// <summary>
        /// Only administrators may modify a client, and the Client model builds the UPDATE command
        /// from the request body.
        /// </summary>
        [HttpPost("modify")]
        public IActionResult modifyClient([FromBody] Client value)
        {
            try
            {
                var authHeader = this.HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authHeader);

                if (user != null)
                {
                    if (user.role == Model.Enum.RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");
                            connection.Open();
                            NpgsqlCommand command = value.generateCommandUpdate(connection);
                            command.ExecuteNonQuery();
                            Console.WriteLine("Modify Client Data Successfully");
                            connection.Close();
                            return Ok();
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

        /// <summary>
        /// Supprime un client
        /// </summary>
        /// <param name="id">Id du client a supprimer</param>
        /// <returns>résultat de l'opération</returns>
        [HttpGet("remove")]
        public IActionResult removeClient(int id)
        {
            try
            {
                var authHeader = this.HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authHeader);

                if (user != null)
                {
                    if (user.role == Model.Enum.RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");
                            connection.Open();
                            string sql = "UPDATE Client SET enabled = FALSE WHERE id = @id;";
                            // Users are disabled through the Client_Utilisateur links, so this
                            // statement must run before the next one deletes those links; in the
                            // reverse order no users would be matched.
                            sql += "UPDATE Utilisateur SET enabled = FALSE FROM Client_Utilisateur WHERE Utilisateur.id = Client_Utilisateur.id_user AND Client_Utilisateur.id_client = @id_cli;";
                            sql += "DELETE FROM Client_Utilisateur WHERE id_client = @id_client2;";
                            sql += "DELETE FROM Client_prestation WHERE id_client = @id_client;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                // Each statement uses its own parameter name, and all four are
                                // bound to the same client id.
                                command.Parameters.AddWithValue("@id", id);
                                command.Parameters.AddWithValue("@id_cli", id);
                                command.Parameters.AddWithValue("@id_client2", id);
                                command.Parameters.AddWithValue("@id_client", id);
                                command.ExecuteNonQuery();

                                Console.WriteLine("Inserting Client Data Successfully");

                                connection.Close();
                                return Ok();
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
