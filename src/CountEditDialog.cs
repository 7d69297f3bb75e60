/*
 * Modal dialog for choosing a purchase quantity from four decimal digits, each stepped between 0
 * and 9 by its own up and down buttons. On OK the composed number is written to the merchant's
 * purchaseCount. Both OK and Cancel dismiss the dialog and reopen the merchant panel for the same
 * miner.
 */
using System.Xml.Linq;
using Engine;

namespace Game
{
	public class CountEditDialog : Dialog
	{
		public ButtonWidget upButton1;
		public ButtonWidget downButton1;
		public ButtonWidget upButton2;
		public ButtonWidget downButton2;
		public ButtonWidget upButton3;
		public ButtonWidget downButton3;
		public ButtonWidget upButton4;
		public ButtonWidget downButton4;
		public ButtonWidget okButton;
		public ButtonWidget cancelButton;
		private LabelWidget counts;
		/// <summary>
		/// th, hu, te and un are the digits multiplied by 1000, 100, 10 and 1 in Update. Each
		/// starts at 0 in every new dialog and is kept within 0–9 by the button enabling.
		/// </summary>
		private int th;
		private int hu;
		private int te;
		private int un;
		private ComponentMiner miner;
		private ComponentPlayer player;

		public CountEditDialog(ComponentPlayer c_player, ComponentMiner c_miner)
		{
			miner = c_miner;
			player = c_player;
			XElement node = ContentManager.Get<XElement>("Widgets/CountEditDialog");
			LoadContents(this, node);
			counts = base.Children.Find<LabelWidget>("Counts");
			upButton1 = base.Children.Find<ButtonWidget>("UpButton1");
			downButton1 = base.Children.Find<ButtonWidget>("DownButton1");
			upButton2 = base.Children.Find<ButtonWidget>("UpButton2");
			downButton2 = base.Children.Find<ButtonWidget>("DownButton2");
			upButton3 = base.Children.Find<ButtonWidget>("UpButton3");
			downButton3 = base.Children.Find<ButtonWidget>("DownButton3");
			upButton4 = base.Children.Find<ButtonWidget>("UpButton4");
			downButton4 = base.Children.Find<ButtonWidget>("DownButton4");
			okButton = base.Children.Find<ButtonWidget>("OKButton");
			cancelButton = base.Children.Find<ButtonWidget>("CancelButton");
		}

		public override void Update()
		{
			ComponentMerchant componentMerchant = miner.Entity.FindComponent<ComponentMerchant>();
			// Enabling is set before clicks are read, so a digit at 9 has its up button disabled
			// and cannot reach 10, and a digit at 0 cannot go negative.
			upButton1.IsEnabled = th < 9;
			downButton1.IsEnabled = th > 0;
			upButton2.IsEnabled = hu < 9;
			downButton2.IsEnabled = hu > 0;
			upButton3.IsEnabled = te < 9;
			downButton3.IsEnabled = te > 0;
			upButton4.IsEnabled = un < 9;
			downButton4.IsEnabled = un > 0;
			if (cancelButton.IsClicked)
			{
				Dismiss();
			}
			if (upButton1.IsClicked)
			{
				th++;
			}
			if (downButton1.IsClicked)
			{
				th--;
			}
			if (upButton2.IsClicked)
			{
				hu++;
			}
			if (downButton2.IsClicked)
			{
				hu--;
			}
			if (upButton3.IsClicked)
			{
				te++;
			}
			if (downButton3.IsClicked)
			{
				te--;
			}
			if (upButton4.IsClicked)
			{
				un++;
			}
			if (downButton4.IsClicked)
			{
				un--;
			}
			// For example, digits 1, 2, 0, 5 give 1205. The largest value is 9999, and all zeros
			// give 0.
			int num = th * 1000 + hu * 100 + te * 10 + un;
			counts.Text = "调整数量:" + num;
			if (okButton.IsClicked)
			{
				// A zero count can be stored here, and PlayerPurchase then ignores the trade
				// because it requires purchaseCount above 0.
				componentMerchant.purchaseCount = num;
				Dismiss();
			}
		}

		public void Dismiss()
		{
			base.ParentWidget.Children.Remove(this);
			player.ComponentGui.ModalPanelWidget = new MerchantWidget(player, miner);
		}
	}
}
