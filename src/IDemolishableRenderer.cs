namespace BelnoTor
{
	public interface IDemolishableRenderer
	{
		void OnDisableHighlight();
	}
}
