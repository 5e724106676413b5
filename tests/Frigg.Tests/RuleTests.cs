/*
 * Checks the rules that apply across endpoints: refused tokens, refusals by role and by client,
 * not found for an unknown id, and the swagger endpoints. Requests reuse the bodies from
 * ChantierTests and ContractTests that succeed there, so any refusal here comes from the rule
 * being tested.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Frigg.Tests;

/// <summary>
/// The token and role rules that every job rests on, and the swagger document of Development mode.
/// </summary>
[Collection("api")]
public class RuleTests(Api api)
{
    [Fact]
    public async Task MissingUnknownAndExpiredTokensAreRefused()
    {
        foreach (var http in new[] { api.CreateClient(), api.Unknown(), api.As(1, hours: -1) })
        {
            // Every caller in the loop must get 401 with the same message in the body, whatever is
            // wrong with its token.
            var answer = await http.GetAsync("api/support/getList");
            Assert.Equal(HttpStatusCode.Unauthorized, answer.StatusCode);
            Assert.Contains("L'utilisateur n'est pas reconnu", await answer.Content.ReadAsStringAsync());
        }
    }

    [Fact]
    public async Task AnOperatorIsRefusedAnAdministratorWrite()
    {
        string name = Api.Unique("support");
        var answer = await api.As(2).PostAsJsonAsync("api/support/add", new[] { name });

        Assert.Equal(HttpStatusCode.Unauthorized, answer.StatusCode);
        Assert.Empty(api.Sql("SELECT id FROM Support WHERE name = @p0;", name));
    }

    [Fact]
    public async Task AClientUserIsRefusedAnotherClientsPrestationsAndWorksitesAndCannotAddAWorksite()
    {
        int own = api.AddClient(), other = api.AddClient();
        var client = api.As(3, own);

        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"api/prestation/getListByClient?id={other}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"api/chantier/getChantierByClient?id={other}")).StatusCode);

        string name = Api.Unique("site");
        var added = await client.PostAsJsonAsync("api/chantier/addChantier", ChantierTests.Worksite(name, own, 0, [], []));
        // The add still answers OK, so the refusal shows only in the database, where no row has
        // that name.
        Assert.Equal(HttpStatusCode.OK, added.StatusCode);
        Assert.Empty(api.Sql("SELECT id FROM Chantier WHERE name = @p0;", name));
    }

    [Fact]
    public async Task ContractsAreOpenToAClientUserOnlyWhenItsClientIsTheContractClient()
    {
        // A user of LyonClient gets the contract list, while a user of a freshly added client is
        // refused the add, and nothing is stored under its shop name.
        Assert.Equal(HttpStatusCode.OK, (await api.As(3, api.LyonClient).GetAsync("api/contract/getList")).StatusCode);

        string shop = Api.Unique("shop");
        var refused = await api.As(3, api.AddClient()).PostAsJsonAsync("api/contract/add", ContractTests.Contract(shop: shop));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Empty(api.Sql("SELECT id FROM Contrat_Minodex WHERE shop_name = @p0;", shop));
    }

    [Theory]
    [InlineData("api/client/get?id=")]
    [InlineData("api/config/get?idClient=")]
    [InlineData("api/support/get?id=")]
    [InlineData("api/prestation/get?id=")]
    [InlineData("api/contract/get?id=")]
    [InlineData("api/chantier/getChantierById?id=")]
    public async Task AnIdThatNoRowHasIsNotFound(string url)
    {
        // Id 0 is used because no row is expected to have it, and each read must answer 404 rather
        // than an empty body.
        Assert.Equal(HttpStatusCode.NotFound, (await api.As(1).GetAsync(url + 0)).StatusCode);
    }

    [Fact]
    public async Task DevelopmentModeServesSwagger()
    {
        var http = api.CreateClient();
        var document = await http.GetFromJsonAsync<JsonElement>("swagger/v1/swagger.json");

        // The count covers every path in the document, so adding or removing an endpoint changes
        // the expected 32.
        Assert.Equal(32, document.GetProperty("paths").EnumerateObject().Count());
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("swagger/index.html")).StatusCode);
    }
}
