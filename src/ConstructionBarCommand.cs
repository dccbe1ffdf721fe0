/*
 * A data asset describing one construction bar button: its id, label, icon size, hotkey, sound,
 * help and sort order. Its state queries and Execute defer to ConstructionBar, and a
 * non-executable command skips that dispatch. The tooltip text is built lazily on first read and
 * then reused.
 */
using UnityEngine;

namespace BelnoTor
{
	[CreateAssetMenu(fileName = "New Command", menuName = "Rise of Industry/UI/Construction Bar/Command")]
	public class ConstructionBarCommand : ScriptableObject
	{
		[NonLocalizedField]
		public string commandId = "new-command";
		public string commandName = "New Command";
		/// <summary>
		/// Read by the view model as icon width and height in UI units.
		/// </summary>
		public Vector2 iconSize = new Vector2(50f, 50f);
		[NonLocalizedField]
		private string _cachedTooltip;
		[GameDataObjectProperty(typeof(HelpInfo))]
		public HelpInfo help;
		public bool showHelpOnAllLocked;
		[SerializeField]
		[TextArea]
		private string _tooltip;
		[GameDataObjectProperty(typeof(InputButton))]
		public InputButton hotkeyButton;
		public ThemedSVGAsset svgIcon;
		public bool executable = true;
		[GameDataObjectProperty(typeof(AudioEvent))]
		public AudioEvent executeAudioClip;
		public int uiOrder;
		public ConstructionBarCommandBehaviour behaviour;

		public string cachedTooltip
		{
			get
			{
				// Filled only while empty, so once built the text stays fixed for the asset's
				// lifetime. Example: with no _tooltip, the result is commandName + " (" + key text
				// + ")" when the hotkey has a bound key, otherwise commandName alone.
				if (string.IsNullOrEmpty(_cachedTooltip))
				{
					_cachedTooltip = (string.IsNullOrEmpty(_tooltip) ? commandName : _tooltip);
					if (hotkeyButton != null && InputManager.HasKey(hotkeyButton))
					{
						_cachedTooltip = _cachedTooltip + " (" + InputManager.ToString(hotkeyButton) + ")";
					}
				}

				return _cachedTooltip;
			}
		}

		public void Execute(bool fromHotkey = false)
		{
			// A non-executable command does nothing here: no dispatch and no sound.
			if (!executable)
			{
				return;
			}

			ConstructionBar.Execute(this, fromHotkey);
			if (executeAudioClip != null)
			{
				SoundManager.instance.PlayOneShot(executeAudioClip, null, GameOptions.soundUiVolume);
			}
		}

		public bool IsEnabled()
		{
			// A non-executable command always reports enabled and never reports active, so
			// ConstructionBar is only asked about executable ones.
			return !executable || ConstructionBar.IsEnabled(this);
		}

		public bool IsActive()
		{
			return executable && ConstructionBar.IsActive(this);
		}

		public bool IsVisible()
		{
			return ConstructionBar.IsVisible(this);
		}
	}
}
