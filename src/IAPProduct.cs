using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// A store product as listed in Data/products: productType is the game's own kind
/// ("SingleUseVG" or "LifetimeVG"); a pack lists the product ids it grants.
/// </summary>
public class IAPProduct {
	public string productId;
	public string productType;
	public ProductType unityProductType;
	public List<string> packContents;
}

public class IAPProductList {
	public List<IAPProduct> products = new List<IAPProduct>();
}
