using System.Net.Http.Headers;
using System.Text.Json;
using Frigg.Configuration;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Frigg.Tests;

/// <summary>
/// The real service in Development mode over the database that db/setup.sh made, with a files
/// folder of its own and a client of its own as the contract client (Parameters:idLyon). Tests
/// write their own rows.
/// </summary>
public class Api : WebApplicationFactory<Routine>
{
    public readonly string Files = Directory.CreateTempSubdirectory("frigg").FullName;
    public readonly string Connection;
    public readonly int LyonClient;

    public Api()
    {
        Configuration.Configuration.init(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build());
        // A connection string of the tests' own, so that the service's connections don't come
        // from a pool opened before its start registers the StatutChantier mapping.
        Connection = Configuration.Configuration.getDataConnection() + ";Application Name=Frigg.Tests";
        LyonClient = AddClient();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        builder.UseSetting("Parameters:idLyon", LyonClient.ToString());
        builder.UseSetting("Parameters:pathPhoto", Path.Combine(Files, "photos"));
        builder.UseSetting("Parameters:pathContrat", Path.Combine(Files, "contrats"));
    }

    /// <summary>
    /// Runs the SQL with the values as @p0, @p1, … and returns the first column of each row.
    /// </summary>
    public List<object> Sql(string sql, params object[] values)
    {
        using var connection = new NpgsqlConnection(Connection);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        for (int i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue("@p" + i, values[i]);
        using var reader = command.ExecuteReader();
        var result = new List<object>();
        while (reader.Read())
            result.Add(reader[0]);
        return result;
    }

    public int AddClient(string dataBase = "") => (int)Sql(
        "INSERT INTO Client (name, raison_social, numero_address, address, address2, code, city, country, latitude, longitude, data_base, detection, enabled, date_creation, configuration_filtre, config_photo) " +
        "VALUES (@p0, 'SA', '1', 'rue', '', '69000', 'Lyon', 'France', 45.75, 4.85, @p1, TRUE, TRUE, now(), '', '[]') RETURNING id;",
        Unique("client"), dataBase)[0];

    /// <summary>
    /// A row of Support or Prestation, which hold a name and an enabled flag.
    /// </summary>
    public int AddNamed(string table, bool enabled = true) =>
        (int)Sql($"INSERT INTO {table} (name, enabled) VALUES (@p0, @p1) RETURNING id;", Unique(table), enabled)[0];

    /// <summary>
    /// A caller with a user of this role (1 administrator, 2 operator, 3 client) and a token that
    /// expires after the given hours; a client user is linked to the client.
    /// </summary>
    public HttpClient As(int role, int? client = null, double hours = 1)
    {
        int user = (int)Sql("INSERT INTO Utilisateur (email, name, forname, sexe, mobile, id_role) VALUES (@p0, 'Name', 'Forname', 'M.', '0600000000', @p1) RETURNING id;",
            Unique("user") + "@mail.example", role)[0];
        if (client != null)
            Sql("INSERT INTO Client_Utilisateur (id_client, id_user) VALUES (@p0, @p1);", client, user);
        string token = Unique("token");
        Sql("INSERT INTO Token (token, id_user, expires) VALUES (@p0, @p1, @p2);", token, user, DateTime.Now.AddHours(hours));
        var http = CreateClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return http;
    }

    /// <summary>
    /// A number that no row has taken yet, from the sequence of the table's ids.
    /// </summary>
    public int NewId(string table) => (int)(long)Sql($"SELECT nextval('{table}_id_seq');")[0];

    /// <summary>
    /// A caller whose token is in no row.
    /// </summary>
    public HttpClient Unknown()
    {
        var http = CreateClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Unique("unknown"));
        return http;
    }

    /// <summary>
    /// The ids of a JSON list.
    /// </summary>
    public static List<int> Ids(JsonElement list) => list.EnumerateArray().Select(e => e.GetProperty("id").GetInt32()).ToList();

    public static string Unique(string name) => name + Guid.NewGuid().ToString("N");
}

[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<Api>
{
}
