/// <summary>
/// The car sale dialog is not in this project; UpgradeCarDlg names where it was opened from.
/// </summary>
public class CarSaleDlg
{
	public enum CarSaleFrom { LastLevel }
}
