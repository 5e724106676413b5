/*
 * Static helpers for database access. Each one opens its own Npgsql connection from
 * Configuration.getDataConnection(), runs one parameterised statement and closes the connection.
 * No state is shared between calls and no transaction spans them, so each statement commits on its
 * own. The name lookups return an id from TypeStatut or TypePhoto. insertNewChantier has the
 * chantier build its own insert command and reads back an id, and the photo, prestation and
 * surface inserts take a chantier id as their first argument.
 */
using Frigg.Model;
using Frigg.Model.Interface;
using Npgsql;

namespace Frigg.Configuration;

public class BDDCommunication
{
    public static void insertGeneric()
    {
    }

    /// <summary>
    /// Returns -1 when no TypeStatut row matches; if several rows match, the id of the last row
    /// read is kept.
    /// </summary>
    public static int getTypeStatutByName(StatutChantier name)
    {
        int result = -1;
        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();
        var sql = "SELECT * FROM TypeStatut WHERE name = @name";
        NpgsqlCommand command = new NpgsqlCommand(sql, conn);
        command.Parameters.AddWithValue("@name", name);
        NpgsqlDataReader read = command.ExecuteReader(System.Data.CommandBehavior.Default);
        while (read.Read())
        {
            // The cast requires the id column to come back as a 32-bit integer; any other type
            // throws InvalidCastException.
            result = (int)read["id"];
        }

        read.Close();
        command.Dispose();
        conn.Close();
        return result;
    }

    /// <summary>
    /// The command built by chantier must yield rows with an id column, otherwise reading
    /// reader["id"] throws; with no rows, -1 is returned.
    /// </summary>
    public static int insertNewChantier(IInsertChantier chantier, int idStatut)
    {
        int result = -1;

        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        // The command is created on the connection opened here, so it must run before
        // conn.Close().
        NpgsqlCommand commandChantier = chantier.generateCommandInsert(conn, idStatut);

        NpgsqlDataReader reader = commandChantier.ExecuteReader(System.Data.CommandBehavior.Default);
        while (reader.Read())
        {
            result = (int)reader["id"];
        }

        reader.Close();
        commandChantier.Dispose();
        conn.Close();

        return result;
    }

    public static int updateChantier(Chantier chantier, int idStatut)
    {
        int result = -1;

        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        // Chantier.updateChantier builds the statement for the given status id; the affected-row
        // count from ExecuteNonQuery is not read.
        NpgsqlCommand commandUpdate = chantier.updateChantier(conn, idStatut);

        commandUpdate.ExecuteNonQuery();

        commandUpdate.Dispose();
        conn.Close();

        return result;
    }

    /// <summary>
    /// Same lookup as getTypeStatutByName but on TypePhoto with a plain string name; -1 means no
    /// match.
    /// </summary>
    public static int getTypePhotoByName(string name)
    {
        int result = -1;

        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        var sql = "SELECT * FROM TypePhoto WHERE name = @name";
        NpgsqlCommand command = new NpgsqlCommand(sql, conn);
        command.Parameters.AddWithValue("@name", name);
        NpgsqlDataReader read = command.ExecuteReader(System.Data.CommandBehavior.Default);
        while (read.Read())
        {
            result = (int)read["id"];
        }

        read.Close();
        command.Dispose();
        conn.Close();

        return result;
    }

    /// <summary>
    /// idTypePhoto is written to the type column; nothing is returned, and database errors surface
    /// as exceptions from ExecuteNonQuery.
    /// </summary>
    public static void insertPhoto(int idChantier, string path, int idTypePhoto)
    {
        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        var sql =
            "INSERT INTO photo (type, path_file, id_chantier) VALUES (@type, @path, @idChantier);";
        NpgsqlCommand command = new NpgsqlCommand(sql, conn);
        command.Parameters.AddWithValue("@type", idTypePhoto);
        command.Parameters.AddWithValue("@path", path);
        command.Parameters.AddWithValue("@idChantier", idChantier);
        command.ExecuteNonQuery();

        command.Dispose();
        conn.Close();
    }

    /// <summary>
    /// Adds one link row between a chantier and a prestation.
    /// </summary>
    public static void insertChantierPrestation(int idChantier, int idPrestation)
    {
        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        var sql =
            "INSERT INTO Chantier_Prestation (id_chantier, id_prestation) VALUES (@idChantier, @idPrestation);";
        NpgsqlCommand command = new NpgsqlCommand(sql, conn);
        command.Parameters.AddWithValue("@idChantier", idChantier);
        command.Parameters.AddWithValue("@idPrestation", idPrestation);
        command.ExecuteNonQuery();

        command.Dispose();
        conn.Close();
    }

    /// <summary>
    /// The idSupport argument is stored in the id_nature_surface column.
    /// </summary>
    public static void insertChantierSupport(int idChantier, int idSupport)
    {
        using NpgsqlConnection conn = new NpgsqlConnection(Configuration.getDataConnection());
        conn.Open();

        var sql =
            "INSERT INTO Chantier_Naturesurface (id_chantier, id_nature_surface) VALUES (@idChantier, @idSupport);";
        NpgsqlCommand command = new NpgsqlCommand(sql, conn);
        command.Parameters.AddWithValue("@idChantier", idChantier);
        command.Parameters.AddWithValue("@idSupport", idSupport);
        command.ExecuteNonQuery();

        command.Dispose();
        conn.Close();
    }
}
