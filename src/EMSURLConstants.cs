/// <summary>
/// Holds request paths, each ending in .json, for login verification, product creation, product
/// search and session close.
/// </summary>
internal class EMSURLConstants
{
    public const string VERIFY_LOGIN_URL = "verifyLogin.json";
    public const string CREATE_PRODUCT_URL = "createProduct.json";
    public const string SEARCH_PRODUCT_URL = "searchProducts.json";
    public const string CLOSESESSION_URL = "closeSession.json";
    
}
