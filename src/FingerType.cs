/// <summary>
/// Gesture kinds, which take the default values 0, 1 and 2 in declaration order.
/// </summary>
public enum FingerType
{
	TOUCH,//单击
	DOUBLETOUCH,//双击
	SWIPE,//拖拽
}
