/*
 * Keeps a serialized list of table entries built from the targets a subclass yields, and localizes
 * each entry's target with its stored key. InitializeTable rebuilds the list. GameObjects are
 * walked recursively through their MonoBehaviours and children, while other objects go straight to
 * their localizer. Keys are made unique across the pass, and LocalizationKey components then
 * override them. Finally, any target that was already in the previous table gets its previous key
 * back. Export returns the stored list as it stands, so InitializeTable must run again after the
 * hierarchy changes.
 */
namespace BelnoTor
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public abstract class HardcodedLocalizationTable : LocalizationTable
    {
        [SerializeField]
        private List<LocalizationTableEntry> _table;

        protected abstract IEnumerable<Object> GetLocalizationTargets();

        protected override void DoLocalize()
        {
            foreach (var entry in _table)
            {
                // Entries whose target is unset or destroyed are skipped, since Unity's bool
                // conversion treats a destroyed object as false.
                if (entry.target)
                {
                    GetLocalizerFor(entry.target)?.Localize(entry.target, entry.key);
                }
            }
        }

        protected override IEnumerable<LocalizationTableEntry> GetExportedEntries()
        {
            return _table;
        }

        [ContextMenu("Initialize Table")]
        public void InitializeTable()
        {
            // Localizers must be set up before GetLocalizerFor is called during the walk below.
            InitializeLocalizers();

            if (_table == null)
            {
                _table = new List<LocalizationTableEntry>();
            }

            // save the previous version of the table
            // so if any entries are rearranged their keys won't be regenerated
            var oldTable = new List<LocalizationTableEntry>(_table);

            _table.Clear();

            // One set is shared by all targets, so keys stay unique across the whole table and not
            // just within one object.
            var uniqueKeySet = HashSetPool<string>.Get();
            foreach (var target in GetLocalizationTargets())
            {
                InitializeTable(target, uniqueKeySet);
            }

            HashSetPool<string>.Return(uniqueKeySet);
            
            // This runs before the old-key restore below, so for a target already present in the
            // previous table the old key wins over its LocalizationKey.
            ForceHardcodedKeys();

            // restore old keys
            foreach (var newEntry in _table)
            {
                // Matching is by target only; if several old entries share a target, the first
                // one's key is used.
                var oldEntry = oldTable.FirstOrDefault(x => x.target == newEntry.target);
                if (oldEntry != null)
                {
                    newEntry.key = oldEntry.key;
                }
            }
        }

        /// <summary>
        /// For entries whose target is a Component, looks through every LocalizationKey on that
        /// component's GameObject and takes the key of one aimed at the same target. If several
        /// match, the last one wins.
        /// </summary>
        private void ForceHardcodedKeys()
        {
            foreach (var entry in _table)
            {
                var component = entry.target as Component;
                if (component)
                {
                    var keys = ListPool<LocalizationKey>.Get();
                    component.GetComponents(keys);
                    foreach (var key in keys)
                    {
                        if (key.target == entry.target)
                        {
                            entry.key = key.key;
                        }
                    }
                    ListPool<LocalizationKey>.Return(keys);
                }
            }
        }

        protected virtual bool ShouldLocalizeGameObject(GameObject go)
        {
            // A GameObject with a NonLocalized component is skipped together with all its
            // children, because the recursion at the end is never reached.
            return !go.GetComponent<NonLocalized>();
        }

        private void InitializeTable(Object target, HashSet<string> uniqueKeySet)
        {
            var go = target as GameObject;
            if (go == null)
            {
                // Entries for non-GameObject targets are added as the localizer returns them,
                // without MakeKeyUnique, but their keys still join the set so later keys avoid
                // them.
                var rawTargetResult = new List<LocalizationTableEntry>();
                GetLocalizerFor(target)?.InitializeTable(target, rawTargetResult);

                foreach (var entry in rawTargetResult)
                {
                    _table.Add(entry);
                    uniqueKeySet.Add(entry.key);
                }

                return;
            }

            if (!ShouldLocalizeGameObject(go))
            {
                return;
            }

            var scripts = go.GetComponents<MonoBehaviour>();
            foreach (var script in scripts)
            {
                // A missing script appears as a null component; it is logged and skipped.
                if (!script)
                {
                    Debug.LogErrorFormat("Null script on {0}.", target.name);
                    continue;
                }

                var localizer = GetLocalizerFor(script);
                if (localizer != null)
                {
                    var result = ListPool<LocalizationTableEntry>.Get();

                    localizer.InitializeTable(script, result);

                    // make the key unique because an object can have
                    // the same localizable in its serialized state
                    foreach (var entry in result)
                    {
                        entry.key = LocalizationUtility.MakeKeyUnique(entry.key, uniqueKeySet);
                        _table.Add(entry);
                        uniqueKeySet.Add(entry.key);
                    }

                    ListPool<LocalizationTableEntry>.Return(result);
                }
            }

            // Children are visited depth-first after the object's own scripts, so a parent's
            // entries come before its children's entries in _table.
            foreach (Transform child in go.transform)
            {
                InitializeTable(child.gameObject, uniqueKeySet);
            }
        }

        [ContextMenu("Initialize Table and Export")]
        private void InitializeTableAndExport()
        {
            InitializeTable();
            Export();
        }
    }
}
