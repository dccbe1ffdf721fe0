/*
 * Base for menu entries with neutral defaults: no image, empty texts, active and unlocked. The
 * locked image falls back to the normal image and is desaturated unless a subclass supplies its
 * own. Subclasses must implement Invoke.
 */
using UnityEngine;

namespace BelnoTor
{
	public abstract class ConstructionBarMenuEntryViewModel : IConstructionBarMenuEntry
	{
		public abstract void Invoke();

		public virtual Sprite image => null;

		public virtual Sprite lockedImage => image;

		public virtual bool desaturateLockedImage => true;

		public virtual string name => string.Empty;

		public virtual string description => string.Empty;

		public virtual string cost => string.Empty;

		public virtual bool isActive => true;

		public virtual bool isLocked => false;
	}
}
