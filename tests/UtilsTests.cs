using System.Collections.Generic;
using Xunit;

public class UtilsTests
{
    // Catalogue values are read along a path of keys; a missing key gives the caller's default.
    [Fact]
    public void ReadsCatalogueValuesAlongAPath()
    {
        var data = new JSONObject("{\"data\":{\"C\":{\"v\":2.7,\"on\":1,\"name\":\"fuel\"}}}");

        Assert.Equal(2, Utils.GetInt(data, new List<string> { "data", "C", "v" }, 0));
        Assert.True(Utils.GetBool(data, new List<string> { "data", "C", "on" }));
        Assert.Equal("fuel", Utils.GetString(data, new List<string> { "data", "C", "name" }));
        Assert.Equal(5, Utils.GetInt(data, new List<string> { "data", "X", "v" }, 5));
        Assert.Null(Utils.GetObject(null, new List<string> { "data" }));
    }
}
