/*
 * Resolves a bearer token to a User. The token must exist, be unexpired, and match exactly one row
 * joined with its user and role. For the CLIENT role, a second query attaches the linked client
 * record. Null is returned for a null token, for zero or several matches, and after a logged
 * NpgsqlException. Each query opens a separate connection.
 */
using Frigg.Model;
using Frigg.Model.Enum;
using Npgsql;

namespace Frigg.Configuration;

public class Routine
{
    public static User checkAuthorization(string? token)
    {
        try
        {
            if (token != null)
            {
                // Replace removes every occurrence of "Bearer ", not only a leading one; a token
                // without the prefix passes through unchanged.
                token = token.Replace("Bearer ", "");
                string connectionString = Configuration.getDataConnection();
                List<User> listUsers = new List<User>();

                using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                {
                    Console.WriteLine("\nQuery data example:");
                    Console.WriteLine("=========================================\n");

                    connection.Open();
                    var sql =
                        "SELECT * FROM Token INNER JOIN Utilisateur ON Token.id_user = Utilisateur.id INNER JOIN RoleUser ON Utilisateur.id_role = RoleUser.id WHERE" +
                        " Token.token = @token AND Token.expires >= @expires;";

                    using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@token", token);
                        // Expiry is compared with local DateTime.Now, and the >= test means a
                        // token whose expires equals the current time still passes.
                        command.Parameters.AddWithValue("@expires", DateTime.Now);

                        Console.WriteLine("Check Token Data Successfully");
                        NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);
                        while (reader.Read())
                        {
                            User user = new User(reader);
                            // The id is set from Token.id_user because SELECT * over the join
                            // returns an id column from each of the three tables.
                            user.id = (int)reader["id_user"];
                            user.expire = (DateTime)reader["expires"];
                            listUsers.Add(user);
                        }

                        command.Dispose();
                    }

                    connection.Close();
                }

                // Two or more matching rows count as failure and fall through to return null, just
                // like no match.
                if (listUsers.Count == 1)
                {
                    User user = listUsers[0];
                    // The stored token is the stripped value, without the "Bearer " prefix.
                    user.token = token;

                    if (user.role == RoleUser.CLIENT)
                    {
                        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
                        {
                            Console.WriteLine("\nQuery data example:");
                            Console.WriteLine("=========================================\n");

                            connection.Open();
                            var sql =
                                "SELECT * FROM Client INNER JOIN Client_Utilisateur ON Client.id = Client_Utilisateur.id_client WHERE " +
                                "Client_Utilisateur.id_user = @id;";

                            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                            {
                                command.Parameters.AddWithValue("@id", user.id);

                                Console.WriteLine("Check Token Data Successfully");
                                NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.Default);
                                while (reader.Read())
                                {
                                    // With several linked clients the last row read wins; with
                                    // none, client is left unset.
                                    user.client = new Client(reader);
                                }

                                command.Dispose();
                            }

                            connection.Close();
                        }
                    }

                    return user;
                }
            }
            else
            {
                return null;
            }
        }
        catch (NpgsqlException e)
        {
            // Only NpgsqlException is caught here; other errors, such as a failed cast, propagate
            // to the caller.
            Console.WriteLine(e.ToString());
        }

        // Reached when the match was not unique or after a caught database error.
        return null;
    }
}
