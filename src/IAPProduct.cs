/// <summary>
/// A store product's price as the store lists it, e.g. price "0.99" and currency "USD".
/// </summary>
public class IAPProduct
{
	public string price;

	public string currency;
}
