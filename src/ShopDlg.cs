/// <summary>
/// The shop is not in this project; the screens name its tabs when they send ShowShopDlg.
/// </summary>
public class ShopDlg
{
	public enum ShopTabState { Vip }
}
