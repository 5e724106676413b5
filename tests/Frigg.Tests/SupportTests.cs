using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace Frigg.Tests;

[Collection("api")]
public class SupportTests(Api api)
{
    [Fact]
    public async Task AddThenListSupports()
    {
        var admin = api.As(1);
        string[] names = [Api.Unique("wood"), Api.Unique("stone")];

        var added = await admin.PostAsJsonAsync("api/support/add", names);
        Assert.Equal(HttpStatusCode.OK, added.StatusCode);

        var list = await admin.GetFromJsonAsync<List<Model.Support>>("api/support/getList");
        Assert.Equal(names, list!.Select(s => s.name).Where(names.Contains));
        Assert.Equal(HttpStatusCode.Unauthorized, (await api.CreateClient().GetAsync("api/support/getList")).StatusCode);
    }
}
