/*
 * Checks how prestations are linked to clients through Client_Prestation and what removal does to
 * those links. Link writes link rows straight with SQL, and Linked reads one client's links sorted
 * by id. The endpoints are therefore judged only by the rows they leave, or the ids they list.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class PrestationTests(Api api)
{
    int Prestation() => api.AddNamed("Prestation");

    void Link(int client, params int[] prestations)
    {
        foreach (int prestation in prestations)
            api.Sql("INSERT INTO Client_Prestation (id_client, id_prestation) VALUES (@p0, @p1);", client, prestation);
    }

    List<object> Linked(int client) => api.Sql("SELECT id_prestation FROM Client_Prestation WHERE id_client = @p0 ORDER BY 1;", client);

    [Fact]
    public async Task AddToClientLinksEachPrestation()
    {
        int client = api.AddClient(), first = Prestation(), second = Prestation();
        var answer = await api.As(1).PostAsJsonAsync("api/prestation/addToClient", new { idClient = client, idPrestation = new[] { first, second } });

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        // Linked sorts by id and first was created before second, so the expected order assumes
        // ids grow with creation.
        Assert.Equal([first, second], Linked(client));
    }

    [Fact]
    public async Task RemoveToClientUnlinksTheGivenPrestations()
    {
        int client = api.AddClient(), first = Prestation(), second = Prestation(), kept = Prestation();
        Link(client, first, second, kept);
        var answer = await api.As(1).PostAsJsonAsync("api/prestation/removeToClient", new { idClient = client, idPrestation = new[] { first, second } });

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Equal([kept], Linked(client));
    }

    [Fact]
    public async Task RemoveUnlinksFromEveryClientAndDisables()
    {
        int client = api.AddClient(), other = api.AddClient(), first = Prestation(), second = Prestation();
        Link(client, first, second);
        // other shares only first, so removal must clear the links of every client holding either
        // prestation, not just one client's.
        Link(other, first);
        var answer = await api.As(1).PostAsJsonAsync("api/prestation/remove", new[] { first, second });

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Empty(Linked(client));
        Assert.Empty(Linked(other));
        Assert.Equal([false, false], api.Sql("SELECT enabled FROM Prestation WHERE id = ANY(@p0);", new[] { first, second }));
    }

    [Fact]
    public async Task GetListByClientGivesTheClientsPrestationsToItsOwnUser()
    {
        int client = api.AddClient(), first = Prestation(), second = Prestation();
        Link(client, first, second);
        // A second client with its own linked prestation shows that the list is filtered by client
        // rather than giving every linked prestation.
        Link(api.AddClient(), Prestation());

        var list = await api.As(3, client).GetFromJsonAsync<JsonElement>($"api/prestation/getListByClient?id={client}");

        Assert.Equal([first, second], Api.Ids(list).Order());
    }
}
