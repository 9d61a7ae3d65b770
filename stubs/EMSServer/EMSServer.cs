// Stand-in for the EMS web service, for the tests and the example: an HttpListener that keeps
// sessions and products in memory and answers the four calls in JSON, or in XML under a .xml name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Serves verifyLogin, createProduct, searchProducts and closeSession under a prefix.
/// Usage: EMSServer.exe PREFIX USERNAME PASSWORD
/// </summary>
public class EMSServer
{
    private HttpListener listener = new HttpListener();
    private string userName;
    private string password;
    private HashSet<string> sessions = new HashSet<string>();
    private List<JObject> products = new List<JObject>();

    public EMSServer(string prefix, string userName, string password)
    {
        listener.Prefixes.Add(prefix);
        this.userName = userName;
        this.password = password;
    }

    public static void Main(string[] args)
    {
        new EMSServer(args[0], args[1], args[2]).Start();
        Console.WriteLine("EMS stand-in listening on " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// starts listening and answers the calls on a background thread
    /// </summary>
    public void Start()
    {
        listener.Start();
        Thread loop = new Thread(() =>
        {
            while (true)
            {
                handle(listener.GetContext());
            }
        });
        loop.IsBackground = true;
        loop.Start();
    }

    private void handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        string text = answer(Path.GetFileNameWithoutExtension(path), context.Request.QueryString, body).ToString(Formatting.None);
        string contentType = "application/json";
        if (path.EndsWith(".xml"))
        {
            text = JsonConvert.DeserializeXmlNode(text).OuterXml;
            contentType = "text/xml";
        }
        byte[] data = Encoding.UTF8.GetBytes(text);
        context.Response.ContentType = contentType + "; charset=utf-8";
        context.Response.ContentLength64 = data.Length;
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    private JObject answer(string call, NameValueCollection query, string body)
    {
        if (call == "verifyLogin")
        {
            JObject login = JObject.Parse(body);
            if ((string)login["userName"] != userName || (string)login["password"] != password)
            {
                return reply("errorMessage", "Invalid user name or password");
            }
            string sessionId = Guid.NewGuid().ToString("N");
            sessions.Add(sessionId);
            return reply("sessionId", sessionId);
        }
        if (!sessions.Contains(query["sessionId"] ?? ""))
        {
            return reply("errorMessage", "Invalid session");
        }
        if (call == "createProduct")
        {
            JObject product = JObject.Parse(body);
            // {"product":{…}} from an XmlDocument, {"NewDataSet":{"product":{…}}} from a DataSet
            while (product.Count == 1 && product.First.First is JObject)
            {
                product = (JObject)product.First.First;
            }
            product["productId"] = products.Count + 1;
            products.Add(product);
            return reply("product", product);
        }
        if (call == "searchProducts")
        {
            string searchText = query["searchText"] ?? "";
            string sortBy = query["sortBy"];
            Comparer<JToken> byValue = Comparer<JToken>.Create((a, b) => compareValues((string)a, (string)b));
            IEnumerable<JObject> found = products.Where(p => p.Properties().Any(
                field => field.Value.ToString().IndexOf(searchText, StringComparison.OrdinalIgnoreCase) > -1));
            found = query["sortOrder"] == "desc" ? found.OrderByDescending(p => p[sortBy], byValue) : found.OrderBy(p => p[sortBy], byValue);
            return reply("products", new JObject(new JProperty("product", new JArray(found))));
        }
        if (call == "closeSession")
        {
            sessions.Remove(query["sessionId"]);
            return reply("status", "closed");
        }
        return reply("errorMessage", "Unknown call " + call);
    }

    /// <summary>
    /// numbers compare as numbers, other values as text
    /// </summary>
    private static int compareValues(string a, string b)
    {
        double x, y;
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            return x.CompareTo(y);
        }
        return string.CompareOrdinal(a, b);
    }

    private static JObject reply(string name, object value)
    {
        return new JObject(new JProperty(name, value));
    }
}
