// Stands in for the Unity engine's Behaviour: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}

		/// <summary>Sets the flag without running OnEnable/OnDisable.</summary>
		internal void SetEnabledQuietly(bool value)
		{
			isEnabled = value;
		}

		public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.IsLive;
	}
}
