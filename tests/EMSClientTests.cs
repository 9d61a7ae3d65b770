using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

/// <summary>
/// Each test runs EMSClient against a new EMS stand-in on a free loopback port, in json and in xml.
/// </summary>
public class EMSClientTests
{
    /// <summary>
    /// Binding port 0 lets the system pick an unused port, and stopping the probe frees it for the
    /// HttpListener. The trailing slash is needed because HttpListener prefixes must end with one,
    /// and the client appends endpoint names to it.
    /// </summary>
    private static string freeBaseUrl()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://localhost:" + port + "/ems/";
    }

    private static EMSClient startClient(string format)
    {
        string baseUrl = freeBaseUrl();
        // The server's listener starts before Start returns, so the client's first call queues
        // until the background loop accepts it.
        new EMSServer(baseUrl, "demo", "secret").Start();
        return new EMSClient(baseUrl, format);
    }

    private static Dictionary<string, object> product(string name, int price)
    {
        return new Dictionary<string, object> { { "name", name }, { "price", price } };
    }

    [Theory]
    [InlineData("json")]
    [InlineData("xml")]
    public void logInGivesSessionOrError(string format)
    {
        EMSClient client = startClient(format);
        EMSToken token = client.verifyLogin("demo", "secret");
        Assert.False(token.isError);
        Assert.Equal(32, token.SessionId.Length);
        Assert.Equal(token.SessionId, token.resultSet["sessionId"]);

        EMSToken refused = client.verifyLogin("demo", "wrong");
        Assert.True(refused.isError);
        Assert.Null(refused.SessionId);
        Assert.Equal("Invalid user name or password", refused.ErrorMessage);
    }

    [Theory]
    [InlineData("json")]
    [InlineData("xml")]
    public void createProductReturnsTheSentTypeWithProductId(string format)
    {
        EMSClient client = startClient(format);
        EMSToken token = client.verifyLogin("demo", "secret");

        Dictionary<string, object> created = client.createProduct(token, product("Pen", 10));
        // productId is compared as text, so the check holds whether the reply gives it as a number
        // or as a string.
        Assert.Equal("1", ((Dictionary<string, object>)created["product"])["productId"].ToString());

        XmlDocument xml = new XmlDocument();
        xml.LoadXml("<product><name>Ink</name><price>9</price></product>");
        Assert.Equal("2", client.createProduct(token, xml).SelectSingleNode("//product/productId").InnerText);

        DataSet dataSet = new DataSet();
        DataTable table = dataSet.Tables.Add("product");
        table.Columns.Add("name");
        table.Rows.Add("Pad");
        DataRow row = client.createProduct(token, dataSet).Tables["product"].Rows[0];
        Assert.Equal("Pad", row["name"]);
        Assert.Equal("3", row["productId"]);
    }

    [Theory]
    [InlineData("json")]
    [InlineData("xml")]
    public void searchFiltersAndSortsByNumber(string format)
    {
        EMSClient client = startClient(format);
        EMSToken token = client.verifyLogin("demo", "secret");
        // Prices are numbers, so compareValues sorts them numerically. As text, "10" would sort
        // before "9".
        client.createProduct(token, product("Blue pen", 10));
        client.createProduct(token, product("Ink", 5));
        client.createProduct(token, product("Red pen", 9));

        DataSet ascending = client.searchProducts<DataSet>(token, "PEN", "price", EMSSortOrder.asc);
        Assert.Equal(new[] { "Red pen", "Blue pen" },
            ascending.Tables["product"].Rows.Cast<DataRow>().Select(row => (string)row["name"]));

        // An empty search text matches every product, because IndexOf of "" is 0. Descending by
        // price gives 10, 9, 5.
        Dictionary<string, object> descending = client.searchProducts<Dictionary<string, object>>(token, "", "price", EMSSortOrder.desc);
        IEnumerable rows = (IEnumerable)((Dictionary<string, object>)descending["products"])["product"];
        Assert.Equal(new[] { "Blue pen", "Red pen", "Ink" },
            rows.Cast<Dictionary<string, object>>().Select(row => (string)row["name"]));

        string text = client.searchProducts<string>(token, "ink", "price", EMSSortOrder.asc);
        Assert.Equal(format == "json" ? "{\"products\":{\"product\":[{\"name\":\"Ink\",\"price\":5,\"productId\":2}]}}"
            : "<products><product><name>Ink</name><price>5</price><productId>2</productId></product></products>", text);
    }

    [Theory]
    [InlineData("json")]
    [InlineData("xml")]
    public void searchReplyThatIsAJsonArrayGivesOneRowEach(string format)
    {
        // The stand-in never replies with a bare array, so a listener here answers the one call with one.
        string baseUrl = freeBaseUrl();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        // Serves exactly one request and then ends, ignoring the path and the query.
        Task.Run(() =>
        {
            HttpListenerResponse response = listener.GetContext().Response;
            byte[] data = Encoding.UTF8.GetBytes("[{\"name\":\"Ink\"},{\"name\":\"Pen\"}]");
            response.ContentType = "application/json";
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        });
        // Token "s" is never checked here, because this listener has no sessions.
        DataSet found = new EMSClient(baseUrl, format).searchProducts<DataSet>(new EMSToken("s"), "", "name", EMSSortOrder.asc);
        listener.Stop();
        // The test expects the array's elements to become rows of a table named "item".
        Assert.Equal(new[] { "Ink", "Pen" }, found.Tables["item"].Rows.Cast<DataRow>().Select(row => (string)row["name"]));
    }

    [Theory]
    [InlineData("json")]
    [InlineData("xml")]
    public void closedSessionIsRefused(string format)
    {
        EMSClient client = startClient(format);
        EMSToken token = client.verifyLogin("demo", "secret");
        Assert.Equal("closed", client.closeSession<Dictionary<string, object>>(token)["status"]);
        Assert.Equal("Invalid session", client.searchProducts<XmlDocument>(token, "", "price", EMSSortOrder.asc)
            .SelectSingleNode("//errorMessage").InnerText);
    }
}
