namespace BelnoTor
{
	/// <summary>
	/// Outcome of one world generation operation; a failure carries the message to show.
	/// </summary>
	public class WGResult
	{
		private WGResult(bool successful, string message)
		{
			this.successful = successful;
			this.message = message;
		}

		public bool successful { get; }
		public string message { get; }

		public static WGResult Success()
		{
			return new WGResult(true, null);
		}

		public static WGResult Fail(string message)
		{
			return new WGResult(false, message);
		}
	}
}
