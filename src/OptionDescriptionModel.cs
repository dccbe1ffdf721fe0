namespace BelnoTor
{
	/// <summary>
	/// The headline and text an option description panel shows for one option.
	/// </summary>
	public class OptionDescriptionModel
	{
		public string headline;

		public string description;

		public OptionDescriptionModel(string headline, string description)
		{
			this.headline = headline;
			this.description = description;
		}
	}
}
