using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Logs in, creates two products, prints a search sorted by price descending and closes the session.
/// Usage: Example.exe BASE_URL USER PASSWORD [json|xml]
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        EMSClient client = new EMSClient(args[0], args.Length > 3 ? args[3] : "json");
        EMSToken token = client.verifyLogin(args[1], args[2]);
        if (token.isError)
        {
            Console.WriteLine(token.ErrorMessage);
            return;
        }
        client.createProduct(token, new Dictionary<string, object> { { "name", "Pen" }, { "price", 9 } });
        client.createProduct(token, new Dictionary<string, object> { { "name", "Notebook" }, { "price", 10 } });
        DataSet found = client.searchProducts<DataSet>(token, "", "price", EMSSortOrder.desc);
        foreach (DataRow row in found.Tables["product"].Rows)
        {
            Console.WriteLine(row["productId"] + " " + row["name"] + " " + row["price"]);
        }
        Console.WriteLine(client.closeSession<string>(token));
    }
}
