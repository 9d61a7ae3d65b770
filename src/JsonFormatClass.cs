using System;
using System.Data;
using System.IO;
using System.Net;
using System.Xml;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

class JsonFormatClass<T>
{
    /// <summary>
    /// method takes the web response and returns it as Dictionary, string, DataSet or XmlDocument
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    public T formatResponse(WebResponse httpResponse)
    {
        Type type = typeof(T);
        string typeName = type.Name.ToUpper();
        if (typeName.IndexOf("DICTIONARY") > -1)
        {
            // Unlike XMLFormatClass, this branch deserializes the reply text straight into T with
            // no XML round trip.
            return (T)getDictionaryObjectFromJson(httpResponse);
        }
        else if (typeName.Equals("STRING"))
        {
            return (T)getJsonFromResponse(httpResponse);

        }
        else if (typeName.Equals("DATASET"))
        {
            return (T)getDataSetFromJson(httpResponse);
        }
        else if (typeName.Equals("XMLDOCUMENT"))
        {
            return (T)getXMLFromJson(httpResponse);
        }
        else
        {
            // Any other T also gets an XmlDocument, so the cast throws InvalidCastException unless
            // T can hold an XmlDocument.
            return (T)getXMLFromJson(httpResponse);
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
        if (typeName.IndexOf("DICTIONARY") > -1)
        {
            return getJsonFromDictionary(obj);
        }
        else if (typeName.Equals("STRING"))
        {
            // ToString on a null string argument throws NullReferenceException.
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
    /// method takes the JSON web response and deserializes it into an object of type T
    /// (e.g. for Dictionary<String,String> T is Dictionary<String,String>)
    /// </summary>
    /// <param name="httpResponse"></param>
    /// <returns></returns>
    private object getDictionaryObjectFromJson(WebResponse httpResponse)
    {
        string responseText = (String)getJsonFromResponse(httpResponse);
        JavaScriptSerializer json = new JavaScriptSerializer();
        // The reply must be JSON whose shape fits T, or Deserialize throws.
        T deserilizedTypeObject = json.Deserialize<T>(responseText);
        return deserilizedTypeObject;
    }
    private object getXMLFromJson(WebResponse httpResponse)
    {
        string responseText = (String)getJsonFromResponse(httpResponse);
        // Wrapping gives one root named items, which XML needs; without it a bare array or several
        // top-level keys fail. Example: {"a":1} becomes {items:{"a":1}}, which gives
        // <items><a>1</a></items>. A bare array is first wrapped as {item:[...]}, so that its entries
        // become item elements under that root: [1,2] gives <items><item>1</item><item>2</item></items>.
        if (responseText.TrimStart().StartsWith("["))
        {
            responseText = "{item:" + responseText + "}";
        }
        responseText = "{items:" + responseText + "}";
        XmlDocument xdoc = JsonConvert.DeserializeXmlNode(responseText);
        return xdoc;
    }
    private object getDataSetFromJson(WebResponse httpResponse)
    {
        XmlDocument xdoc = (XmlDocument)getXMLFromJson(httpResponse);
        XmlNodeReader nodeReader = new XmlNodeReader(xdoc);
        DataSet ds = new DataSet();
        // Table and column layout is inferred from the items element tree built from the JSON.
        ds.ReadXml(nodeReader);
        return ds;
    }
    private object getJsonFromResponse(WebResponse httpResponse)
    {
        // Reads the whole body at once; the response stream cannot be read a second time.
        StreamReader sr = new StreamReader(httpResponse.GetResponseStream());
        string formattedResponse = sr.ReadToEnd();
        sr.Close();
        return formattedResponse;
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
        // Only the document element is serialized, so the JSON has that one element name as its
        // top-level key.
        string jsonText = JsonConvert.SerializeXmlNode(xdoc.DocumentElement);
        return jsonText;
    }
    private string getJsonFromXML(T xmlDoc)
    {
        // ChangeType to T returns the object unchanged here, so this is in effect a direct cast to
        // XmlDocument.
        XmlDocument xdoc = (XmlDocument)Convert.ChangeType(xmlDoc, typeof(T));
        string jsonText = JsonConvert.SerializeXmlNode(xdoc.DocumentElement);
        return jsonText;
    }


}
