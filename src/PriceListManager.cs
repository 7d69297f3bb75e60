/*
 * Looks up trade prices in the "DataList" text content, which GetPrice fetches and reparses on
 * every call.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	public static class PriceListManager
	{
		public static List<string> lines = new List<string>();

		public static int GetPrice(int value, int type)
		{
			// Strips the labels, spaces and literal "/n", leaving comma-separated records of five
			// fields. The fields are contents, data, purchase price and selling price, and the
			// fifth is skipped. A non-numeric field makes int.Parse throw.
			string source = LoadPriceList().Replace("/n", string.Empty).Replace(" ", string.Empty).Replace("Index=", string.Empty).Replace("Data=", string.Empty)
				.Replace("PurchasePrice=", string.Empty)
				.Replace("SellingPrice=", string.Empty);
			string[] fields = source.Split(',');
			int contents = 0;
			int data = 0;
			int purchasePrice = 0;
			int sellingPrice = 0;
			if ((type != 2 && type != 3) || value <= 0)
			{
				return 0;
			}
			for (int i = 0; i < fields.Length; i += 5)
			{
				contents = int.Parse(fields[i]);
				data = int.Parse(fields[i + 1]);
				purchasePrice = int.Parse(fields[i + 2]);
				sellingPrice = int.Parse(fields[i + 3]);
				if (Terrain.ExtractContents(value) != contents)
				{
					continue;
				}
				// The first record whose contents match wins. A negative data matches any data, so
				// contents 21 with data -1 would price every variant of 21. Type 2 returns the
				// purchase price and type 3 the selling price.
				if (data < 0)
				{
					if (type != 2)
					{
						return sellingPrice;
					}
					return purchasePrice;
				}
				if (data >= 0 && Terrain.ExtractData(value) == data)
				{
					if (type != 2)
					{
						return sellingPrice;
					}
					return purchasePrice;
				}
			}
			return 0;
		}

		public static string LoadPriceList()
		{
			string result = ContentManager.Get<string>("DataList");
			ContentManager.Dispose("DataList");
			return result;
		}
	}
}
