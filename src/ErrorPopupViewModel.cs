/*
 * Holds the state a mod error popup binds to. On Awake it subscribes to ModLoader.modError. When
 * an error fires, it records the mod, the path, and the exception message plus stack trace, then
 * sets visible. DependencyViewModel just carries a mod name for dependency lists.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
	public class DependencyViewModel
	{
		public string name { get; }

		public DependencyViewModel(string name)
		{
			this.name = name;
		}

		public DependencyViewModel(ModInstance mod) : this(mod.description.name)
		{
		}
	}
	
	public class ErrorPopupViewModel : MonoBehaviour
	{
		public ModLoader modLoader;
		private ModInstance _mod;

		public bool visible { get; private set; }
		public string modPath { get; private set; }
		public bool faultyModKnown => _mod != null;
		public string modName => _mod?.description?.name;
		public string error { get; private set; }
		public bool hasError => !string.IsNullOrEmpty(error);

		public void Exit()
		{
			Application.Quit();
		}
		
		private void Awake()
		{
			modLoader.modError += OnModError;
		}

		private void OnDestroy()
		{
			// Unity's bool conversion skips unsubscribing when the loader object has already been
			// destroyed.
			if (modLoader)
				modLoader.modError -= OnModError;
		}

		private void OnModError(ModInstance mod, string path, Exception e)
		{
			_mod = mod;
			modPath = path;
			error = e.Message + "\n" + e.StackTrace;
			
			visible = true;
		}
	}
}
