/*
 * Exposes HTTP endpoints under api/chantier that create, update and read worksite rows in
 * PostgreSQL, after resolving the caller from the Authorization header through
 * Routine.checkAuthorization and checking the caller's role. Each write first turns the status
 * name into a type id, stores the worksite row, and then attaches photos, prestations and supports
 * using that worksite's id. addDetection also writes the request's tag values into a per-client
 * table, whose name it reads from the Client row. The read endpoints all go through readChantiers,
 * which binds one integer to @id and builds a Chantier from every returned row.
 */
namespace Frigg.Controllers
{
    using Frigg.Model;
    using Frigg.Model.Enum;
    using Microsoft.AspNetCore.Mvc;
    using Frigg.Configuration;
    using Frigg.Communication;
    using Npgsql;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Gestion des chantiers
    /// </summary>
    [ApiController]
    [Route("api/chantier")]
    public class ChantierController : ControllerBase
    {
        /// <summary>
        /// Only administrators and operators pass the role check. For any other caller, or when no
        /// user is resolved, the method returns without writing anything. Because the action is
        /// void, the response looks the same whether or not rows were written.
        /// </summary>
        [HttpPost("addChantier")]
        public void addChantier([FromBody] AddChantier value)
        {
            var authHeader = this.HttpContext.Request.Headers["Authorization"];
            User user = Routine.checkAuthorization(authHeader);

            if (user != null)
            {
                if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                {
                    // The status arrives as a name, but insertNewChantier takes the matching type
                    // id, so the lookup must happen before the insert.
                    int type = BDDCommunication.getTypeStatutByName(value.statut);

                    // The id returned here is the key that every following photo, prestation and
                    // support insert refers to, so the worksite row has to exist before any of
                    // them is written.
                    int id = BDDCommunication.insertNewChantier(value, type);
                    // The photos, prestations and supports lists must be non-null, because a
                    // foreach over null throws before the remaining inserts run.
                    foreach (AddPhoto photo in value.photos)
                    {
                        // The file is written first, and the name that saveFile returns, not the
                        // uploaded content, is what insertPhoto records.
                        string fileName = FileCommunication.saveFile(photo.photo, id, false);
                        // The photo type is converted to its string name and resolved to an id, in
                        // the same way as the status.
                        int idTypePhoto = BDDCommunication.getTypePhotoByName(photo.type.ToString());
                        BDDCommunication.insertPhoto(id, fileName, idTypePhoto);
                    }

                    // Every id in the list produces its own insert call, so an id sent twice is
                    // inserted twice.
                    foreach (int idPrestation in value.prestations)
                    {
                        BDDCommunication.insertChantierPrestation(id, idPrestation);
                    }

                    foreach (int idSupport in value.supports)
                    {
                        BDDCommunication.insertChantierSupport(id, idSupport);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike addChantier, this endpoint admits administrators and clients, and it responds
        /// with the new worksite id. An unrecognised or disallowed caller gets an empty 200, so
        /// callers can tell the two outcomes apart by whether a body is present.
        /// </summary>
        [HttpPost("addDetection")]
        public IActionResult addDetection([FromBody] AddDetection value)
        {
            var authHeader = this.HttpContext.Request.Headers["Authorization"];

            // The same connection string serves both the client lookup and the tag insert below.
            string connectionString = Frigg.Configuration.Configuration.getDataConnection();

            User user = Routine.checkAuthorization(authHeader);

            if (user != null)
            {
                if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.CLIENT)
                {
                    int type = BDDCommunication.getTypeStatutByName(value.statut);

                    // The worksite row is inserted before the client lookup, so it exists, and its
                    // id is returned, even when the tag step is skipped.
                    int id = BDDCommunication.insertNewChantier(value, type);
                    

                    if (user.role == RoleUser.CLIENT || user.role == RoleUser.ADMINISTRATEUR)
                    {
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            connection.Open();
                            // The client named by value.idClient is loaded only to learn which
                            // table holds its tag columns.
                            string sql1 = "SELECT * FROM Client WHERE id = @id;";
                            NpgsqlCommand command = new NpgsqlCommand(sql1, connection);

                            command.Parameters.AddWithValue("@id", value.idClient);
                            NpgsqlDataReader reader = command.ExecuteReader();
                            // If no row matches, the default-constructed Client is kept; if
                            // several rows matched, the last one read would win.
                            Model.Client client = new Model.Client();
                            while (reader.Read())
                            {
                                client = new Model.Client(reader);
                            }

                            // The lookup connection is fully closed here, and the insert below
                            // opens a new one.
                            reader.Close();
                            command.Dispose();
                            connection.Close();
                            // Tags are written only when the client names a table, tags were sent,
                            // and every key passes isValidColumnName. Otherwise the method skips
                            // straight to returning the worksite id.
                            if (!string.IsNullOrEmpty(client.dataBase) && value.tags != null && value.tags.Keys.All(isValidColumnName))
                            {
                                using (NpgsqlConnection connection2 = new NpgsqlConnection(connectionString))
                                {
                                    connection2.Open();
                                    // Square brackets are stripped from the joined keys. For
                                    // example, keys "[depth]" and "width" become the column list
                                    // "depth, width".
                                    string columns = string.Join(", ", value.tags.Keys.ToArray());
                                    columns = columns.Replace("[", "").Replace("]", "");

                                    // Joining with ", @" puts the prefix on every key except the
                                    // first, and the template below supplies that first @. For the
                                    // same keys this gives "depth, @width", which the template
                                    // turns into "@depth, @width".
                                    string parameters = string.Join(", @", value.tags.Keys.ToArray());
                                    parameters = parameters.Replace("[", "").Replace("]", "");

                                    // For the example keys this yields INSERT INTO <client table>
                                    // (id, depth, width) VALUES (@id, @depth, @width), where the
                                    // table name is taken from client.dataBase.
                                    string sql2 = "INSERT INTO " + client.dataBase + " (id, " + columns + ") VALUES (@id, @" + parameters + ");";
                                    Console.WriteLine(sql2);
                                    NpgsqlCommand command2 = new NpgsqlCommand(sql2, connection2);

                                    // @id carries the new worksite id, which ties the tag row to
                                    // the worksite created above.
                                    command2.Parameters.AddWithValue("@id", id);

                                    foreach (KeyValuePair<string, string> valPair in value.tags)
                                    {
                                        if (!string.IsNullOrEmpty(valPair.Key))
                                        {
                                            // Parameter names are the keys with brackets removed,
                                            // so they match the placeholders built above. A null
                                            // or empty value is sent as DBNull and stored as SQL
                                            // NULL.
                                            command2.Parameters.AddWithValue(valPair.Key.Replace("[", "").Replace("]", ""), string.IsNullOrEmpty(valPair.Value) ? DBNull.Value : valPair.Value);
                                        }
                                    }


                                    command2.ExecuteNonQuery();
                                    command2.Dispose();
                                    connection2.Close();
                                }
                            }
                        }
                    }
                    

                    return Ok(id);
                }
            }
            return Ok();
        }

        /// <summary>
        /// Strips square brackets, then requires a letter or underscore followed by letters, digits
        /// or underscores. For example, "[depth_2]" passes, while "2depth", "a-b" and "" fail. A
        /// null key is rejected before Replace is called.
        /// </summary>
        private static bool isValidColumnName(string key)
        {
            return key != null && Regex.IsMatch(key.Replace("[", "").Replace("]", ""), "^[A-Za-z_][A-Za-z0-9_]*$");
        }


        /// <summary>
        /// This follows the same steps as addChantier, except that the worksite id comes from the
        /// request body and the row is updated rather than inserted. Photos, prestations and
        /// supports from the body are then inserted against that id.
        /// </summary>
        [HttpPost("updateChantier")]
        public void updateChantier([FromBody] Chantier value)
        {
            var authHeader = this.HttpContext.Request.Headers["Authorization"];
            User user = Routine.checkAuthorization(authHeader);

            if (user != null)
            {
                if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                {
                    int id = value.id;
                    int type = BDDCommunication.getTypeStatutByName(value.statut);

                    BDDCommunication.updateChantier(value, type);

                    foreach (AddPhoto photo in value.photos)
                    {
                        string fileName = FileCommunication.saveFile(photo.photo, id, false);
                        int idTypePhoto = BDDCommunication.getTypePhotoByName(photo.type.ToString());
                        BDDCommunication.insertPhoto(id, fileName, idTypePhoto);
                    }

                    foreach (int idPrestation in value.prestations)
                    {
                        BDDCommunication.insertChantierPrestation(id, idPrestation);
                    }

                    foreach (int idSupport in value.supports)
                    {
                        BDDCommunication.insertChantierSupport(id, idSupport);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the single matching worksite, 404 when no row has that id, and 401 for a caller
        /// who is not an administrator or operator.
        /// </summary>
        [ProducesResponseType(typeof(Chantier), 200)]
        [HttpGet("getChantierById")]
        public IActionResult GetById(int id)
        {
            User user = Routine.checkAuthorization(this.HttpContext.Request.Headers["Authorization"]);

            if (user != null && (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR))
            {
                List<Chantier> list = readChantiers("SELECT * FROM Chantier WHERE id = @id;", id);
                return list.Count > 0 ? Ok(list[0]) : NotFound();
            }
            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
        }

        [ProducesResponseType(typeof(List<Chantier>), 200)]
        [HttpGet("getChantierByClient")]
        public IActionResult GetByClient(int id)
        {
            User user = Routine.checkAuthorization(this.HttpContext.Request.Headers["Authorization"]);

            // Clients may read worksites only for their own client id, so user.client.id must
            // equal the requested id. Administrators and operators may read any client's
            // worksites.
            if (user != null && (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR || (user.role == RoleUser.CLIENT && user.client.id == id)))
            {
                return Ok(readChantiers("SELECT * FROM Chantier WHERE id_client = @id;", id));
            }
            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
        }

        [ProducesResponseType(typeof(List<Chantier>), 200)]
        [HttpGet("getChantierByUtilisateur")]
        public IActionResult GetByUtilisateur(int id)
        {
            User user = Routine.checkAuthorization(this.HttpContext.Request.Headers["Authorization"]);

            // Here the id is matched against id_operateur, not against the worksite or client id.
            if (user != null && (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR))
            {
                return Ok(readChantiers("SELECT * FROM Chantier WHERE id_operateur = @id;", id));
            }
            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
        }

        [ProducesResponseType(typeof(List<Chantier>), 200)]
        [HttpGet("getChantierAll")]
        public IActionResult GetAll()
        {
            User user = Routine.checkAuthorization(this.HttpContext.Request.Headers["Authorization"]);

            if (user != null && (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR))
            {
                // This query has no @id placeholder, so the 0 passed here is bound but never
                // referenced by the SQL.
                return Ok(readChantiers("SELECT * FROM Chantier;", 0));
            }
            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
        }

        /// <summary>
        /// Runs the query with id bound as @id and reads each row as a worksite.
        /// </summary>
        private static List<Chantier> readChantiers(string sql, int id)
        {
            // Returns an empty list when no row matches. Each Chantier is built from the reader's
            // current row, one per Read call.
            List<Chantier> list = new List<Chantier>();
            using (NpgsqlConnection connection = new NpgsqlConnection(Frigg.Configuration.Configuration.getDataConnection()))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    NpgsqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        list.Add(new Chantier(reader));
                    }
                    reader.Close();
                }
                connection.Close();
            }
            return list;
        }
    }
}
