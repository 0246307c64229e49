/// <summary>
/// Holds one product's SKU, title, description and price fields as strings.
/// </summary>
public class GoogleProductTemplate
{
    public string SKU;

    public string price;

    public string title;

    public string description;

    public string priceAmountMicros;

    public string priceCurrencyCode;
}
