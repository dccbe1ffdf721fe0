using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
	/// <summary>
	/// A screen of option rows made from one prefab per kind of option; Bootstrap fills it when
	/// the screen starts.
	/// </summary>
	public abstract class OptionsUI : MonoBehaviour
	{
		public enum OptionType
		{
			Enum,
			DifficultyEnum,
			DynamicPercentage,
			String,
			StringArea,
			Seed,
			Action
		}

		[Serializable]
		public class OptionPrefab
		{
			public OptionType type;
			public OptionUI prefab;
		}

		public OptionPrefab[] optionPrefabs;

		/// <summary>
		/// Where the rows are created.
		/// </summary>
		public Transform optionsParent;

		public OptionDescription descriptionController;

		/// <summary>
		/// Start of the PlayerPrefs keys the screen remembers its options under; when empty,
		/// nothing is remembered.
		/// </summary>
		public string prefsKeyPrefix;

		protected readonly List<OptionUI> options = new List<OptionUI>();

		public abstract void Bootstrap();

		protected virtual void Start()
		{
			Bootstrap();
		}

		/// <summary>
		/// Gives null, with an error, when the screen has no prefab for the type.
		/// </summary>
		protected OptionUI Create(OptionType type)
		{
			foreach (OptionPrefab optionPrefab in optionPrefabs)
			{
				if (optionPrefab.type == type)
				{
					return Instantiate(optionPrefab.prefab.gameObject, optionsParent).GetComponent<OptionUI>();
				}
			}
			Debug.LogError($"No option prefab for {type}.");
			return null;
		}

		protected void RegisterDescription(OptionUI ui, OptionDescriptionModel description)
		{
			ui.description = description;
			ui.descriptionPanel = descriptionController;
		}

		/// <summary>
		/// Null when the screen has no key prefix.
		/// </summary>
		protected string GetOptionPrefKey(string optionId)
		{
			return string.IsNullOrEmpty(prefsKeyPrefix) ? null : $"{prefsKeyPrefix}.{optionId}";
		}

		public void SyncLogicToUI()
		{
			foreach (OptionUI option in options)
			{
				option.SyncLogicToUI();
			}
		}

		public void SyncUIToLogic()
		{
			foreach (OptionUI option in options)
			{
				option.SyncUIToLogic();
			}
		}
	}
}
