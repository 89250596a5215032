/// <summary>
/// A dialog shown over the current screen.
/// </summary>
public class BasePopupUI : BaseUI
{
}
