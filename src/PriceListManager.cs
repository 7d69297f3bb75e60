using System;
using System.Collections.Generic;

namespace Game
{
	public static class PriceListManager
	{
		public static List<string> lines = new List<string>();

		/// <summary>
		/// Type 2 gives the purchase price and type 3 the selling price. Any other type, or a value
		/// of zero or below, gives 0. Entries are read in groups of five numbers: contents, data,
		/// purchase, selling, and an unread fifth. Data below zero matches any data. The first
		/// matching entry wins, and no match gives 0.
		/// </summary>
		public static int GetPrice(int value, int type)
		{
			string source = LoadPriceList().Replace("/n", string.Empty).Replace(" ", string.Empty).Replace("Index=", string.Empty).Replace("Data=", string.Empty)
				.Replace("PurchasePrice=", string.Empty)
				.Replace("SellingPrice=", string.Empty);
			string[] array = source.Split(',');
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			if ((type != 2 && type != 3) || value <= 0)
			{
				return 0;
			}
			for (int i = 0; i < array.Length; i += 5)
			{
				num = int.Parse(array[i]);
				num2 = int.Parse(array[i + 1]);
				num3 = int.Parse(array[i + 2]);
				num4 = int.Parse(array[i + 3]);
				if (Terrain.ExtractContents(value) != num)
				{
					continue;
				}
				if (num2 < 0)
				{
					if (type != 2)
					{
						return num4;
					}
					return num3;
				}
				if (num2 >= 0 && Terrain.ExtractData(value) == num2)
				{
					if (type != 2)
					{
						return num4;
					}
					return num3;
				}
			}
			return 0;
		}

		/// <summary>
		/// Disposing after reading makes each call load the list again.
		/// </summary>
		public static string LoadPriceList()
		{
			string result = ContentManager.Get<string>("DataList");
			ContentManager.Dispose("DataList");
			return result;
		}
	}
}
