/*
 * Fills the store's scroll view with an entry for each product in PurchaseManager.Products,
 * skipping dev-only products and any that GameState reports as already owned DLC. Non-consumable
 * products use the army prefab with StoreItem, and consumable ones use the currency prefab with
 * StoreCurrencyItem.
 */
using UnityEngine;

public class ScreenStore : ScreenBase
{
	public UIScrollView oScrollView = null;
	public UITable oTable = null;

	public UIWidget oScrollStarter = null;
	public UIWidget oScrollEnder = null;
	
	public GameObject oArmyPrefab = null;
	public GameObject oCurrencyPrefab = null;
	
	GameObject[] _armies = null;
	GameObject[] _currencies = null;
	
	protected override void Start()
	{
		base.Start();

		Populate();
	}

	void Populate()
	{
		int index = 0;

		oScrollView.ResetPosition();
		
		_armies = new GameObject[PurchaseManager.Products.Length];
		_currencies = new GameObject[PurchaseManager.Products.Length];
		
		// The starter widget is parented to the table before the product entries are added and the
		// ender after them, so both sit around the entries. The scroll view is reset before and
		// after building.
		oScrollStarter.transform.parent = oTable.transform;

		//sanitize items
		for(int i=0; i<PurchaseManager.Products.Length; i++)
		{
			PurchaseManager.ProductDefinition product = PurchaseManager.Products[i];

			bool keepItem = !product.DevOnly;

			if(GameState.GetInstance().HasDLC(product.Identifier))
			{
				//This filters out payment options that are currently unavailable because they are already unlocked by the player.
				keepItem = false;
			}

			if(keepItem)
			{
				if(!product.Consumable)
				{
					_armies[index] = NGUITools.AddChild(oTable.gameObject, oArmyPrefab);
					StoreItem script = _armies[index].GetComponent<StoreItem>();
					
					script.SetInfo(product.Key, product.Identifier, product.Preview, product.Promo, product.Badge, product.NumWarlords, product.NumEnvironments, product.NumThings, product.Free);
				}else{
					_currencies[index] = NGUITools.AddChild(oTable.gameObject, oCurrencyPrefab);
					StoreCurrencyItem script = _currencies[index].GetComponent<StoreCurrencyItem>();
					
					script.SetInfo(product.Key, product.Identifier, product.Quantity, product.Shards, product.Promo, product.Badge);
				}
			}
		}
		
		oScrollEnder.transform.parent = oTable.transform;
		
		oScrollView.ResetPosition();
	}
}
