namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// Shop places: six on the top shelf and six on the bottom one.
	/// </summary>
	public enum ShopSlot
	{
		Top1,
		Top2,
		Top3,
		Top4,
		Top5,
		Top6,
		Bot1,
		Bot2,
		Bot3,
		Bot4,
		Bot5,
		Bot6,
	}
}
