/*
 * Checks the client endpoints: add, the enabled list, get (also reached through api/config/get),
 * modify and remove. Clients are mostly created with AddClient and changed or read back with SQL.
 * The list endpoint is used to confirm that a disabled or removed client no longer appears.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class ClientTests(Api api)
{
    /// <summary>
    /// Keeps only the ids from the enabled list, for the checks that a client has dropped out of
    /// it.
    /// </summary>
    async Task<List<int>> ListedClients() => Api.Ids(await api.As(2).GetFromJsonAsync<JsonElement>("api/client/getList"));

    [Fact]
    public async Task AddStoresTheClientWithItsPhotoLimitsAsJson()
    {
        string name = Api.Unique("client");
        var answer = await api.As(1).PostAsJsonAsync("api/client/add", new
        {
            name, raisonSocial = "SA", numeroAddress = "1", address = "rue A", address2 = "", codeZip = "69000", city = "Lyon",
            lat = 45.7, lng = 4.8, configuration = "filter", dataBase = "", detection = true,
            configPhoto = new[] { new { type = "detection", min = 1, max = 3 }, new { type = "after", min = 0, max = 2 } },
        });

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // The photo limits are stored as JSON text with each type written with a capital first
        // letter, so detection becomes Detection and after becomes After.
        Assert.Equal(["Lyon|45.7|[{\"type\":\"Detection\",\"min\":1,\"max\":3},{\"type\":\"After\",\"min\":0,\"max\":2}]"],
            api.Sql("SELECT city || '|' || latitude || '|' || config_photo FROM Client WHERE name = @p0 AND enabled;", name));
    }

    [Fact]
    public async Task GetListGivesTheEnabledClientsInShortForm()
    {
        int enabled = api.AddClient(), disabled = api.AddClient();
        api.Sql("UPDATE Client SET enabled = FALSE WHERE id = @p0;", disabled);

        var client = (await api.As(2).GetFromJsonAsync<JsonElement>("api/client/getList"))
            .EnumerateArray().Single(c => c.GetProperty("id").GetInt32() == enabled);

        // The expected address 1 rue, with its trailing space, and latitude 45.75 are the values
        // of the row AddClient writes, as given in the list's short form.
        Assert.Equal("1 rue ", client.GetProperty("address").GetString());
        Assert.Equal(45.75, client.GetProperty("lat").GetDouble());
        Assert.DoesNotContain(disabled, await ListedClients());
    }

    [Theory]
    [InlineData("api/client/get?id=")]
    [InlineData("api/config/get?idClient=")]
    public async Task GetGivesTheClientWithItsUsers(string url)
    {
        int client = api.AddClient();
        api.As(3, client);
        api.As(3, client);

        // Both URL forms must answer with the same shape: the client id plus its utilisateurs
        // list.
        var answer = await api.As(2).GetFromJsonAsync<JsonElement>(url + client);

        Assert.Equal(client, answer.GetProperty("id").GetInt32());
        Assert.Equal(["client", "client"], answer.GetProperty("utilisateurs").EnumerateArray().Select(u => u.GetProperty("role").GetString()));
    }

    [Fact]
    public async Task ModifyRewritesTheClient()
    {
        int id = api.AddClient();
        string name = Api.Unique("renamed");
        var answer = await api.As(1).PostAsJsonAsync("api/client/modify", new
        {
            id, name, raisonSocial = "SB", numeroAddress = "9", address = "rue Z", address2 = "", codeZip = "75000", city = "Paris",
            country = "France", lat = 48.85, lng = 2.35, configPhoto = Array.Empty<object>(), configuration = "", dataBase = "",
            detection = false, enabled = true, dateCreation = DateTime.Now,
        });

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([name + "|Paris|48.85"], api.Sql("SELECT name || '|' || city || '|' || latitude FROM Client WHERE id = @p0;", id));
    }

    [Fact]
    public async Task RemoveDisablesTheClientAndItsUsersAndDropsTheirLinks()
    {
        int client = api.AddClient();
        api.As(3, client);
        api.As(3, client);
        api.Sql("INSERT INTO Client_Prestation (id_client, id_prestation) VALUES (@p0, 1);", client);
        // The user ids are captured before removal, because removal deletes the Client_Utilisateur
        // rows they are read from.
        var users = api.Sql("SELECT id_user FROM Client_Utilisateur WHERE id_client = @p0;", client);

        var answer = await api.As(1).GetAsync($"api/client/remove?id={client}");

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([false], api.Sql("SELECT enabled FROM Client WHERE id = @p0;", client));
        // Sql gives boxed values, so they are cast to an int array for the ANY parameter.
        Assert.Equal([false, false], api.Sql("SELECT enabled FROM Utilisateur WHERE id = ANY(@p0);", users.Cast<int>().ToArray()));
        Assert.Empty(api.Sql("SELECT id_user FROM Client_Utilisateur WHERE id_client = @p0;", client));
        Assert.Empty(api.Sql("SELECT id_prestation FROM Client_Prestation WHERE id_client = @p0;", client));
        Assert.DoesNotContain(client, await ListedClients());
    }
}
