/*
 * Manages the Prestation catalogue and its links to clients under api/prestation. Administrators
 * add prestations by name, attach them to or detach them from a client through Client_prestation,
 * and retire them. Retiring deletes every client link and clears enabled on the Prestation row,
 * which the list query filters on. Administrators and operators read the catalogue, and a CLIENT
 * may read only the prestations linked to its own client id. Every action resolves the
 * Authorization header with Routine.checkAuthorization, uses one connection for the whole request,
 * answers 401 for an unknown user or a disallowed role, and maps NpgsqlException to 400 with the
 * exception text.
 */
using Frigg.Model;
using Frigg.Model.Enum;
using Frigg.Configuration;
using Microsoft.AspNetCore.Mvc;
using Npgsql;

namespace Frigg.Controllers
{
    [Route("api/prestation")]
    [ApiController]
    public class PrestationController : ControllerBase
    {
        /// <summary>
        /// [NonAction] keeps routing from exposing this public method as an endpoint. Only
        /// addPrestation reads the context through it; the other actions use HttpContext directly,
        /// and both return the same object.
        /// </summary>
        [NonAction]
        public HttpContext GetHttpContext()
        {
            return HttpContext;
        }

        /// <summary>
        /// Inserts one enabled Prestation row per name in the body, with a separate command per
        /// item and no transaction around them. An empty list answers 200 with nothing written, and
        /// this code does not check for duplicate names. If the third of five inserts fails, the
        /// first two stay committed and the response is 400.
        /// </summary>
        [HttpPost("add")]
        public IActionResult addPrestation([FromBody] List<string> list)
        {
            try
            {
                var authorization = GetHttpContext().Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);
              
                if (user != null)
                {
                    // Only administrators may change the catalogue; operators and clients get the
                    // 401 below.
                    if (user.role == RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            foreach (string value in list)
                            {
                                // The SQL text is the same on every pass; only the parameter
                                // values change, and a new command is created and disposed for
                                // each name.
                                string sql = "INSERT INTO Prestation (name, enabled) VALUES (@name, @enabled)";

                                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                                {
                                    command.Parameters.AddWithValue("@name", value);
                                    command.Parameters.AddWithValue("@enabled", true);
                                    command.ExecuteNonQuery();
                                    Console.WriteLine("Inserting Prestation Data Successfully");
                                }
                            }
                            connection.Close();
                            return Ok();
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Links every id in value.idPrestation to value.idClient by inserting one
        /// Client_prestation row per pair. For idClient 3 and idPrestation [1, 4], the rows (3, 1)
        /// and (3, 4) are inserted. Pairs that already exist are not filtered out here, and a
        /// failure midway keeps the rows inserted before it.
        /// </summary>
        [HttpPost("addToClient")]
        public IActionResult addPrestationToClient([FromBody] ClientPrestation value)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);

                if (user != null)
                {
                    if(user.role == RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            foreach(int id_prestation in value.idPrestation)
                            {
                                string sql = "INSERT INTO Client_prestation (id_client, id_prestation) VALUES (@id_client, @id_prestation)";

                                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                                {
                                    command.Parameters.AddWithValue("@id_client", value.idClient);
                                    command.Parameters.AddWithValue("@id_prestation", id_prestation);
                                    command.ExecuteNonQuery();
                                    Console.WriteLine("Inserting Prestation Data Successfully");
                                }
                            }
                            
                            connection.Close();
                            return Ok();
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// The reverse of addToClient: deletes each (idClient, idPrestation) pair from
        /// Client_prestation. A pair that does not exist deletes nothing and still counts as
        /// success.
        /// </summary>
        [HttpPost("removeToClient")]
        public IActionResult removePrestationToClient([FromBody] ClientPrestation value)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);

                if (user != null)
                {
                    if(user.role == RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            foreach(int id_prestation in value.idPrestation)
                            {
                                string sql = "DELETE FROM Client_prestation WHERE id_client = @id_client AND id_prestation = @id_prestation;";

                                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                                {
                                    command.Parameters.AddWithValue("@id_client", value.idClient);
                                    command.Parameters.AddWithValue("@id_prestation", id_prestation);
                                    command.ExecuteNonQuery();
                                    Console.WriteLine("Inserting Prestation Data Successfully");
                                }
                            }
                        
                            connection.Close();
                            return Ok();
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Retires each prestation id in the body. Unlike removeToClient, this removes the links
        /// for every client, and the Prestation row itself is kept but disabled.
        /// </summary>
        [HttpPost("remove")]
        public IActionResult removePrestation([FromBody] List<int> list)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];

                User user = Routine.checkAuthorization(authorization);
                
                if (user != null)
                {
                    if(user.role == RoleUser.ADMINISTRATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            foreach (int item in list)
                            {
                                // The two statements are sent together as one batch: the client
                                // links are deleted first, then enabled is cleared. For id 5, all
                                // Client_prestation rows with id_prestation 5 are deleted and
                                // Prestation 5 becomes disabled.
                                string sql = "DELETE FROM Client_prestation WHERE id_prestation = @id_prestation;";
                                sql += "UPDATE Prestation SET enabled = FALSE WHERE id = @id;";

                                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                                {
                                    // The same id is bound under both parameter names, one for
                                    // each statement in the batch.
                                    command.Parameters.AddWithValue("@id_prestation", item);
                                    command.Parameters.AddWithValue("@id", item);
                                   
                                    command.ExecuteNonQuery();
                                    Console.WriteLine("Inserting Prestation Data Successfully");
                                }
                            }
                        
                            connection.Close();
                            return Ok();
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Lists enabled prestations for administrators and operators. Clients are refused here,
        /// although getListByClient lets them read their own.
        /// </summary>
        [ProducesResponseType(typeof(List<Model.Prestation>), 200)]
        [HttpGet("getList")]
        public IActionResult getListPrestation()
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        List<Model.Prestation> list = new List<Model.Prestation>();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "SELECT * FROM Prestation WHERE enabled = TRUE;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                var reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    // name is read with a direct (string) cast, so a NULL name
                                    // throws InvalidCastException, which the NpgsqlException catch
                                    // does not handle; getPrestationById uses as string instead,
                                    // which yields null.
                                    list.Add(new Model.Prestation((int)reader["id"], (string)reader["name"]));
                                }

                                Console.WriteLine("Inserting Prestation Data Successfully");

                                connection.Close();
                                return Ok(list);
                            }
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Fetches one prestation by id without the enabled filter, so a retired prestation is
        /// still found. Only the first row is returned, and no row gives 404.
        /// </summary>
        [ProducesResponseType(typeof(Model.Prestation), 200)]
        [HttpGet("get")]
        public IActionResult getPrestationById(int id)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if(user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        List<Model.Prestation> list = new List<Model.Prestation>();
                        
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "SELECT * FROM Prestation WHERE id = @id;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", id);

                                var reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    list.Add(new Model.Prestation((int)reader["id"], reader["name"] as string));
                                }

                                Console.WriteLine("Inserting Prestation Data Successfully");

                                connection.Close();
                                return list.Count > 0 ? Ok(list[0]) : NotFound();
                            }
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the prestations linked to client id. Staff may query any client, but a CLIENT
        /// passes only when id equals its own client id: a client with id 12 asking for id=12
        /// succeeds, while id=13 gets 401. An unknown client gives an empty list, not 404.
        /// </summary>
        [ProducesResponseType(typeof(List<Model.Prestation>), 200)]
        [HttpGet("getListByClient")]
        public IActionResult getPrestationByClient(int id)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if(user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR || (user.role == RoleUser.CLIENT && user.client.id == id))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        List<Model.Prestation> list = new List<Model.Prestation>();
                        
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            // There is no enabled filter here; retired prestations drop out anyway
                            // because remove deletes their Client_prestation rows.
                            string sql = "SELECT * FROM Client_Prestation INNER JOIN Prestation ON Client_Prestation.id_prestation = Prestation.id WHERE id_client = @id;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", id);

                                var reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    // The id comes from the link column id_prestation, which the
                                    // join condition makes equal to Prestation.id, so the result
                                    // does not depend on which column SELECT * exposes under the
                                    // name id.
                                    list.Add(new Model.Prestation((int)reader["id_prestation"], reader["name"] as string));
                                }

                                Console.WriteLine("Inserting Prestation Data Successfully");

                                connection.Close();
                                return Ok(list);
                            }
                        }
                    }
                }
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                return BadRequest(ex.ToString());
            }
        }
    }
}
