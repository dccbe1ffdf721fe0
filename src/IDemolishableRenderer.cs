namespace BelnoTor
{
	public interface IDemolishableRenderer
	{
		void OnEnableHighlight();

		void OnDisableHighlight();

		/// <summary>
		/// Called every frame while the object stays highlighted.
		/// </summary>
		void UpdateHighlightRenderer();
	}
}
