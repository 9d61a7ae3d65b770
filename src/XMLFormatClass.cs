using System;
using System.Data;
using System.IO;
using System.Net;
using System.Xml;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

class XMLFormatClass<T>
{
    /// <summary>
    /// method takes the web response and returns it as Dictionary, string, DataSet or XmlDocument
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    public T formatResponse(WebResponse httpResponse)
    {
        // Dispatch goes by the short type name, so any type whose name matches, whatever its
        // namespace, takes that branch.
        Type type = typeof(T);
        string typeName = type.Name.ToUpper();

        if (typeName.IndexOf("DICTIONARY") > -1)
        {
            return (T)getDictionaryObjectFromResponse(httpResponse);
        }
        else if (typeName.Equals("STRING"))
        {
            return (T)getResponseTextFromResponse(httpResponse);

        }
        else if (typeName.Equals("DATASET"))
        {
            return (T)getDataSetFromResponse(httpResponse);
        }
        else if (typeName.Equals("XMLDOCUMENT"))
        {
            return (T)getXMLFromResponse(httpResponse);
        }
        else
        {
            // Any other T also gets an XmlDocument, so the cast throws InvalidCastException unless
            // T can hold an XmlDocument.
            return (T)getXMLFromResponse(httpResponse);
        }


    }
    /// <summary>
    /// takes the instance of the current parameterized class and converts it into Json
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public string getJsonString(T obj)
    {
        Type type = typeof(T);
        string typeName = type.Name.ToUpper();
        // Matches generic names such as Dictionary`2, so any dictionary type, whatever its type
        // arguments, takes this branch.
        if (typeName.IndexOf("DICTIONARY") > -1)
        {
            return getJsonFromDictionary(obj);
        }
        else if (typeName.Equals("STRING"))
        {
            return obj.ToString();
        }
        else if (typeName.Equals("DATASET"))
        {
            return getJsonFromDataSet(obj);
        }
        else if (typeName.Equals("XMLDOCUMENT"))
        {
            return getJsonFromXML(obj);
        }
        else
        {
            // Types it does not recognize give an empty string rather than an error.
            return "";
        }
    }


    /// <summary>
    /// method takes the web response object and converts it into an object of type T
    /// (e.g. for Dictionary<String,String> T is Dictionary<String,String>).
    /// If the content type shows JSON the response is first converted into XML,
    /// otherwise the response text is loaded as XML
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    private object getDictionaryObjectFromResponse(WebResponse httpResponse)
    {
        XmlDocument xdoc;
        // The check is case sensitive on the header, so a content type written with capitals is
        // parsed as XML.
        if (httpResponse.ContentType.Contains("json"))
        {
            xdoc = (XmlDocument)getXMLFromJson(httpResponse);
        }
        else
        {
            string responseText = (String)getResponseTextFromResponse(httpResponse);
            xdoc = new XmlDocument();
            // A null resolver stops LoadXml from fetching external DTDs or entities named in the
            // reply.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(responseText);
        }

        JavaScriptSerializer json = new JavaScriptSerializer();
        // The XML is turned back into JSON so JavaScriptSerializer can fill T; the root element's
        // name becomes the single top-level key.
        string xmlString = JsonConvert.SerializeXmlNode(xdoc.DocumentElement);
        T deserilizedTypeObject = json.Deserialize<T>(xmlString);
        return deserilizedTypeObject;
    }
    /// <summary>
    /// the method consumes the web response and returns the same in XMLDocument type
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    private object getXMLFromResponse(WebResponse httpResponse)
    {
        if (httpResponse.ContentType.Contains("json"))
        {
            return getXMLFromJson(httpResponse);
        }
        else
        {
            string responseText = (String)getResponseTextFromResponse(httpResponse);
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(responseText);
            return xdoc;

        }
    }
    /// <summary>
    /// returns the web response as dataset
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    private object getDataSetFromResponse(WebResponse httpResponse)
    {
        XmlDocument xdoc;
        if (httpResponse.ContentType.Contains("json"))
        {
            xdoc = (XmlDocument)getXMLFromJson(httpResponse);
        }
        else
        {
            string responseText = (String)getResponseTextFromResponse(httpResponse);
            xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(responseText);

        }
        // DataSet.ReadXml infers tables from the element structure, so repeated child elements
        // become rows of one table.
        XmlNodeReader nodeReader = new XmlNodeReader(xdoc);
        DataSet ds = new DataSet();
        ds.ReadXml(nodeReader);
        return ds;
    }
    /// <summary>
    /// returns the web response as string
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    private object getResponseTextFromResponse(WebResponse httpResponse)
    {
        // The response stream can be read only once, so each WebResponse can be formatted only
        // once.
        StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
        string responseText = sr.ReadToEnd();
        sr.Close();
        return responseText;
    }

    private string getJsonFromDictionary(T dicObject)
    {
        string formattedResponse;
        JavaScriptSerializer js1 = new JavaScriptSerializer();
        formattedResponse = js1.Serialize(dicObject);
        return formattedResponse;
    }
    private string getJsonFromDataSet(T ds)
    {
        // ChangeType to T returns the object unchanged here, so this is in effect a direct cast to
        // DataSet.
        DataSet ds1 = (DataSet)Convert.ChangeType(ds, typeof(T));
        XmlDocument xdoc = new System.Xml.XmlDocument();
        System.IO.StringWriter xmlSW = new System.IO.StringWriter();
        System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(xmlSW);
        // Without the schema only the data is written, so the JSON has row values and no column
        // types.
        ds1.WriteXml(xtw, XmlWriteMode.IgnoreSchema);
        string xmlString = xmlSW.ToString();
        xtw.Close();
        xmlSW.Close();
        xdoc.LoadXml(xmlString);
        string jsonText = JsonConvert.SerializeXmlNode(xdoc.DocumentElement);
        return jsonText;
    }
    private string getJsonFromXML(T xmlDoc)
    {
        XmlDocument xdoc = (XmlDocument)Convert.ChangeType(xmlDoc, typeof(T));
        string jsonText = JsonConvert.SerializeXmlNode(xdoc.DocumentElement);
        return jsonText;
    }
    private object getXMLFromJson(WebResponse httpResponse)
    {
        string responseText = (String)getJsonFromResponse(httpResponse);
        // Wrapping gives one root named items, which XML needs; a bare JSON array or several
        // top-level keys would fail without it. A bare array is first wrapped as {item:[...]}, so
        // [1,2] becomes {items:{item:[1,2]}}, which gives two item elements under items.
        if (responseText.TrimStart().StartsWith("["))
        {
            responseText = "{item:" + responseText + "}";
        }
        responseText = "{items:" + responseText + "}";
        // With no root name given, the single items property becomes the document element.
        XmlDocument xdoc = JsonConvert.DeserializeXmlNode(responseText);
        return xdoc;
    }
    private object getJsonFromResponse(WebResponse httpResponse)
    {
        StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
        string formattedResponse = sr.ReadToEnd();
        sr.Close();
        return formattedResponse;
    }
}
