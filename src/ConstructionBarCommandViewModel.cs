/*
 * Presents a ConstructionBarCommand to UI bindings, exposing its label, tooltip, icon size and
 * state as properties and routing clicks to Execute without the hotkey flag. The command property
 * must be set before any getter is read.
 */
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	public class ConstructionBarCommandViewModel
	{
		private string _commandName;

		public ConstructionBarCommand command { get; set; }

		public string commandName
		{
			get
			{
				// The upper-cased name is computed once and cached; an empty commandName gives an
				// empty cache, so it is recomputed on every read.
				if (!string.IsNullOrEmpty(_commandName))
				{
					return _commandName;
				}

				return _commandName = command.commandName.ToUpper();
			}
		}

		public string tooltip => command.cachedTooltip;

		public bool executable => command.executable;

		public SVGAsset svgIcon => command.svgIcon;

		public float iconWidth => command.iconSize.x;

		public float iconHeight => command.iconSize.y;

		public bool isEnabled => command.IsEnabled();

		public bool isActive => command.IsActive();

		public void Execute()
		{
			command.Execute(false);
		}
	}
}
