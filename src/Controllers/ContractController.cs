/*
 * Exposes contract endpoints under api/contract that read and write the Contrat_Minodex table
 * through Npgsql. Every action follows the same path: read the Authorization header, resolve it to
 * a User with Routine.checkAuthorization, and allow only an ADMINISTRATEUR or a CLIENT whose
 * client id equals Configuration.getIdLyon(). It then opens a fresh connection from
 * Configuration.getDataConnection() and runs a single command. A null user or any other role gets
 * 401 with the same message, and an NpgsqlException becomes 400 carrying the exception text, while
 * other exception types are not caught here. Removal is a soft delete that clears enabled, and
 * only the list query filters on that flag.
 */
using Frigg.Configuration;
using Frigg.Model;
using Frigg.Model.Enum;
using Microsoft.AspNetCore.Mvc;
using Npgsql;

namespace Frigg.Controllers
{
    [ApiController]
    [Route("api/contract")]
    public class ContractController : ControllerBase
    {
        /// <summary>
        /// Inserts the contract with the command that AddContrat.generateCommandInsert builds on
        /// the open connection, and answers 200 with the id read back. The loop keeps the id column
        /// of the last row returned, so a command that yields no row answers Ok(-1), and one that
        /// yields several returns the last id.
        /// </summary>
        [HttpPost("add")]
        public IActionResult addContract([FromBody] AddContrat value)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);

                if (user != null)
                {
                    // The same gate guards every action here; because || short-circuits,
                    // user.client is only read when the role is CLIENT, so an administrator never
                    // needs a client attached.
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        // The using block disposes the connection even on the early return inside
                        // it; Close is also called explicitly before each return.
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            var command = value.generateCommandInsert(connection);
                            var reader = command.ExecuteReader();

                            int id = -1;
                            while(reader.Read())
                            {
                                // The cast requires the id column to come back as an integer; any
                                // other type throws InvalidCastException, which the
                                // NpgsqlException catch below does not handle.
                                id = (int) reader["id"];
                            }
                            // Npgsql allows one open reader per connection, so the reader is
                            // closed before the command is disposed and before anything else could
                            // use this connection.
                            reader.Close();
                            command.Dispose();

                            Console.WriteLine("Inserting Contract Data Successfully");

                            connection.Close();
                            return Ok(id);
                        }
                    }
                }
                // Reached both when the header does not resolve to a user and when the user's role
                // fails the check, so the status code alone does not tell the two apart.
                return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine(ex.ToString());
                // Only NpgsqlException is mapped to 400; its ToString text is written to the
                // console and also returned as the response body.
                return BadRequest(ex.ToString());
            }
        }

        /// <summary>
        /// Updates a contract with the command Contrat.generateCommandUpdate builds. The
        /// affected-row count from ExecuteNonQuery is ignored, so an id that matches no row still
        /// answers 200 with an empty body.
        /// </summary>
        [HttpPost("modify")]
        public IActionResult modifyContract([FromBody] Contrat value)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            var command = value.generateCommandUpdate(connection);
                            command.ExecuteNonQuery();

                            Console.WriteLine("Inserting Contract Data Successfully");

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
        /// Marks contract id as treated by setting treatment to true and stamping treatment_at and
        /// updated_at with the server's local time. Bound to GET, so id comes from the query
        /// string, as in api/contract/modifyTreatment?id=7; a missing id binds to 0.
        /// </summary>
        [HttpGet("modifyTreatment")]
        public IActionResult modifyTreatment(int id)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "UPDATE Contrat_Minodex SET treatment = @treatment, treatment_at = @treatment_at, updated_at = @updated_at WHERE id = @id;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", id);
                                command.Parameters.AddWithValue("@updated_at", DateTime.Now);
                                command.Parameters.AddWithValue("@treatment", true);
                                // updated_at receives a DateTime, while treatment_at receives text
                                // in yyyy-MM-dd HH:mm:ss form (24-hour clock, whole seconds) that
                                // the database must convert; the two DateTime.Now reads can differ
                                // by a few ticks.
                                command.Parameters.AddWithValue("@treatment_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                                // Matching no row is not treated as an error; the action still
                                // returns 200.
                                command.ExecuteNonQuery();
                                Console.WriteLine("Inserting Contrat_Minodex Data Successfully");

                                connection.Close();
                                return Ok();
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
        /// Returns every contract whose enabled flag is TRUE, each row mapped by the
        /// Contrat(reader) constructor, so rows hidden by removeContract are left out. An empty
        /// result answers 200 with an empty list, not 404.
        /// </summary>
        [ProducesResponseType(typeof(List<Contrat>), 200)]
        [HttpGet("getList")]
        public IActionResult getListContract()
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        List<Contrat> list = new List<Contrat>();
                       
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "SELECT * FROM Contrat_Minodex WHERE enabled = TRUE;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                var reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    // Each Contrat is built from the reader while it sits on the
                                    // current row, so construction must stay inside the loop
                                    // before the next Read moves on.
                                    list.Add(new Contrat(reader));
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
        /// Looks up one contract by id without the enabled filter, so a contract disabled through
        /// removeContract is still returned here. Matching rows are collected into a list; only the
        /// first is sent, and an empty list gives 404.
        /// </summary>
        [ProducesResponseType(typeof(Contrat), 200)]
        [HttpGet("get")]
        public IActionResult getContract(int id)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        List<Contrat> list = new List<Contrat>();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "SELECT * FROM Contrat_Minodex WHERE id = @id";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {

                                command.Parameters.AddWithValue("@id", id);

                                var reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    list.Add(new Contrat(reader));
                                }

                                Console.WriteLine("Inserting Prestation Data Successfully");

                                connection.Close();
                                // With id as the key at most one row is expected, so list[0] is
                                // the match; Count 0 means no such id.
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
        /// Soft delete: the row stays in Contrat_Minodex with enabled = FALSE, which drops it from
        /// getList but not from get. Bound to GET with id from the query string, and it answers 200
        /// whether or not a row matched.
        /// </summary>
        [HttpGet("remove")]
        public IActionResult removeContract(int id)
        {
            try
            {
                var authorization = HttpContext.Request.Headers["Authorization"];
                User user = Routine.checkAuthorization(authorization);
                if (user != null)
                {
                    if (user.role == RoleUser.ADMINISTRATEUR || (user.role == RoleUser.CLIENT && user.client.id == Configuration.Configuration.getIdLyon()))
                    {
                        string connectionString = Configuration.Configuration.getDataConnection();
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();

                            string sql = "UPDATE Contrat_Minodex SET enabled = FALSE WHERE id = @id;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", id);
                                command.ExecuteNonQuery();
                                Console.WriteLine("Inserting Support Data Successfully");

                                connection.Close();

                                
                                return Ok();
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
