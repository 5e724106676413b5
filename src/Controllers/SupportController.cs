/*
 * Exposes HTTP endpoints under api/support to create supports, disable them, and read either the
 * enabled ones or one by id, each through direct SQL on a PostgreSQL Support table via Npgsql.
 * Every action passes the raw Authorization header to Routine.checkAuthorization and branches on
 * the returned user's role: writes need ADMINISTRATEUR, reads accept ADMINISTRATEUR or OPERATEUR,
 * and any other case yields 401. Each request opens its own connection, and the class holds no
 * fields shared between actions. Removal is a soft delete that sets enabled to false, and the list
 * read filters on that flag.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;

using Npgsql;

using Frigg.Model;
using Frigg.Model.Enum;

namespace Frigg.Controllers;

[ApiController]
[Route("api/support")]
public class SupportController : ControllerBase
{
    /// <summary>
    /// Insertion des supports de la base de données
    /// </summary>
	[HttpPost("add")]
	public IActionResult addSupport([FromBody] List<string> list)
	{
		try
		{
			// The header value is handed over as-is; no scheme prefix such as a bearer keyword is
			// stripped here, so checkAuthorization receives exactly what the client sent.
			string token = (string)HttpContext.Request.Headers["Authorization"];

			User user = Frigg.Configuration.Routine.checkAuthorization(token);
			// A null user and a non-administrator both fall to the else branch, so operators get
			// the same 401 as unknown tokens on this write endpoint.
			if (user != null && user.role == RoleUser.ADMINISTRATEUR)
			{

				string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                // The using declaration disposes the connection when the method returns, including
                // when an exception escapes before con.Close runs.
                using var con = new NpgsqlConnection(connectionString);
                
                Console.WriteLine("\nQuery data example:");
                Console.WriteLine("=========================================\n");

                con.Open();

                // Each name becomes its own INSERT on the same connection with no explicit
                // transaction, so if the third of five inserts fails, the first two rows stay
                // committed and the caller still gets a 400. An empty list opens the connection,
                // inserts nothing and returns 200.
                foreach (string nom in list)
                {
                    string sql = "INSERT INTO Support (name, enabled) VALUES (@name, @enabled)";
                    using var cmd = new NpgsqlCommand(sql, con);
                    
                    cmd.Parameters.AddWithValue("@name", nom);
                    // New supports always start enabled, which is what makes them visible to
                    // getListSupport.
                    cmd.Parameters.AddWithValue("@enabled", true);
                    
                    cmd.ExecuteNonQuery();
                    Console.WriteLine("Inserting Support Data Successfully");
                }

                con.Close();
				return Ok();
			}
			else
			{
				return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
			}
		}
		catch (NpgsqlException e)
		{
			// Only NpgsqlException is handled here; any other exception type leaves this method.
			Console.WriteLine(e.ToString());
			// The full exception text, including the database error message, goes back to the
			// client in the 400 body.
			return BadRequest(e.ToString());
		}
	}

    /// <summary>
    /// Désactivation des supports de la base de données
    /// </summary>
	[HttpPost("remove")]
	public IActionResult removeSupport([FromBody] List<int> list)
	{
		try
		{
			string token = (string)HttpContext.Request.Headers["Authorization"];

			User user = Frigg.Configuration.Routine.checkAuthorization(token);
			// Same rule as addSupport: only administrators may disable supports.
			if (user != null && user.role == RoleUser.ADMINISTRATEUR)
			{

				string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                using var con = new NpgsqlConnection(connectionString);
                
                Console.WriteLine("\nQuery data example:");
                Console.WriteLine("=========================================\n");

                con.Open();

                // Ids are bound as parameters one at a time; an id with no matching row updates
                // zero rows without error, and a repeated id is harmless, so the response is 200
                // either way.
                foreach (int id in list)
                {
                    // The row is kept and only flagged, so getSupportById can still return it
                    // afterwards.
                    string sql = "UPDATE Support SET enabled = FALSE WHERE id = @id;";
                    using var cmd = new NpgsqlCommand(sql, con);
                    
                    cmd.Parameters.AddWithValue("@id", id);
                    
                    cmd.ExecuteNonQuery();
                    Console.WriteLine("Inserting Support Data Successfully");
                }

                con.Close();
				return Ok();
			}
			else
			{
				return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
			}
		}
		catch (NpgsqlException e)
		{
			Console.WriteLine(e.ToString());
			return BadRequest(e.ToString());
		}
	}

    /// <summary>
    /// Récupère toutes les informations de la liste des supports
    /// </summary>
    /// <returns>Retourne les supports</returns>
    [ProducesResponseType(typeof(List<Support>), 200)]
    [HttpGet("getList")]
    public IActionResult getListSupport()
    {
        try
        {
            string token = (string)HttpContext.Request.Headers["Authorization"];

            User user = Frigg.Configuration.Routine.checkAuthorization(token);
            if (user != null)
            {
                // Reads are open to operators as well as administrators; any other role skips this
                // block and reaches the 401 below.
                if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                {
                    string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                    List<Support> supportList = new List<Support>();
                    
                    // Connection with Npgsql
                    using (var con = new NpgsqlConnection(connectionString))
                    {
                        Console.WriteLine("\nQuery data example:");
                        Console.WriteLine("=========================================\n");

                        con.Open();

                        // Only enabled rows are listed, so supports disabled through removeSupport
                        // disappear from this result.
                        string sql = "SELECT * FROM Support WHERE enabled = TRUE;";

                        using var cmd = new NpgsqlCommand(sql, con);
                        using NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                        while (reader.Read())
                        {
                            // The unboxing cast requires id to come back as a 32-bit integer, and
                            // a NULL name arrives as DBNull, which the as operator turns into a
                            // null string.
                            supportList.Add(new Support((int) reader["id"], reader["name"] as string));
                        }
                        Console.WriteLine("Inserting Prestation Data Successfully");
                        con.Close();
                        return Ok(supportList);
                    }
                }
            }

            // Reached both when the token resolves to no user and when the user's role is neither
            // administrator nor operator.
            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            
        }
        catch (NpgsqlException e)
        {
            Console.WriteLine(e.ToString());
            return BadRequest(e.ToString());
        }
    }

    /// <summary>
    /// Récupère toutes les informations du support par son id
    /// </summary>
    /// <returns>Retourne le support</returns>
    [ProducesResponseType(typeof(Support), 200)]
    [HttpGet("get")]
    public IActionResult getSupportById(int id)
    {
        try
        {
            string token = (string)HttpContext.Request.Headers["Authorization"];

            User user = Frigg.Configuration.Routine.checkAuthorization(token);
            if (user != null)
            {
                if (user.role == RoleUser.ADMINISTRATEUR || user.role == RoleUser.OPERATEUR)
                {
                    string connectionString = Frigg.Configuration.Configuration.getDataConnection();
                    List<Support> supportList = new List<Support>();
                    
                    // Connection with Npgsql
                    using (var con = new NpgsqlConnection(connectionString))
                    {
                        Console.WriteLine("\nQuery data example:");
                        Console.WriteLine("=========================================\n");

                        con.Open();

                        // Unlike the list query, this one does not filter on enabled, so a
                        // disabled support is still found by its id.
                        string sql = "SELECT * FROM Support WHERE id = @id;";

                        using var cmd = new NpgsqlCommand(sql, con);

                        // The id comes from the query string of the GET request and is bound as a
                        // parameter rather than concatenated into the SQL.
                        cmd.Parameters.AddWithValue("@id", id);

                        using NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                        while (reader.Read())
                        {
                            supportList.Add(new Support((int) reader["id"], reader["name"] as string));
                        }
                        Console.WriteLine("Inserting Prestation Data Successfully");
                        con.Close();
                        // Rows are collected into a list but only the first one read is returned;
                        // no row gives 404 instead of an empty 200.
                        return supportList.Count > 0 ? Ok(supportList[0]) : NotFound();
                    }
                }
            }

            return Unauthorized("L'utilisateur n'est pas reconnu !!! Vous devez vous reconnecter ou bien demander les droits.");
            
        }
        catch (NpgsqlException e)
        {
            Console.WriteLine(e.ToString());
            return BadRequest(e.ToString());
        }
    }
}
