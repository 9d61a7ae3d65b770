using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// Calls the EMS web service: log in, create and search products, close the session.
/// Replies come back as Dictionary, string, DataSet or XmlDocument.
/// </summary>
public class EMSClient
{
    private string baseUrl;
    private string format;

    /// <summary>
    /// baseUrl is where the endpoint names start; format is "json" or "xml", the endpoints' extension
    /// </summary>
    /// <param name="baseUrl"></param>
    /// <param name="format"></param>
    public EMSClient(string baseUrl, string format)
    {
        this.baseUrl = baseUrl;
        this.format = format;
    }

    /// <summary>
    /// logs in; a refused log-in gives a token with isError and the service's ErrorMessage
    /// </summary>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public EMSToken verifyLogin(string userName, string password)
    {
        Dictionary<string, object> credentials = new Dictionary<string, object>();
        credentials.Add("userName", userName);
        credentials.Add("password", password);
        Dictionary<string, object> reply = request(EMSURLConstants.VERIFY_LOGIN_URL, "", HttpMethod.POST, credentials);
        EMSToken token;
        if (reply.ContainsKey("sessionId"))
        {
            token = new EMSToken((string)reply["sessionId"]);
        }
        else
        {
            token = new EMSToken();
            token.isError = true;
            token.ErrorMessage = (string)reply["errorMessage"];
        }
        token.resultSet = reply;
        return token;
    }

    /// <summary>
    /// sends the product and returns the reply as the same type T
    /// </summary>
    /// <param name="token"></param>
    /// <param name="product"></param>
    /// <returns></returns>
    public T createProduct<T>(EMSToken token, T product)
    {
        return request(EMSURLConstants.CREATE_PRODUCT_URL, sessionQuery(token), HttpMethod.POST, product);
    }

    /// <summary>
    /// searches the products for searchText, sorted by the field sortBy in sortOrder
    /// </summary>
    /// <param name="token"></param>
    /// <param name="searchText"></param>
    /// <param name="sortBy"></param>
    /// <param name="sortOrder"></param>
    /// <returns></returns>
    public T searchProducts<T>(EMSToken token, string searchText, string sortBy, EMSSortOrder sortOrder)
    {
        string query = sessionQuery(token) + "&searchText=" + Uri.EscapeDataString(searchText)
            + "&sortBy=" + Uri.EscapeDataString(sortBy) + "&sortOrder=" + sortOrder;
        return request(EMSURLConstants.SEARCH_PRODUCT_URL, query, HttpMethod.GET, default(T));
    }

    /// <summary>
    /// ends the session of the token
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public T closeSession<T>(EMSToken token)
    {
        return request(EMSURLConstants.CLOSESESSION_URL, sessionQuery(token), HttpMethod.GET, default(T));
    }

    private string sessionQuery(EMSToken token)
    {
        return "?sessionId=" + Uri.EscapeDataString(token.SessionId);
    }

    /// <summary>
    /// makes one call: a POST sends body as JSON; the reply is formatted as T from the chosen format
    /// </summary>
    /// <param name="url"></param>
    /// <param name="query"></param>
    /// <param name="method"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    private T request<T>(string url, string query, HttpMethod method, T body)
    {
        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(baseUrl + url.Replace(".json", "." + format) + query);
        httpRequest.Method = method.ToString();
        if (method == HttpMethod.POST)
        {
            byte[] data = Encoding.UTF8.GetBytes(new JsonFormatClass<T>().getJsonString(body));
            httpRequest.ContentType = "application/json";
            httpRequest.ContentLength = data.Length;
            using (Stream requestStream = httpRequest.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }
        }
        using (WebResponse httpResponse = httpRequest.GetResponse())
        {
            if (format == "xml")
            {
                return new XMLFormatClass<T>().formatResponse(httpResponse);
            }
            return new JsonFormatClass<T>().formatResponse(httpResponse);
        }
    }
}
